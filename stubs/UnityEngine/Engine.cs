// Stand-in for the Unity engine (see README): the frame loop, coroutines, time, input and the
// host's few other services. No renderer, physics engine or audio engine stands behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Host side: the scene and its frames, 0.02 s each.
	/// </summary>
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Rigidbody> bodies = new List<Rigidbody>();
		internal static List<Camera> cameras = new List<Camera>();
		internal static List<Collider> colliders = new List<Collider>();
		static List<Routine> routines = new List<Routine>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int frame;

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public double until;
			public int frame;
		}

		internal static void Attach(Component c) {
			if (c is MonoBehaviour)
				behaviours.Add((MonoBehaviour)c);
			if (c is Rigidbody)
				bodies.Add((Rigidbody)c);
			if (c is Camera)
				cameras.Add((Camera)c);
			if (c is Collider)
				colliders.Add((Collider)c);
		}

		/// <summary>
		/// The live scene components of type T.
		/// </summary>
		public static List<T> All<T>() where T : Component {
			List<T> found = new List<T>();
			foreach (GameObject g in objects)
				if (g.InScene && g.active)
					foreach (Component c in g.components)
						if (c is T)
							found.Add((T)c);
			return found;
		}

		internal static void Call(MonoBehaviour b, string name, params object[] args) {
			string key = b.GetType().FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
				methods[key] = m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null)
				return;
			try {
				m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				// As the engine does, a failing script is logged and the frame goes on.
				Console.Error.WriteLine(e.InnerException);
			}
		}

		static List<MonoBehaviour> Live() {
			behaviours.RemoveAll(b => b.destroyed);
			return behaviours.FindAll(b => b.gameObject.InScene && b.gameObject.active);
		}

		static void CallAll(string name) {
			foreach (MonoBehaviour b in Live())
				if (b.enabled && b.started && !b.destroyed)
					Call(b, name);
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) {
			Routine r = new Routine { owner = owner, body = body };
			if (Advance(r))
				routines.Add(r);
		}

		static bool Advance(Routine r) {
			if (!r.body.MoveNext())
				return false;
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.until = wait != null ? Time.now + wait.seconds : Time.now;
			r.frame = frame;
			return true;
		}

		/// <summary>
		/// Runs one frame: Awake and Start for new behaviours, FixedUpdate and the physics step
		/// while time runs, Update, coroutines, OnGUI, then the frame's destroys.
		/// </summary>
		public static void Frame() {
			for (bool more = true; more; ) {
				more = false;
				foreach (MonoBehaviour b in Live())
					if (!b.awoken) {
						b.awoken = more = true;
						Call(b, "Awake");
					}
				foreach (MonoBehaviour b in Live())
					if (!b.started && b.enabled && !b.destroyed) {
						b.started = more = true;
						Call(b, "Start");
					}
			}
			if (Time.timeScale > 0) {
				Time.inFixedUpdate = true;
				CallAll("FixedUpdate");
				Time.inFixedUpdate = false;
				bodies.RemoveAll(r => r.destroyed);
				foreach (Rigidbody r in bodies.ToArray())
					if (r.gameObject.InScene && r.gameObject.active)
						r.Step(Time.fixedDeltaTime);
			}
			CallAll("Update");
			foreach (Routine r in routines.ToArray()) {
				if (r.owner.destroyed)
					routines.Remove(r);
				else if (r.owner.gameObject.active && r.frame < frame && Time.now >= r.until - 1e-6 && !Advance(r))
					routines.Remove(r);
			}
			GUI.drawn.Clear();
			GUI.color = Color.white;
			CallAll("OnGUI");
			while (destroyQueue.Count > 0) {
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue)
					Remove(o);
			}
			objects.RemoveAll(g => g.destroyed);
			Time.now += 0.02 * Time.timeScale;
			Input.NextFrame();
			frame++;
		}

		static void Remove(Object o) {
			o.destroyed = true;
			GameObject g = o as GameObject;
			if (!ReferenceEquals(g, null)) {
				foreach (Component c in g.components)
					c.destroyed = true;
				foreach (Transform child in g.transform.children)
					Remove(child.gameObject);
			} else
				((Component)o).gameObject.components.Remove((Component)o);
		}

		/// <summary>
		/// Clears the scene, time, input and records, as for a fresh launch.
		/// </summary>
		public static void Reset() {
			foreach (GameObject g in objects)
				Remove(g);
			objects.Clear();
			behaviours.Clear();
			bodies.Clear();
			cameras.Clear();
			colliders.Clear();
			routines.Clear();
			destroyQueue.Clear();
			Time.now = 0;
			Time.timeScale = 1;
			Input.Hold(new Dictionary<string, float>());
			GUI.drawn.Clear();
			AudioSource.played.Clear();
			Application.quitRequested = false;
			Screen.lockCursor = false;
		}
	}

	public static class Time {
		internal static double now;
		internal static bool inFixedUpdate;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return inFixedUpdate ? fixedDeltaTime : 0.02f * timeScale; } }
	}

	public enum KeyCode { Return }

	/// <summary>
	/// Named inputs held by the host: keys, buttons and axes.
	/// </summary>
	public static class Input {
		static Dictionary<string, float> held = new Dictionary<string, float>();
		static HashSet<string> heldBefore = new HashSet<string>();

		/// <summary>
		/// Host side: holds these inputs from the next frame on, each going down in it.
		/// </summary>
		public static void Hold(Dictionary<string, float> inputs) {
			held = new Dictionary<string, float>(inputs);
			heldBefore.Clear();
		}

		internal static void NextFrame() {
			heldBefore = new HashSet<string>(held.Keys);
		}

		public static float GetAxis(string name) {
			float value;
			return held.TryGetValue(name, out value) ? value : 0;
		}

		public static bool GetButton(string name) {
			return GetAxis(name) != 0;
		}

		public static bool GetButtonDown(string name) {
			return GetButton(name) && !heldBefore.Contains(name);
		}

		public static bool GetKey(string name) {
			return GetButton(name);
		}

		public static bool GetKeyDown(string name) {
			return GetButtonDown(name);
		}

		public static bool GetKeyDown(KeyCode key) {
			return GetButtonDown(key.ToString().ToLowerInvariant());
		}
	}

	public static class Random {
		static System.Random generator = new System.Random();

		/// <summary>
		/// Host side: sets the generator for a repeatable run.
		/// </summary>
		public static int seed {
			set { generator = new System.Random(value); }
		}

		public static int Range(int min, int max) {
			return max > min ? generator.Next(min, max) : min;
		}

		public static float Range(float min, float max) {
			return min + (float)generator.NextDouble() * (max - min);
		}

		public static float value { get { return (float)generator.NextDouble(); } }
	}

	/// <summary>
	/// Log and print write a line; the lines that the engine draws only in its editor are not drawn.
	/// </summary>
	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color)) {
		}

		public static void DrawRay(Vector3 start, Vector3 direction, Color color) {
		}
	}

	public static class Screen {
		public static int width = 1024;
		public static int height = 768;
		public static bool lockCursor;
	}

	public enum RuntimePlatform { WindowsEditor, LinuxPlayer }

	public static class Application {
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Host side: Quit asks the host to stop.
		/// </summary>
		public static bool quitRequested;

		public static void Quit() {
			quitRequested = true;
		}

		/// <summary>
		/// There is no renderer: the file is a blank placeholder.
		/// </summary>
		public static void CaptureScreenshot(string filename) {
			File.WriteAllBytes(filename, new byte[0]);
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) {
		}
	}
}
