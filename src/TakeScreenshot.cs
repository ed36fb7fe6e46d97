/*
 * Saves a screenshot on the Screenshot button, counting up until it finds a numbered PNG filename
 * that does not exist yet.
 */
using UnityEngine;
using System.IO;

public class TakeScreenshot : MonoBehaviour {

	int screenshotCount;

	void Update()
	{
		if(Input.GetButtonDown("Screenshot"))
		{
			string filename;
			do
			{
				screenshotCount++;
				filename = "screenshot"+screenshotCount+".png";
			} while(File.Exists(filename));
    	
		
			Application.CaptureScreenshot(filename);
			
			print("screenshot");
		}
	}
}
