using UnityEngine;
using System.Collections;

/// <summary>
/// Owns one building's cubes and people, and runs its beam attack, debris generation and collapse.
/// </summary>
public class Building : MonoBehaviour {
	
	private static int generateBatchSize = 5;
	private static float nearDist = 3;
	
	private float expForce = 1400;  // originally 1400
	private float expRadius = 500; // originally 500 (generalised to input parameter)
	private float expUp = 4; // originally 4 (generalised to input parameter)
	private float minorExpForce = 1000;
	private float minorExpRadius = 20;
		
	private float expDelay = 17; // the delay between attacking and destroying
	private float endBeamDelay = 3; // originally 3
	private float allowFreezingCubesDelay = 5; // originally 5 seconds
	private float betweenExplosionsDelay = 0.2f;
		
	private bool debugDraw = true;

	
	
	ArrayList cubeColliders;
	ArrayList cubesToGenerate;
	ArrayList people;
	
	Vector3 centre;
	public Rigidbody deadCube;
	public LineRenderer deathBeam;
	public ParticleEmitter emitter;
	
	public AudioSource beamSoundSource;
	public AudioClip[] expSound;
	
	float attackStartTime;
	ArrayList expCubes;
	bool isUnderAttack = false;
	bool generatedDebris = false;
	bool generatingDebris = false;
	bool allowFreezingCubes = false;
	
	float x, z, xSize, zSize, ySize; // more 2D stuff
	
	bool debugTouching = false;

	
	public void AddCube(Transform g) {
		if (cubeColliders == null)
			cubeColliders = new ArrayList();
		if (cubesToGenerate == null)
			cubesToGenerate = new ArrayList();
		cubeColliders.Add(g);
		cubesToGenerate.Add(g);
	}
	
	public void AddPerson(Person p) {
		if (people == null)
			people = new ArrayList();
		people.Add(p);
	}
	
	// Use this for initialization
	void Start () {
		if (people == null) 
			people = new ArrayList(); // If we wanted generated buildings with people, we need to get doubles here
		emitter.emit = false;
	}
	
	public void SetSize(float x, float z, float xSize, float ySize, float zSize) {
		this.x = x; // Assume world x &  z coordinates in 2D
		this.z = z;
		this.xSize = xSize;
		this.ySize = ySize;
		this.zSize = zSize;
	}

	
	public float LifeTimeRemaining() {
		if (! isUnderAttack) {
			return -1;
		}
		// Fraction of the fuse left, from 1 at attack start to 0 after expDelay; goes negative
		// once the delay has passed.
		float ret = 1-(Time.time - attackStartTime) / expDelay;
		return ret;
	}
	
	public bool IsNear(float otherX, float otherZ) {
		// We are alive, so collapsing buildings are excluded (hence the > symbols)
		if (allowFreezingCubes) {
			return false;
		}
		// Strict comparisons with a nearDist margin on every side; with xSize 20 and nearDist 3,
		// x-3 and x+23 themselves count as outside.
		if (otherX > x - nearDist && otherX < x + xSize + nearDist &&
		    otherZ > z - nearDist && otherZ < z + zSize + nearDist) {
			debugTouching = true;
			return true;
		}
		return false;
	}
	
	void Update() {
		if (debugDraw) {
		bool a = debugTouching;
		// These show the building boundaries in 2D, not used for anything..
		Debug.DrawLine(new Vector3(x, 0, z), new Vector3(x+xSize, 0, z),
		               (a ? Color.red : Color.blue));
		Debug.DrawLine(new Vector3(x, 0, z), new Vector3(x, 0, z+zSize),
		               (a ? Color.red : Color.blue));
		Debug.DrawLine(new Vector3(x, 0, z+zSize), new Vector3(x+xSize, 0, z+zSize),
		               (a ? Color.red : Color.blue));
		Debug.DrawLine(new Vector3(x+xSize, 0, z), new Vector3(x+xSize, 0, z+zSize),
		               (a ? Color.red : Color.blue));
		}
		// Reset every frame so the red outline only shows for frames where IsNear hit.
		debugTouching = false;
		
		// Debris is spread over frames in batches; Collapse starts only once every cube has been
		// generated.
		if (generatingDebris) {
			GenerateSome();
			if(generatedDebris) {
				generatingDebris = false;
				StartCoroutine(Collapse());
			}
		}
	}
	
	public void SetCentre(Vector3 t) {
		centre = t;
	}
	

	/// <summary>
	/// The first call starts the batching and later calls come from Update; each call generates at
	/// most generateBatchSize cubes, taken from the end of the list.
	/// </summary>
	void GenerateSome() {
		if (! generatingDebris) {
			expCubes = new ArrayList();
			generatingDebris = true;
		}
		for (int i = 0; i < generateBatchSize; i++) { // Generate debris for this building
			if (cubesToGenerate.Count == 0) {
				generatedDebris = true;
				return;
			}
			Transform g = (Transform) cubesToGenerate[cubesToGenerate.Count-1];
			cubesToGenerate.RemoveAt(cubesToGenerate.Count-1);
			Rigidbody r = (Rigidbody) Instantiate(deadCube, g.position, Quaternion.identity);
			// Kept inactive until the first explosion, so the debris does not fall or collide
			// beforehand.
			r.gameObject.SetActiveRecursively(false);
			
				expCubes.Add(r.rigidbody.transform);

		}
	}

	IEnumerator Collapse() {
		// Explosion sequence:
		beamSoundSource.Stop();
		
		// Hide Mesh
		GetComponent<MeshRenderer>().enabled = false;
		// However, the cubeColliders are still stopping stuff from going through the building
		
		// Hide collider
		foreach (Transform c in cubeColliders) {
			c.gameObject.active = false;
		}
		
		// Call explosion sounds
		int r = Random.Range (0, expSound.Length);
		beamSoundSource.PlayOneShot(expSound[r]);
		


		// Each 16m of building height gets its own explosion
		int extraExplosionCount = (int)(ySize/16);
		// Not to simulate a tiny house blowing up separately
		if (extraExplosionCount == 1) {
			extraExplosionCount = 0;
		}


		bool first = true;
		// Only the first explosion activates the debris, so later blasts push cubes that are
		// already awake.
		for (int i=0; i<extraExplosionCount; i++) {
			// the first one is stronger and goes up more
			float localExpForce = i==0 ? expForce : minorExpForce;
			float localExpRadius = i==0 ? minorExpRadius*1.5f : minorExpRadius;
			MakeExplosion(first, i*16 + 4, localExpForce,  localExpRadius, i==0 ? 12 : 1);
			first = false;
			yield return new WaitForSeconds(betweenExplosionsDelay);
		}
		
		if (extraExplosionCount == 0) {
			// "normal" Explosion at half height
			MakeExplosion(first, ySize/2, expForce, expRadius, expUp);
		}
		
		// Hide the death beam
		yield return new WaitForSeconds(endBeamDelay);
		deathBeam.enabled = false;
		emitter.emit = false;
		
		// Have to wait until the cubes have flown apart...
		// Maybe you could do a new raycast every frame, and only freeze if no cubes... seems like a lot of heavy processing...
		yield return new WaitForSeconds(allowFreezingCubesDelay);
		// From here IsNear returns false, so debris can freeze over this footprint.
		allowFreezingCubes = true;		
		
	}
	
	void MakeExplosion(bool firstExplosion, float yPos, 
	                   float localExpForce,  float expRange, float upness) {
		// yPos: Position relative to this Building at which the center of the explosion is made
		// The larger the building, the more important it will be to generate 2 or more explosions to
		// break it apart (not completely, but partially to make it look like it was damaged)
		Vector3 explosionPos = new Vector3(centre.x + Random.Range(-xSize/4,xSize/4),
		                                   yPos,
		                                   centre.z + Random.Range(-zSize/4,zSize/4));
		foreach (Transform g2 in expCubes) {
			if (firstExplosion) {
				g2.gameObject.SetActiveRecursively(true);
			}
			g2.rigidbody.AddExplosionForce(localExpForce, explosionPos, expRange, upness);
		}
	}
	
	public void QueueCollapse() {
		StartCoroutine(QueueCollapseInternal());
	}
	/// <summary>
	/// Only the first call acts; a second call on a building already under attack does nothing.
	/// </summary>
	IEnumerator QueueCollapseInternal() {
		if (! isUnderAttack) {
			yield return new WaitForSeconds(0.01f);// because otherwise you have no time to fiddle with the speed of the particle system
			isUnderAttack = true;
			attackStartTime = Time.time;
			emitter.emit = true;
			deathBeam.enabled = true;
			deathBeam.SetVertexCount(2);
			deathBeam.useWorldSpace = true;
			deathBeam.SetPosition(0, centre + Vector3.up * -50);
			deathBeam.SetPosition(1, centre + Vector3.up * 400);
			
			beamSoundSource.transform.position = centre;
			beamSoundSource.pitch = 1;
			beamSoundSource.Play();
			
			// Alarm all people to get out of there...
			foreach(Person p in people) {
				if (p != null) {
					p.SetAtRisk(true);
				}
			}
			// The waits add up to expDelay (0.5 + 5 x 0.1), and the pitch rises over the last 40
			// %.
			yield return new WaitForSeconds(expDelay*0.5f);
			yield return new WaitForSeconds(expDelay*0.1f);
			beamSoundSource.pitch = 1.05f;
			yield return new WaitForSeconds(expDelay*0.1f);
			beamSoundSource.pitch = 1.1f;
			yield return new WaitForSeconds(expDelay*0.1f);
			beamSoundSource.pitch = 1.15f;
			yield return new WaitForSeconds(expDelay*0.1f);
			beamSoundSource.pitch = 1.2f;
			yield return new WaitForSeconds(expDelay*0.1f);
			
			// Keep this here to start all the cube creation before the next frame (because there will be hiccups)
			GenerateSome();
		}
	}
	
	/// <summary>
	/// Null entries are skipped, so people whose objects are gone do not count.
	/// </summary>
	public bool HasSurvivors() {
		foreach(Person p in people) {
			if (p != null && p.IsActive()) {
				return true;
			}
		}
		return false;
	}
	
	public void FastDestroy() {
		expDelay = 0.5f;
		QueueCollapseInternal();
	}
}
