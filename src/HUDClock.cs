// Attach this script to a GUIText component to show the current game time.
// Vaguely adapted from http://unity3d.com/support/documentation/Components/class-GUIText.html


using UnityEngine;
 
/// <summary>
/// Shows whole seconds of game time, toggled with the 9 key.
/// </summary>
public class HUDClock : MonoBehaviour {
	
	bool visible = false;
	
	// Use this for initialization
	void Start () {
		// Quit if no GUIText
		if (!guiText)
		{
			Debug.Log("HUDClock needs a GUIText component!");
			enabled = false;
			return;
		}
	 
		// Initialize the text
		guiText.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown("9")) {
			visible = ! visible;
			if (! visible) {
				// Cleared on hide, since Update returns early while hidden.
				guiText.text = string.Empty;
			}
		}
		if (! visible) {
			return;
		}
		// Update GUIText
		guiText.text = string.Empty +  (int)Time.time;
	}
}
