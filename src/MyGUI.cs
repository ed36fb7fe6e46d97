/*
 * Shared GUI text styles with drop shadows. Start copies the inspector styles into static fields
 * and makes black copies of them. Label draws a black copy offset by one pixel before the real
 * text. Callers must use these statics only after some instance's Start has run, and a second
 * instance overwrites them.
 */
using UnityEngine;
public class MyGUI : MonoBehaviour {
	
	void Start() {
		if (MainStyle != null) {
			print ("Error: you should only have one instance of MyGUI in the scene. Overwriting another MyGUI's styles..");
		}
		MainStyle = localMainStyle;
		// Copies are made so that recolouring the shadow does not change the main style.
		MainStyle_b = new GUIStyle(MainStyle);
		MainStyle_b.normal.textColor = Color.black;
		TitleStyle = localTitleStyle;
		TitleStyle_b = new GUIStyle(TitleStyle);
		TitleStyle_b.normal.textColor = Color.black;
		
		// Built from MainStyle after it is assigned, so it shares its font settings but has the
		// pause background and bottom-centred text.
		CenteredStyle = new GUIStyle(MainStyle);
		CenteredStyle.normal.background = pauseTexture;
		CenteredStyle.alignment = TextAnchor.LowerCenter;
	}
	
	public GUIStyle localMainStyle;
	public GUIStyle localTitleStyle;
	public Texture2D pauseTexture;
	
	private static GUIStyle MainStyle;
	private static GUIStyle MainStyle_b;
	public static GUIStyle CenteredStyle;
	private static GUIStyle TitleStyle;
	private static GUIStyle TitleStyle_b;
	
	public static void Label(Rect rect, string text, GUIStyle styleToUse) {
		// Compares by reference, so only the exact shared styles get a shadow; other styles are
		// drawn plain.
		if (styleToUse == MainStyle) {
			GUI.Label(new Rect(rect.x+1, rect.y+1, rect.width, rect.height), text, MainStyle_b); 
		}
		if (styleToUse == TitleStyle) {
			GUI.Label(new Rect(rect.x+1, rect.y+1, rect.width, rect.height), text, TitleStyle_b); 
		}
		GUI.Label(rect, text, styleToUse); 
	}
	
	public static bool Button(Rect rect, string text, GUIStyle styleToUse) {
		return GUI.Button(rect, text, styleToUse);
	}

	/// <summary>
	/// Changes the alpha of the shared style and of its shadow in place, so every later user of
	/// MainStyle sees this alpha until it is set again.
	/// </summary>
	public static GUIStyle GetMainStyle(float alpha) {
		MainStyle.normal.textColor = new Color(MainStyle.normal.textColor.r, 
		                                       MainStyle.normal.textColor.g,
		                                       MainStyle.normal.textColor.b, alpha);
		MainStyle_b.normal.textColor = new Color(MainStyle_b.normal.textColor.r, 
		                                       MainStyle_b.normal.textColor.g,
		                                       MainStyle_b.normal.textColor.b, alpha);
		return MainStyle;
	}
	
	public static GUIStyle GetTitleStyle(float alpha) {
		TitleStyle.normal.textColor = new Color(TitleStyle.normal.textColor.r, 
		                                        TitleStyle.normal.textColor.g,
		                                        TitleStyle.normal.textColor.b, alpha);
		TitleStyle_b.normal.textColor = new Color(TitleStyle_b.normal.textColor.r, 
		                                        TitleStyle_b.normal.textColor.g,
		                                        TitleStyle_b.normal.textColor.b, alpha);
		return TitleStyle;
	}
}
