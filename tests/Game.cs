// Test helper: launches the example's scene afresh on a seeded city, plays it and reads what it
// shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Game {
	/// <summary>
	/// A fresh launch: the scripts' statics start as a new run of the game has them.
	/// </summary>
	public static Scene Launch() {
		Static(typeof(MyMouseLook), "temporaryLock", false);
		Static(typeof(PauseQuit), "splashTitleFullTime", 3f);
		Static(typeof(GoStaticWhenStationary), "rubble", new ArrayList());
		Static(typeof(GoStaticWhenStationary), "rubbleMeshCounter", 0);
		UnityEngine.Random.seed = 1;
		Scene scene = new Scene();
		scene.Play("3");
		return scene;
	}

	/// <summary>
	/// Launched, with Start clicked: play runs from 0.04 s.
	/// </summary>
	public static Scene Started() {
		Scene scene = Launch();
		scene.Play("1, Start");
		return scene;
	}

	static void Static(Type type, string field, object value) {
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	public static void RunTo(this Scene scene, float time, string inputs = "") {
		scene.Play((int)Math.Round((time - Time.time) / 0.02f) + inputs);
	}

	/// <summary>
	/// Plays frame by frame, holding inputs, until done holds after one, at most frames of them.
	/// </summary>
	public static bool Until(this Scene scene, Func<bool> done, int frames = 1000, string inputs = "") {
		for (int i = 0; i < frames; i++) {
			scene.Play("1" + inputs);
			if (done())
				return true;
		}
		return false;
	}

	public static string Output(Action play) {
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			play();
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	public static List<string> Texts() {
		return GUI.drawn.Where(d => d.text != null).Select(d => d.text).ToList();
	}

	public static GUI.Drawn Text(string text) {
		return GUI.drawn.LastOrDefault(d => d.text == text);
	}

	/// <summary>
	/// The label drawn in the last frame where PauseQuit draws the title; null where none was.
	/// </summary>
	public static GUI.Drawn Title() {
		return GUI.drawn.LastOrDefault(d => d.text != null && d.rect.Equals(new Rect(0, Screen.height / 6, Screen.width, 70)));
	}

	public static List<GUI.Drawn> Icons(string texture) {
		return GUI.drawn.Where(d => d.texture == texture).ToList();
	}

	public static List<Person> People() {
		return Engine.All<Person>();
	}

	public static Building Attacked() {
		return Engine.All<Building>().SingleOrDefault(b => b.deathBeam.enabled);
	}

	public static void Hit(Component c, float speed) {
		c.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, -speed, 0) });
	}

	public static void Near(Scene scene, Person p) {
		scene.ship.transform.position = p.transform.position + new Vector3(0, 0, -10);
	}
}
