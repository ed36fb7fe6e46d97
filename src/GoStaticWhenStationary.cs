/*
 * Thanks to http://answers.unity3d.com/questions/299110/setting-static-constraint-to-rigidbody.html#answer-299486
 * Thanks to http://answers.unity3d.com/questions/299444/check-whether-a-gameobject-has-stopped-moving.html
 * 
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Freezes settled debris and merges it into shared rubble meshes in batches.
/// </summary>
public class GoStaticWhenStationary : MonoBehaviour {
	
	private static int minRubbleBatchSize = 100;
	private static int maxRubbleBatchSize = 500;
	private static float rubbleBatchDelay = 2;
	private static ArrayList rubble = new ArrayList();
	private static Transform sharedRubbleMesh;
	
	private static float BatchStartWaitingTime = 0;
	
	private static float liveTime = 9; // Time to be an actual physical object before freezing again
	private static float stationaryTime = 0.5f; // Time to stay motionless before freezing (with a bit of delta, to allow some rolling)
	private static int rubbleMeshCounter = 0;
	
	
	public static void SetSharedRubbleMesh(Transform rubbleMesh) {
		sharedRubbleMesh = rubbleMesh;
	}
	
	public Transform meshTransform;
	
	
	private bool finished = false;
	private float timer;
	private float stationaryTimer; // counts up when stationary
	
	// The idea is that the building occupies a convex space including some heigth above it (arch), which should be calculated in 2D
	private static CityBuilder cityBuilder; // For collision checking
	
	// Use this for initialization
	void Start () {
		// Random head start so debris from one building does not all check at once.
		timer = Random.Range(0f, 2f);
		if (cityBuilder == null) {
			cityBuilder = (CityBuilder) FindObjectOfType(typeof(CityBuilder));
		print ("finding citybuilder for GoStaticWhenStationary");
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (finished) {
			enabled = false;
			return;
		}
		if (timer > liveTime) {
			if (ReadyToFreeze()) {
				finished = true;
				Destroy(transform.GetComponent<Rigidbody>());
				rubble.Add(this);
				// Merges at once at 500 pieces; above 100 it merges only after rubbleBatchDelay
				// since the count hit 100.
				if (rubble.Count >= maxRubbleBatchSize) {
					CreateNextBatch();
				} else if (rubble.Count > minRubbleBatchSize) {
					if (Time.time > BatchStartWaitingTime + rubbleBatchDelay) {
						CreateNextBatch();
					} 
				} else if (rubble.Count == minRubbleBatchSize) {
					BatchStartWaitingTime = Time.time;
				}
			} else {
				// Near-zero motion must last stationaryTime, so slow rolling still resets the
				// timer.
				if (rigidbody.velocity.magnitude < 0.01f && rigidbody.angularVelocity.magnitude < 0.01f) {
					stationaryTimer += Time.deltaTime;
				} else {
					stationaryTimer = 0;
				}
			}
		} else {
			timer += Time.deltaTime;
		}
	}
	
	bool ReadyToFreeze() {
		return (
			rigidbody.IsSleeping() || 
			stationaryTimer > stationaryTime
			)
			&& ! cityBuilder.isInsideABuilding(transform.position.x, transform.position.z);
	}
	
	static void CreateNextBatch() {
		rubbleMeshCounter++;
		print ("Rubble mesh number " + rubbleMeshCounter);
		ArrayList meshes = new ArrayList();
		Transform r = (Transform) Instantiate(sharedRubbleMesh, 
			new Vector3(0, 0, 0), 
			Quaternion.identity);
		for (int i = 0; i < rubble.Count; i++) {
			GoStaticWhenStationary x = (GoStaticWhenStationary)rubble[i];
			MeshFilter mc = x.meshTransform.GetComponent<MeshFilter>();
			meshes.Add(mc);
			Destroy(x.meshTransform.gameObject);
		}
		
		
		MeshCombiner.MyCombineMeshes(meshes, r);
		
		// The merged pieces' mesh objects were destroyed, so a fresh list is started.
		rubble = new ArrayList();
	}
}
