// The start's scene, built in code: each object and prefab that the scripts expect, wired as their
// fields and lookups need, with named blank placeholders for art and sound. It plays on the engine
// stand-in in stubs/UnityEngine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds what Play reports on or what one build step passes to another; the constructor builds the
/// whole scene once, and each Play call then runs frames on it.
/// </summary>
public class Scene {
	public SpaceShip ship;
	public MyMouseLook look;
	public Camera camera;
	public PauseQuit menus;
	public CityBuilder city;
	public GUIText clock;

	public Scene() {
		// Reset empties the engine's static lists, time, input and records; without it, objects
		// from an earlier Scene would keep getting frames beside the new ones.
		Engine.Reset();
		camera = new GameObject("Main Camera").AddComponent<Camera>();
		// The stub's Camera.main returns only an enabled camera with this tag, so scripts reading
		// Camera.main would get null without it.
		camera.gameObject.tag = "MainCamera";
		look = new GameObject("look").AddComponent<MyMouseLook>();

		GameObject menuObject = new GameObject("menus");
		MyGUI gui = menuObject.AddComponent<MyGUI>();
		gui.localMainStyle = new GUIStyle();
		gui.localTitleStyle = new GUIStyle();
		gui.pauseTexture = Asset<Texture2D>("pause");
		menus = menuObject.AddComponent<PauseQuit>();

		// BuildShip must come after look and menus exist, since it hands both to the ship and its
		// camera follower.
		BuildShip();
		BuildCity();

		GameObject clockObject = new GameObject("clock");
		clock = clockObject.AddComponent<GUIText>();
		clockObject.AddComponent<HUDClock>();
		new GameObject("screenshots").AddComponent<TakeScreenshot>();
	}

	void BuildShip() {
		GameObject shipObject = new GameObject("ship");
		shipObject.transform.position = new Vector3(200, 30, 0);
		Rigidbody body = shipObject.AddComponent<Rigidbody>();
		// The ship flies on its engines alone; drag slows it when let go.
		body.useGravity = false;
		// Each physics step of 0.02 s keeps 1 - 1 × 0.02 = 98% of the speed, so about 36% is left
		// after 50 frames without thrust.
		body.drag = 1;
		ship = shipObject.AddComponent<SpaceShip>();
		ship.lookObject = look.transform;
		ship.menus = menus;
		ship.FxSource = shipObject.AddComponent<AudioSource>();
		ship.teleportSound = Asset<AudioClip>("Teleport");
		ship.shipModel = Child(shipObject, "model").transform;
		ship.engines = new Transform[] { Child(shipObject, "engineLeft").transform, Child(shipObject, "engineRight").transform };
		foreach (Transform engine in ship.engines) {
			GameObject glow = Child(engine.gameObject, "glow");
			glow.AddComponent<ParticleEmitter>();
			glow.AddComponent<ParticleAnimator>();
		}
		ship.engineFwdDir = new int[] { 1, 1 };
		ship.engineRotDir = new int[] { 1, -1 };
		ship.engineLowColor = new Color[] { new Color(0.2f, 0.3f, 1, 1) };
		ship.engineHighColor = new Color[] { new Color(1, 0.6f, 0.2f, 1) };
		ship.engineSound = Sound(Child(shipObject, "engineSound"), "Engine");
		ship.engineSound2 = Sound(Child(shipObject, "engineSound2"), "Engine2");

		ModifiedThirdPersonCamera follow = shipObject.AddComponent<ModifiedThirdPersonCamera>();
		follow.turnLookerX = look.transform;
		follow.turnLookerY = look.transform;

		TargetSystem targets = shipObject.AddComponent<TargetSystem>();
		targets.ship = ship;
		targets.PersonIconSerious = Asset<Texture>("PersonIconSerious");
		targets.PersonIconNormal = Asset<Texture>("PersonIconNormal");
		targets.PersonIconSaved = Asset<Texture>("PersonIconSaved");
		targets.PersonIconLost = Asset<Texture>("PersonIconLost");
		targets.personIconReady = Asset<Texture>("personIconReady");
		targets.pipImage = Asset<Texture>("pip");
		targets.normalColor = new Color(0.3f, 1, 0.3f, 1);
		targets.badColor = Color.red;
	}

	void BuildCity() {
		Mesh cubeMesh = new Mesh { name = "cube" };
		cubeMesh.vertices = new Vector3[8];
		// Bit 0 of i picks x, bit 1 y and bit 2 z, each ±2: i = 5, binary 101, gives (2, -2, 2),
		// so the eight corners span a 4-wide cube matching the collider size below.
		for (int i = 0; i < 8; i++)
			cubeMesh.vertices[i] = new Vector3((i & 1) == 0 ? -2 : 2, (i & 2) == 0 ? -2 : 2, (i & 4) == 0 ? -2 : 2);

		city = new GameObject("city").AddComponent<CityBuilder>();
		city.AlarmSound = Asset<AudioClip>("Alarm");

		GameObject cube = Prefab("cube");
		cube.AddComponent<MeshFilter>().sharedMesh = cubeMesh;
		cube.AddComponent<MeshRenderer>();
		// In the stub, a body at rest above this box, within its x and z extent and less than 1
		// over its top, stands on it while the cube is active.
		cube.AddComponent<Collider>().size = new Vector3(4, 4, 4);
		city.cube1 = cube.transform;

		GameObject rubble = Prefab("rubble");
		rubble.AddComponent<MeshFilter>();
		rubble.AddComponent<MeshRenderer>().enabled = false;
		city.rubbleMesh = rubble.transform;

		GameObject person = Prefab("person");
		person.tag = "civilian";
		person.AddComponent<Rigidbody>();
		Person p = person.AddComponent<Person>();
		p.blip = Asset<AudioClip>("Blip");
		p.defaultColor = new Color(0.3f, 1, 0.3f, 0.5f);
		p.fullStartColor = Color.white;
		p.fullColor = new Color(0.3f, 1, 0.3f, 1);
		p.beam = Child(person, "beam").AddComponent<LineRenderer>();
		p.beam.enabled = false;
		p.rescueEmitter = Emitter(Child(person, "rescue"));
		p.deathEmitter = Emitter(Child(person, "death"));
		p.myModel = Child(person, "model");
		p.myModel.AddComponent<MeshRenderer>();
		p.myModel.AddComponent<RandomMaterial>().skins = new Material[] { Asset<Material>("skin1"), Asset<Material>("skin2"), Asset<Material>("skin3") };
		p.myModel.AddComponent<Animation>().clips = new string[] { "idle", "wave" };
		p.myModel.AddComponent<AnimFast>().animSpeed = 2;
		city.person = person.transform;

		GameObject debris = Prefab("debris");
		Rigidbody debrisBody = debris.AddComponent<Rigidbody>();
		debris.AddComponent<GoStaticWhenStationary>().meshTransform = debris.transform;
		debris.AddComponent<CollisionSounder>().hitSound = new AudioClip[] { Asset<AudioClip>("Hit1"), Asset<AudioClip>("Hit2") };
		debris.AddComponent<MeshFilter>().sharedMesh = cubeMesh;
		debris.AddComponent<MeshRenderer>();

		GameObject building = Prefab("building");
		building.AddComponent<MeshFilter>();
		building.AddComponent<MeshRenderer>().enabled = false;
		Building b = building.AddComponent<Building>();
		// The building's deadCube is the debris prefab's Rigidbody, so debris must be built before
		// the building.
		b.deadCube = debrisBody;
		b.deathBeam = Child(building, "deathBeam").AddComponent<LineRenderer>();
		b.deathBeam.enabled = false;
		b.emitter = Emitter(Child(building, "beamParticles"));
		b.beamSoundSource = Sound(Child(building, "beamSound"), "Beam");
		b.expSound = new AudioClip[] { Asset<AudioClip>("Explosion1"), Asset<AudioClip>("Explosion2") };
		city.basePrefab = b;
	}

	/// <summary>
	/// Makes a blank object carrying only its name; the stub's sound and GUI records keep that
	/// name, which the report shows.
	/// </summary>
	static T Asset<T>(string name) where T : UnityEngine.Object, new() {
		return new T { name = name };
	}

	static GameObject Prefab(string name) {
		GameObject g = new GameObject(name);
		g.prefab = true;
		return g;
	}

	/// <summary>
	/// Parents the new object, then gives it the parent's position, so the ship's parts start at
	/// (200, 30, 0).
	/// </summary>
	static GameObject Child(GameObject parent, string name) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		g.transform.position = parent.transform.position;
		return g;
	}

	static AudioSource Sound(GameObject g, string clip) {
		AudioSource source = g.AddComponent<AudioSource>();
		source.clip = Asset<AudioClip>(clip);
		return source;
	}

	static ParticleEmitter Emitter(GameObject g) {
		ParticleEmitter emitter = g.AddComponent<ParticleEmitter>();
		// With emit off, the emitter only records explicit Emit calls, counted in its emitted
		// field.
		emitter.emit = false;
		return emitter;
	}

	/// <summary>
	/// Plays one typed line, "N" or "N, name, name=value, ...": N frames holding those inputs, each
	/// going down on the first. Returns what the game showed in the last frame and the sounds of all.
	/// </summary>
	public string Play(string line) {
		// Splits on commas, trims and drops empty pieces: "3, fire, turn=-0.5" gives three frames
		// with fire at 1 and turn at -0.5.
		string[] parts = line.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
		Dictionary<string, float> inputs = new Dictionary<string, float>();
		foreach (string part in parts.Skip(1)) {
			string[] pair = part.Split('=');
			// A name with no value counts as 1, so GetButton sees it held; a repeated name keeps
			// its last value.
			inputs[pair[0].Trim()] = pair.Length > 1 ? float.Parse(pair[1]) : 1;
		}
		// Hold replaces what was held, so inputs not named here are let go; each named one reads
		// as down in the first frame only.
		Input.Hold(inputs);
		// Cleared here so the sound list covers just this line's frames.
		AudioSource.played.Clear();
		int frames = int.Parse(parts[0]);
		// Stops early if a script calls Quit during the line, leaving the rest of the frames
		// unplayed.
		for (int i = 0; i < frames && !Application.quitRequested; i++)
			Engine.Frame();

		StringBuilder report = new StringBuilder();
		// Each frame adds 0.02 × timeScale, so 50 frames from the start report time 1.00.
		report.AppendFormat("time {0:F2}  ship {1}\n", Time.time, ship.transform.position);
		// GUI.drawn is cleared before each frame's OnGUI, so only the last frame's labels appear,
		// repeats dropped.
		List<string> texts = GUI.drawn.Where(d => d.text != null && d.text.Length > 0).Select(d => d.text).Distinct().ToList();
		texts.AddRange(Engine.All<GUIText>().Where(t => t.enabled && t.text.Length > 0).Select(t => t.text));
		report.AppendLine("  screen: " + string.Join(" | ", texts));
		report.AppendLine("  icons: " + Counted(GUI.drawn.Where(d => d.texture != null).Select(d => d.texture)));
		report.AppendLine("  sounds: " + Counted(AudioSource.played));
		return report.ToString();
	}

	/// <summary>
	/// GroupBy keeps first-seen order: Hit1, Blip, Hit1 gives "Hit1 x2, Blip".
	/// </summary>
	static string Counted(IEnumerable<string> names) {
		return string.Join(", ", names.GroupBy(n => n).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key));
	}
}
