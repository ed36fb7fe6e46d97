/*
 * Draws an icon over every GameObject tagged civilian on each GUI pass. drawIconForPerson picks
 * icon, tint, size and bar amount from the Person's state and its distance from this object;
 * drawIcon projects it through the main camera, pinning icons that may show off screen to the
 * screen edges. GUI.color is reset to white afterwards so the tint does not carry into other GUI
 * drawing.
 */
using UnityEngine;

public class TargetSystem : MonoBehaviour {
	
	public SpaceShip ship;
	
	public Texture PersonIconSerious;
	public Texture PersonIconNormal;
	public Texture PersonIconSaved;
	public Texture PersonIconLost;
	public Texture personIconReady;
	
	public Color normalColor;
	public Color badColor;
	
	public Texture pipImage;
	
	float barHeight;
	
	float maxTargetDistance = 10000; // affects how far away we can show icons
	float iconWidth = 128;
	
	void Start() {
			
		// The bar is 1/16 of the icon width: 8 px at scale 1.
		barHeight = iconWidth / 16f;
		
	}

	public void OnGUI()
	{

        foreach (GameObject civilian in GameObject.FindGameObjectsWithTag("civilian")) {
		
			Person p = (Person)civilian.GetComponent("Person");

			drawIconForPerson(p);
		
		}
		
		
		GUI.color = Color.white;
	}

	float inRange(float min, float value, float max) {
		
		if (value < min) {
			return min;
		} else if (value > max) {
			return max;
		} else {
			
			return value;
		}
		
	}
	
	void drawIconForPerson(Person p) {
			
		bool atRisk = p.AtRisk();
		
		var diff = p.transform.position - transform.position;
		var dist = diff.magnitude;
		
		
		bool showOffScreen;
		Texture icon;
		float size, alpha;
		
		
		if (p.IsActive()) {
			
			if (p.ReadyToSave()) {
				
				icon = personIconReady;
				GUI.color = atRisk? badColor : normalColor;
				showOffScreen = true;
				// e.g. 150 units away gives (1 - 0.5) * 0.9 = 0.45, a 57.6 px icon.
				size = Mathf.Max(0.1f, 1 - dist/300) * 0.9f;
				
				// The bar shows the building's remaining life, only for people at risk.
				alpha = atRisk? p.GetAlertStatus() : 0;
				
			} else if (atRisk) {
			
				
				GUI.color = badColor;
				showOffScreen = true;
				icon = PersonIconSerious;
				size = Mathf.Max(0.3f, 1 - dist/200);
				alpha = p.GetAlertStatus();
				
				
		} else {
			
			showOffScreen = false;
			icon = PersonIconNormal;
			size = Mathf.Max(0.1f, 1 - dist/300) * 0.7f;
			
			// Icon alpha equals its size, so distant calm civilians fade as they shrink.
			GUI.color = new Color(normalColor.r, normalColor.g, normalColor.b, size);
			
			alpha = 0;
			
		}
		
	} else {
		
		float desiredAlpha;
		
		showOffScreen = true;
		
		alpha = 0;
		
		if (p.RecentlyInactive()) {
			
			desiredAlpha = p.Recentness();
			size = Mathf.Clamp(1 - dist/200, 0.4f, 1);
			
			if (p.WasSaved()) {
			
				// Recently rescued people get no icon; saved people reappear only once the game is
				// over.
				return;
			
			}
			
			
			
		} else if (ship.IsGameOver()) {
			
			size = Mathf.Max(0.3f, 1 - dist/200);
			// After game over, lost and saved icons show at least 0.6 alpha, at half size.
			desiredAlpha = Mathf.Max(0.6f, size);
			size *= 0.5f;
			

				
		} else {
		
			return;
		
		}
		
		if (p.WasSaved()) {
			
			icon = PersonIconSaved;
					
			GUI.color = new Color(normalColor.r, normalColor.g, normalColor.b, desiredAlpha);
			
		} else {
		
			icon = PersonIconLost;
			GUI.color = new Color(badColor.r, badColor.g, badColor.b, desiredAlpha);
	
				
			
		}
		
		
		
	}
		
			drawIcon(p.transform, showOffScreen, dist, icon, size, alpha);
	
	}
	
	void drawIcon(Transform t, bool showOffScreen, float dist, Texture icon, float scale, float barAmount) {
			
			
			if(dist < maxTargetDistance || showOffScreen)
			{
				var point = Camera.main.WorldToViewportPoint(t.position);

				var x = point.x*Screen.width;
				var y = (1-point.y)*Screen.height;
				
				// Behind the camera (z < 0): x above 0.5 pins to the left edge, otherwise the
				// right, and y is left unflipped.
				if(point.z < 0)
				{
					if (!showOffScreen) {
						return;
					}
					
					if (point.x > 0.5) {
						x = 0;
					} else {
						x = Screen.width;
					}
					
					y = point.y * Screen.height;
				}
				
				float xx, yy;
				if (showOffScreen) {
					
					// Clamping keeps the whole icon on screen.
					xx = inRange(0, x-iconWidth/2*scale, Screen.width-iconWidth*scale);
					yy = inRange(0, y-iconWidth/2*scale, Screen.height-iconWidth*scale);
					
				} else {

					xx = x-iconWidth/2*scale;
					yy = y-iconWidth/2*scale;
					
				}
				
				GUI.DrawTexture(new Rect(xx,yy,iconWidth*scale,iconWidth*scale), icon);
				
				if (barAmount > 0) {
					float barWidth = scale * iconWidth * barAmount;
					// The bar is centred on the icon's top edge, its width scaled by barAmount.
					GUI.DrawTexture(new Rect(xx + (iconWidth*scale)/2 - barWidth/2 ,yy,barWidth ,barHeight*scale), pipImage);
					
				}
				
			}
		
	
	}
	

}
