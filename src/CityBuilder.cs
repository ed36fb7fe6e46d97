/*
 * Generates a grid city of hollow cube buildings and then destroys one building at a time on a
 * shrinking timer. Start lays out columns and rows of footprints and calls MakeBuilding for each,
 * which places cube colliders, merges their meshes into the building, and seats people on
 * step-back terraces. Buildings sit in three lists: alive, empty (no survivors) and destroyed.
 * Update picks targets from these lists, and isInsideABuilding answers position queries against
 * all three.
 */
using UnityEngine;
using System.Collections;

public class CityBuilder : MonoBehaviour {
	
	
	public static float cubeScale = 4f;
	public static float personScale = 1.9f;
	public static float bigScale = 10;
	private static int citySizeX = 100;
	private static int citySizeZ = 100;
	private static int betweenBuildings = 4;
	private static float roofChance = 0.75f;
	private static float sizeReduceChance = 0.2f;
	private static float personChance = 0.8f;
	private static float gapScale = 1f;
	private static int minHeight = 1;
	private static int maxHeight = 24;
	private static int minWidth = 2;
	
	private static float initialDestructionDelay = 25;
	private static float minDestructionDelay = 13;
	/// <summary>
	/// With 25 and 13 this is 2 seconds, so the gap between targets shrinks from 25 down to the 13
	/// floor over six steps.
	/// </summary>
	private static float destructionDelayDecrement = (initialDestructionDelay-minDestructionDelay)/6;
	private static float firstBuildingDestructionDelay = 4;
	private float destructionDelay = CityBuilder.initialDestructionDelay;

	public Transform cube1;
	public Transform person;
	public Building basePrefab;
	public Transform rubbleMesh;
	
	public AudioClip AlarmSound;
	
	ArrayList aliveBuildings;
	ArrayList emptyBuildings;
	ArrayList destroyedBuildings;
	
	float destructionTimer;
	
	SpaceShip hero;
	
	// Use this for initialization
	void Start () {
		// smaller city in the editor
		citySizeX = Application.platform == RuntimePlatform.WindowsEditor ? 23 : citySizeX;
		citySizeZ = Application.platform == RuntimePlatform.WindowsEditor ? 50 : citySizeZ;
		
		hero = (SpaceShip) FindObjectOfType(typeof(SpaceShip));
		GoStaticWhenStationary.SetSharedRubbleMesh(rubbleMesh);
		// Starting the timer 4 seconds short of the full delay makes the first building fall 4
		// seconds after start instead of after 25.
		destructionTimer = destructionDelay-firstBuildingDestructionDelay;
		
		aliveBuildings = new ArrayList();
		destroyedBuildings = new ArrayList();
		emptyBuildings = new ArrayList();
		int buildingCount = 0;
		// Grid units are cube cells, and world position is cell * cubeScale * gapScale. Each
		// column is xSize cells wide plus a 4-cell street, and each building in it is followed by
		// a 4-cell gap along z.
		for (int i = 0 + betweenBuildings; i < citySizeX; ) {
			int xSize = RandomInts.Range(10, 12);
			for (int j = 0 + betweenBuildings; j < citySizeZ; ) {
				// The building's own x extent is drawn separately from the column width, so
				// buildings in one column can differ in depth while sharing the column spacing.
				int buildingXSize = RandomInts.Range(5, xSize);
				int zSize = RandomInts.Range(4, 10);
				int myHeight = RandomInts.Range(minHeight, maxHeight);
				aliveBuildings.Add(MakeBuilding(i, j, buildingXSize, zSize, myHeight));
				
				buildingCount++;
				j += zSize + betweenBuildings;
			}
			i += xSize + betweenBuildings;
		}
		print("building count: " + buildingCount);

	}

	bool MaybeXInPerson(Building b, int xStart, int zStart, int xSize, int zSize,
	                         int level, int xIn, 
	                         int zIn, Vector3 centre) {
		return MaybeInPerson(b, xStart, zStart, xSize, zSize, 
		                      level, xIn, zIn, true, centre);
	}
	
	bool MaybeZInPerson(Building b, int xStart, int zStart, int xSize, int zSize,
	                         int level, int xIn,
	                         int zIn, Vector3 centre) {
		return MaybeInPerson(b, xStart, zStart, xSize, zSize, 
		                      level, xIn, zIn, false, centre);
	}
	
	bool FiftyFifty(){
		if (Random.value > 0.5) 
			return true;
		return false;
	}
	
	/// <summary>
	/// With chance personChance, puts one person on the current inset ring of a level. When useX is
	/// true, x is the ring's near or far x edge and z is random along it; otherwise the axes swap.
	/// It returns whether a person was placed, so the caller can fall back to the other axis.
	/// </summary>
	bool MaybeInPerson(Building b, int xStart, int zStart, int xSize, int zSize,
	                         int level, int xIn, 
	                         int zIn, bool useX, Vector3 centre) {
		if (Random.value < personChance) {
			int x, z;
			if (useX) {
				x=xIn;
				if (FiftyFifty()) {
					x = xSize-xIn-1;
				}
				z = RandomInts.Range(zIn, zSize-zIn-1);
			} else {
				z=zIn;
				if (FiftyFifty()) {
					z = zSize-zIn-1;
				}
				x = RandomInts.Range(xIn, xSize-xIn-1);
			}
			// Sets the person on top of this level. For example, level 2 gives 3 * 4 + 0.95 =
			// 12.95.
			float personHeight = (level+1) * cubeScale + personScale/2;
			Vector3 lookAt = new Vector3(centre.x, personHeight, centre.z);
			Vector3 putHere = new Vector3((x+xStart) * cubeScale * gapScale, personHeight, (z+zStart) * cubeScale * gapScale);
			Transform t =(Transform) Instantiate(person, putHere, Quaternion.identity );
			t.LookAt(lookAt);
			// Turns the person round, so they face away from the building centre.
			t.Rotate(0, 180, 0);
			Person p = (Person) t.GetComponent(typeof(Person));
			p.SetBuilding(b);
			b.AddPerson(p);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Width left after insetting both sides; for example, xSize 10 with xIn 2 leaves 6.
	/// </summary>
	int MyWidth (int xSize, int xIn) {
		return xSize - xIn - xIn;
	}
	
	bool IsEdge(int x, int xIn, int xSize, int z, int zIn, int zSize) {
		if (x == xIn || x == xSize-xIn-1)
			return true;
		if (z == zIn || z == zSize-zIn-1)
			return true;
		return false;
	}
	
	Building MakeBuilding(int xStart, int zStart, int xSize, int zSize, int myHeight) {
		ArrayList meshes = new ArrayList();
		
		int generatedCubes = 0;
		int xIn = 0;
		int zIn = 0;
		
		bool roof = Random.value < roofChance ? true : false;
		
		Building building = (Building) Instantiate(basePrefab, new Vector3(0, 0, 0), Quaternion.identity );
		// myHeight/2 is integer division, so a 7-level building gets centre height 3 * 4 = 12.
		Vector3 centre = new Vector3(
			(xStart + xSize/2) * cubeScale * gapScale, 
			myHeight/2 * cubeScale, 
			(zStart + zSize/2) * cubeScale * gapScale);
		building.SetCentre(centre);
		
		// Arbitrary deductions
		building.SetSize(xStart*cubeScale*gapScale-cubeScale/2,
		                 zStart*cubeScale*gapScale-cubeScale/2, 
		                 xSize*cubeScale*gapScale,
		                 myHeight*cubeScale*gapScale,
		                 zSize*cubeScale*gapScale);		
		
		
		for (int i = 0; i < myHeight; i++) {
			bool topLevel = (i == myHeight-1);
			bool lotsPeopleHere;
			// About one level in five is built solid, and only those levels make the building step
			// inward and may get a person.
			if (Random.value < sizeReduceChance) {
				lotsPeopleHere = true;
			} else {
				lotsPeopleHere = false;
			}
			
			for (int j = xIn; j <= xSize-xIn-1; j++) {
				for (int k = zIn; k <= zSize-zIn-1; k++) {
					// True for every cell on the current inset ring, not only the four corners.
					// Inner cells get cubes only on solid levels or on a roofed top level.
					bool corner = (j == xIn || k == zIn || j == xSize-xIn-1||k == zSize-zIn-1);
					if (lotsPeopleHere || corner || (topLevel && roof)) {
						Transform c3 = (Transform) Instantiate(cube1, 
							new Vector3((j+xStart) * cubeScale * gapScale, (i)* cubeScale +cubeScale/2, (k+zStart)*cubeScale*gapScale), 
							Quaternion.identity);
						meshes.Add(c3.GetComponent(typeof(MeshFilter)));
						// Each cube keeps its collider but is not drawn. Its mesh is drawn through
						// the combined building mesh built at the end.
						c3.GetComponent<MeshRenderer>().enabled = false;
						building.AddCube(c3);
						generatedCubes++;
					}
				}
			}
			if (lotsPeopleHere) {
				if ((FiftyFifty())
					&& (MyWidth (xSize, xIn) > 1 + minWidth)
					&& (MyWidth (zSize, zIn) > 1 + minWidth)) {
					if (! MaybeXInPerson(building, xStart, zStart,  
					                             xSize, zSize,
									 i, xIn, zIn, centre)) { // and vice versa, both get tried but resolve
						MaybeZInPerson(building, xStart, zStart,  
							                             xSize, zSize,
										 i, xIn, zIn, centre);
					}
					// The person was placed at the old inset, so after this step they stand on a
					// terrace outside the narrower levels above.
					xIn++;
					zIn++;
				} else {
					if ((FiftyFifty())
						|| (MyWidth (zSize, zIn) <= 1 + minWidth)) { // test one condition and let the second try for remaining cases below
						if (MyWidth (xSize, xIn) > 1 + minWidth) {
							MaybeXInPerson(building, xStart, zStart, xSize, zSize,
								         i, xIn, 
									 zIn, centre);
							xIn++;
							// Skips the z-inset check below so that only one axis steps in on this
							// level.
							continue;
						}
					}
					if (MyWidth (zSize, zIn) > 1 + minWidth) {
						MaybeZInPerson(building, xStart, zStart,
							                      xSize, zSize,
							                      i, xIn, 
							                      zIn, centre);
						zIn ++;
					}
				}
			}
			
		}
		Debug.Log("Building has " + generatedCubes + " cubes.");
		
		MeshCombiner.MyCombineMeshes(meshes, building.transform);
		
		return building;
	}
	
	// Update is called once per frame
	void Update () {
		// For debugging, does not hamper build speed.
		if (Input.GetKey("q") == true && Input.GetKeyDown("l") == true) {
			TargetRandomBuilding(true);
		}
		
		// Once every building has been targeted, the timer stops.
		if (aliveBuildings.Count == 0 && emptyBuildings.Count == 0) {
			return;
		}
		
		destructionTimer += Time.deltaTime;
		
		if (destructionTimer >= destructionDelay) {
			destructionTimer = 0;
			
			// now count backwards!
			destructionDelay = Mathf.Max(minDestructionDelay, destructionDelay-destructionDelayDecrement);
			
			TargetRandomBuilding(false);
		}
		
	}
	
	void FixedUpdate() {
	}
	
	void TargetRandomBuilding(bool fastDestroy) {
		Building potential = null;
		// Alive buildings are removed as they are drawn. Those without survivors are moved to the
		// empty list and the draw is retried, so empty buildings are only targeted once no
		// occupied one is left.
		while (potential == null) {
			if (aliveBuildings.Count > 0) {
				int r = RandomInts.Range(0, aliveBuildings.Count-1);
				// Apparently the iterator system NEEDS the cast...
				potential = (Building) aliveBuildings[r];
				// Not the most efficient, but I think it's better when a building with becomes
				// empty is gone (to avoid the accumulation of veeery empty buildings at the end)
				aliveBuildings.RemoveAt(r);
				if (! potential.HasSurvivors()) {
					emptyBuildings.Add(potential);
					potential = null;
				}
			} else if (emptyBuildings.Count > 0) {
				int r = RandomInts.Range(0, emptyBuildings.Count-1);
				potential = (Building) emptyBuildings[r];
				emptyBuildings.RemoveAt(r);
			} else {
				return; // Every building is destroyed, none are empty
			}
		}

		hero.FxSource.PlayOneShot(AlarmSound);
		destroyedBuildings.Add(potential);
		// QueueCollapse starts the beam and countdown. FastDestroy is additionally called only for
		// the debug key combination.
		potential.QueueCollapse();
		if (fastDestroy) {
			potential.FastDestroy();
		}
	}
	
	/// <summary>
	/// Checks all three lists so that rubble is not frozen inside any footprint. Building.IsNear
	/// returns false once a collapsed building allows freezing. Destroyed entries are null-checked
	/// because they may already be destroyed objects.
	/// </summary>
	public bool isInsideABuilding(float otherX, float otherZ) {
		foreach (Building b in aliveBuildings) {
			if (b.IsNear(otherX, otherZ)) {
				return true;
			}
		}
		foreach (Building b in emptyBuildings) {
			if (b.IsNear(otherX, otherZ)) {
				return true;
			}
		}
		foreach (Building b in destroyedBuildings) {
			if (b != null && b.IsNear(otherX, otherZ)) {
				return true;
			}
		}
		return false;
	}
}
