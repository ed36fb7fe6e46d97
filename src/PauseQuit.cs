/*
 * Runs the start and pause menus and the game's title splash. Opening a menu goes through
 * ShowScreen, which freezes game time, frees the cursor and locks mouse look via MyMouseLook;
 * Resume undoes each of these. With a menu up, Update handles keys and OnGUI draws the page chosen
 * by menuState; otherwise OnGUI draws the timed title, which GameEnded restarts as a fade-in.
 */
using UnityEngine;

public class PauseQuit : MonoBehaviour {
	
	bool showingAMenu = false;
	/// <summary>
	/// Only changes the PAUSED label and the first button's text.
	/// </summary>
	bool pauseMode = false; // otherwise it's the start menu

	static int MAIN_SCREEN = 0;
	static int HELP_SCREEN = 1;
	static int CREDITS_SCREEN = 2;
	int menuState = MAIN_SCREEN;

	float titleStartTime = 0f;
	static float splashTitleFullTime = 3f;
	static float splashTitleFadeTime = 3f;
	/// <summary>
	/// Static, so once it is copied into splashTitleFullTime at game over it stays: later holds
	/// last 7 s instead of 3.
	/// </summary>
	static float splashTitleFullTimeGameOver = 7f;
	static int TITLE_FADE_IN = 1;
	static int TITLE_FADE_OUT = 2;
	/// <summary>
	/// Time.time stands still while timeScale is 0, so this shows the title fully for about the
	/// first 3 s after the start menu closes and fades it out by 6 s.
	/// </summary>
	int titleState = TITLE_FADE_OUT; // hack for repeating once. Horrid

	/// <summary>
	/// Update calls left before Update zeroes timeScale; set only when ShowScreen runs while
	/// Time.time is 0.
	/// </summary>
	int timeScaleHack = 0;

	int textYPos;
	static int textNewLineY = 30;
	
	// Use this for initialization
	void Start () {
	
		Screen.lockCursor = true;
		
		titleStartTime = 0f;
		titleState = TITLE_FADE_OUT;
		
		MainMenu(); // hack: reset our cursor
		
	}
	
	// Update is called once per frame
	void Update () {
	
		if (showingAMenu) {
			
			if (timeScaleHack > 0) {
				timeScaleHack--;
				if (timeScaleHack == 0) {
					
					Time.timeScale = 0f;
					
				}
			}
			
			// On a sub-page this returns to the main page; on the main page it closes the menu.
			if (getPauseKeyDown() || Input.GetKeyDown( KeyCode.Return )) {
			
				if (menuState == HELP_SCREEN || menuState == CREDITS_SCREEN) {
				
					menuState = MAIN_SCREEN;
					
				} else {
				
					Resume();
				
				}
			}
			
		} else
		{	
		
			if (getPauseKeyDown()) {
			
				Pause ();
				
			}
			
		}
		
	}
	
	// called when focus was lost or gained, but we're only interested in lost
	void OnApplicationFocus(bool focus) {
		if (Time.time > 0.1f && !focus && !Application.isEditor ) {
			
			Pause ();
			
		}
		
		
	}
	
	void Pause() {
		
		pauseMode = true;
		
		ShowScreen();
		
		
		
	}
	
	/// <summary>
	/// Used only from Start, so play opens on the Start menu.
	/// </summary>
	void MainMenu() {
		
		pauseMode = false;
		
		ShowScreen();
		
		
	}
	
	void ShowScreen() {
		
		showingAMenu = true;
		
		Screen.lockCursor = false;
		
		// At Time.time 0 the freeze is deferred: timeScaleHack = 2 makes the second following
		// Update set timeScale to 0.
		if (Time.time > 0f) {
			
			Time.timeScale = 0f;
			
		} else {
			
			print ("workaround for not being able to set timescale in the first frame is active");
			timeScaleHack = 2;
			
		}
		
		menuState = MAIN_SCREEN;
		
		MyMouseLook.LockControls(true);
		
		
	}
	
	void Resume() {
		
		showingAMenu = false;
		
		Time.timeScale = 1f;
		
		Screen.lockCursor = true;
		
		MyMouseLook.LockControls(false);
		
		
	}
	
	bool getPauseKeyDown() {
		
		if (Input.GetButtonDown("Pause") || Input.GetKeyDown("escape")) {
			return true;
		}
		
		return false;
		
	}
	
	void OnGUI() {
		
		
		if (showingAMenu) {
		
			DrawTitle(1f);
		
		
			if (menuState == MAIN_SCREEN) {
		
			
				// Buttons stack 60 px apart; e.g. at 600 px height yPosition is 200 and they sit
				// at 260, 320, 380 and 440.
				int yPosition = (Screen.height / 6) + 100;
				
				if (pauseMode) {
					MyGUI.Label( new Rect( 0, yPosition, Screen.width, 30), "PAUSED", MyGUI.CenteredStyle);
					
				}
				
				
				if (MyGUI.Button(new Rect(Screen.width/2 - 100, yPosition + 60,200,30), pauseMode ? "Resume" : "Start", MyGUI.CenteredStyle)) {
					Resume();
				}
				
				if (MyGUI.Button(new Rect(Screen.width/2 - 100, yPosition + 120,200,30), "Instructions", MyGUI.CenteredStyle)) {
					
					menuState = HELP_SCREEN;
					
				}
				
				if (MyGUI.Button(new Rect(Screen.width/2 - 100, yPosition + 180,200,30), "Credits", MyGUI.CenteredStyle)) {
					
					menuState = CREDITS_SCREEN;
					
				}
				
				if (MyGUI.Button(new Rect(Screen.width/2 - 100, yPosition + 240,200,30), "Quit", MyGUI.CenteredStyle)) {
					
					Application.Quit();
					
				}
			
				
			} else if (menuState == HELP_SCREEN) {
				
				int padding = 60;
				// Reserves 12 lines of 30 px plus 60 px padding and 70 px more, moving the heading
				// up on short screens; e.g. at 600 px height this is 110, so yPosition is 110
				// rather than 200.
				int availableHeight = Screen.height - (padding + textNewLineY * 12 + 70);
				int yPosition = Mathf.Min(Screen.height / 6 + 100, availableHeight);
				
				textYPos = yPosition + padding;
				
				MyGUI.Label( new Rect( 0, yPosition, Screen.width, 30), "INSTRUCTIONS", MyGUI.CenteredStyle);
				
				MyGUI.Label( new Rect( 0, textYPos - 20, Screen.width, textNewLineY * 12 + 40), string.Empty, MyGUI.CenteredStyle);
				
				// Each Text draws a line and moves textYPos down 30 px; this page advances it 12
				// times, matching the reserved height.
				Text ("Controls:");
				Text ("Horizontal movement - W A S D");
				Text ("Fly up - Spacebar");
				Text ("Fly down - Shift");
				Text ("Rotate - Mouse movement");
				Text ("Rescue - left mouse button");
				TextNewLine ();
				Text ("Fly near civilians to target them. Their icon will change.");
				Text ("Click to rescue the civilian."); 
				TextNewLine ();
				Text("Red icons indicate civilians in immediate danger.");
				Text("Warning: nearby civilians may also be at risk!");
				
				
				// Back sits 30 px below the last line, as textYPos has already moved past it.
				if (MyGUI.Button(new Rect(Screen.width/2 - 100, textYPos + 30,200,30), "Back", MyGUI.CenteredStyle)) {
					menuState = MAIN_SCREEN;
					
				}
				
			}  else if (menuState == CREDITS_SCREEN) {
				
				int padding = 60;
				int availableHeight = Screen.height - (padding + textNewLineY * 12 + 70);
				int yPosition = Mathf.Min(Screen.height / 6 + 100, availableHeight);
				
				textYPos = yPosition + padding;
				
				MyGUI.Label( new Rect( 0, yPosition, Screen.width, 30), "CREDITS", MyGUI.CenteredStyle);
				
				MyGUI.Label( new Rect( 0, textYPos - 20, Screen.width, textNewLineY * 12 + 40), string.Empty, MyGUI.CenteredStyle);
				
			
				TextNewLine ();
				
				Text ("Code");
				Text ("- Sam Porter");
				TextNewLine ();
				Text ("Art");
				Text ("- Jordan Reed");
				Text ("- Casey Hart");
				TextNewLine ();
				Text("Font: Orbitron by Riley Stone.");
				
				TextNewLine ();
				
				Text ("Made in Auckland for the 2011 Global Game Jam.");
				Text ("Thank you for playing!");
				
				
				
				if (MyGUI.Button(new Rect(Screen.width/2 - 100, textYPos + 30,200,30), "Back", MyGUI.CenteredStyle)) {
					menuState = MAIN_SCREEN;
					
				}
				
			}
		
		} else {
		
			DrawSplashTitle ();
			
			
		}
	
	}
	
	// called by spaceship
	public void GameEnded() {
		
		titleState = TITLE_FADE_IN;
		titleStartTime = Time.time;
		
	}
	
	void DrawSplashTitle() {
		
		float time = Time.time - titleStartTime;
		
		if (titleState == TITLE_FADE_OUT) {
			
			// Past hold plus fade nothing is drawn; e.g. with a 3 s hold and 3 s fade, 4.5 s gives
			// alpha 1 - 1.5/3 = 0.5.
			if (time < splashTitleFullTime + splashTitleFadeTime) {
					
				float alpha;
				
				 if (time < splashTitleFullTime) {
					
					alpha = 1f;
					
				} else {
					alpha = 1f - (time - splashTitleFullTime) / splashTitleFadeTime;
				}
				
				DrawTitle(alpha);
			}
		} else if (titleState == TITLE_FADE_IN) {
			
			
			float alpha;
			
			if (time < splashTitleFadeTime) {
				
				alpha = time / splashTitleFadeTime;
				
			} else {
			
				alpha = 1f;
				// Once fully shown, the title restarts as a fade-out from now, holding and then
				// fading.
				titleState = TITLE_FADE_OUT;
				titleStartTime = Time.time;
				splashTitleFullTime = splashTitleFullTimeGameOver; // get one shot off
			
			}
			
			DrawTitle(alpha);
			
		}
		
	}
	

	void DrawTitle(float alpha) {
		
		MyGUI.Label( new Rect( 0, (Screen.height / 6), Screen.width, 70), "CATASTROPHE", MyGUI.GetTitleStyle(alpha));
		
		
		
	}
	
	void Text(string text, float indent = 0f) {
		
		MyGUI.Label( new Rect( 20 + indent, textYPos, Screen.width, 30), text, MyGUI.GetMainStyle(1f));
		
		TextNewLine ();
		
	}
	
	void TextNewLine() {
		
		textYPos += textNewLineY;
		
	}
}
