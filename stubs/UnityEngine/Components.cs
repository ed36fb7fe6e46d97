// Stand-in for the Unity engine (see README): the built-in components and assets. Where the
// engine would draw, sound or simulate, these keep a plain record of what they were told.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// Plain physics: forces and gravity move the body each step, and a floor at y = 0 stops it. A
	/// body that begins at rest on a collider's box stands there while the collider is active.
	/// </summary>
	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public float sleepVelocity = 0.14f;
		public float sleepAngularVelocity = 0.14f;
		[NonSerialized] Vector3 force;
		[NonSerialized] bool onFloor;
		[NonSerialized] bool begun;
		[NonSerialized] Collider standsOn;

		public void AddForce(Vector3 f) {
			force = force + f;
		}

		/// <summary>
		/// Pushes the body away from the explosion point moved down by upwardsModifier, less the
		/// farther it is, and not at all beyond radius.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float radius, float upwardsModifier) {
			float distance = Vector3.Distance(transform.position, explosionPosition);
			if (distance > radius)
				return;
			Vector3 away = (transform.position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
			AddForce(away * (explosionForce * (1 - distance / radius)));
		}

		public bool IsSleeping() {
			return velocity.magnitude < sleepVelocity && angularVelocity.magnitude < sleepAngularVelocity;
		}

		internal void Step(float dt) {
			Vector3 push = force;
			force = Vector3.zero;
			if (isKinematic)
				return;
			if (!begun) {
				begun = true;
				if (velocity.sqrMagnitude == 0)
					standsOn = Collider.Under(transform.position);
			}
			if (standsOn != null) {
				if (standsOn.gameObject.InScene && standsOn.gameObject.active)
					return;
				standsOn = null;
			}
			velocity = velocity + (push * (1 / mass) + (useGravity ? new Vector3(0, -9.81f, 0) : Vector3.zero)) * dt;
			velocity = velocity * Mathf.Max(0, 1 - drag * dt);
			Vector3 p = transform.position + velocity * dt;
			Collision hit = null;
			if (p.y > 0) {
				onFloor = false;
			} else if (onFloor) {
				// Resting on the floor: it may slide or lift off, not sink.
				p.y = 0;
				velocity.y = Mathf.Max(0, velocity.y);
			} else {
				onFloor = true;
				p.y = 0;
				hit = new Collision { relativeVelocity = velocity };
				hit.contacts = new ContactPoint[] { new ContactPoint { point = p, normal = Vector3.up } };
				velocity = Vector3.zero;
			}
			transform.position = p;
			if (hit != null)
				gameObject.SendMessage("OnCollisionEnter", hit);
		}
	}

	/// <summary>
	/// An upright box of the given size around its position.
	/// </summary>
	public class Collider : Component {
		/// <summary>
		/// Host side.
		/// </summary>
		public Vector3 size;

		/// <summary>
		/// The active collider whose box top lies under the point, less than 1 m below it: a
		/// body is a point at its middle.
		/// </summary>
		internal static Collider Under(Vector3 point) {
			Engine.colliders.RemoveAll(c => c.destroyed);
			foreach (Collider c in Engine.colliders) {
				Vector3 centre = c.transform.position;
				float above = point.y - (centre.y + c.size.y / 2);
				if (above >= 0 && above < 1 && Mathf.Abs(point.x - centre.x) <= c.size.x / 2
						&& Mathf.Abs(point.z - centre.z) <= c.size.z / 2 && c.gameObject.InScene && c.gameObject.active)
					return c;
			}
			return null;
		}
	}

	public class Collision {
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public struct ContactPoint {
		public Vector3 point;
		public Vector3 normal;
	}

	public class AudioClip : Object {
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
	}

	public class Material : Object {
	}

	/// <summary>
	/// Nothing is heard: the names of the clips played go to one list for the host to read.
	/// </summary>
	public class AudioSource : Behaviour {
		public static List<string> played = new List<string>();
		/// <summary>
		/// Host side: the clip that Play plays.
		/// </summary>
		public AudioClip clip;
		public float pitch = 1;
		public float volume = 1;
		public bool isPlaying;

		public void Play() {
			isPlaying = true;
			if (clip != null)
				played.Add(clip.name);
		}

		public void Stop() {
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip oneShot) {
			if (oneShot != null)
				played.Add(oneShot.name);
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer {
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;

		public Mesh mesh {
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];

		/// <summary>
		/// Gathers each instance's vertices, placed by its matrix.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine) {
			List<Vector3> all = new List<Vector3>();
			foreach (CombineInstance c in combine)
				if (c.mesh != null)
					foreach (Vector3 v in c.mesh.vertices)
						all.Add(c.transform.MultiplyPoint3x4(v));
			vertices = all.ToArray();
		}

		public void Optimize() {
		}
	}

	public struct CombineInstance {
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class LineRenderer : Renderer {
		public bool useWorldSpace;
		public Vector3[] positions = new Vector3[0];
		public Color startColor, endColor;
		public float startWidth, endWidth;

		public void SetVertexCount(int count) {
			Array.Resize(ref positions, count);
		}

		public void SetPosition(int index, Vector3 position) {
			positions[index] = position;
		}

		public void SetColors(Color start, Color end) {
			startColor = start;
			endColor = end;
		}

		public void SetWidth(float start, float end) {
			startWidth = start;
			endWidth = end;
		}
	}

	public class ParticleEmitter : Component {
		public bool emit = true;
		public float maxSize = 1;
		/// <summary>
		/// How many times Emit was called.
		/// </summary>
		public int emitted;

		public void Emit() {
			emitted++;
		}
	}

	public class ParticleAnimator : Component {
		public Color[] colorAnimation = new Color[0];
	}

	/// <summary>
	/// Its states are named by clips, which the host sets; each state's speed is kept.
	/// </summary>
	public class Animation : Behaviour, IEnumerable {
		public string[] clips = new string[0];
		float[] speeds = new float[0];

		public IEnumerator GetEnumerator() {
			if (speeds.Length != clips.Length) {
				speeds = new float[clips.Length];
				for (int i = 0; i < speeds.Length; i++)
					speeds[i] = 1;
			}
			for (int i = 0; i < clips.Length; i++)
				yield return new AnimationState(speeds, i);
		}
	}

	public class AnimationState {
		float[] speeds;
		int index;

		internal AnimationState(float[] speeds, int index) {
			this.speeds = speeds;
			this.index = index;
		}

		public float speed {
			get { return speeds[index]; }
			set { speeds[index] = value; }
		}
	}

	public class GUIText : Behaviour {
		public string text = string.Empty;
	}

	public class Camera : Behaviour {
		/// <summary>
		/// The enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				Engine.cameras.RemoveAll(c => c.destroyed);
				return Engine.cameras.Find(c => c.enabled && c.gameObject.tag == "MainCamera" && c.gameObject.InScene && c.gameObject.active);
			}
		}

		/// <summary>
		/// x and y in 0..1 across the screen and z the distance in front, for a 60 degree view.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = (float)Math.Tan(30 * Mathf.Deg2Rad) * local.z;
			float halfWidth = halfHeight * Screen.width / Screen.height;
			return new Vector3(0.5f + local.x / (2 * halfWidth), 0.5f + local.y / (2 * halfHeight), local.z);
		}
	}

	public enum TextAnchor { UpperLeft, LowerCenter }

	public class GUIStyleState {
		public Color textColor = Color.white;
		public Texture2D background;
	}

	public class GUIStyle {
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;

		public GUIStyle() {
		}

		public GUIStyle(GUIStyle other) {
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			alignment = other.alignment;
		}
	}

	/// <summary>
	/// Nothing is drawn: each label, button and texture of the frame goes to a record. A button is
	/// clicked in the frame when the input named by its caption goes down.
	/// </summary>
	public static class GUI {
		public class Drawn {
			public string text;
			public string texture;
			public Rect rect;
			/// <summary>
			/// GUI.color, times the style's text colour for text.
			/// </summary>
			public Color color;
		}

		public static List<Drawn> drawn = new List<Drawn>();
		public static Color color = Color.white;

		public static void Label(Rect position, string text, GUIStyle style) {
			drawn.Add(new Drawn { text = text, rect = position, color = Color.Tint(color, style.normal.textColor) });
		}

		public static bool Button(Rect position, string text, GUIStyle style) {
			Label(position, text, style);
			return Input.GetButtonDown(text);
		}

		public static void DrawTexture(Rect position, Texture image) {
			drawn.Add(new Drawn { texture = image.name, rect = position, color = color });
		}
	}
}
