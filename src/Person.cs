/*
 * A civilian the ship rescues by hovering near it and pressing Rescue, or that dies on a hard
 * collision. Each registers with the one SpaceShip, found once and shared statically, and reports
 * its death or rescue to it for the counts and game end. While alive, Update tracks distance to
 * the ship and draws a beam; afterwards its state and timing feed the target icons.
 */
using UnityEngine;

public class Person : MonoBehaviour
{
	/// <summary>
	/// state starts Alive; Die and Saved act only on Alive, so each outcome is reported once.
	/// </summary>
	private enum PersonState {Alive, Dead, Rescued};
	/// <summary>
	/// Widened to 28.5 while the ship is moving.
	/// </summary>
	private static float pickupDist = 19;
	/// <summary>
	/// Seconds after disappearing during which Recentness fades from 1 to 0; e.g. 1.5 s after a
	/// rescue gives 0.5.
	/// </summary>
	static float recentRescueTime = 3f;
	static float recentDeathTime = 7f;
	static float beamPersistAfterRescueTime = 1f;
	static float flyingRescueSpeedFactor = 1.5f;
	static float flyingRescueDistanceFactor = 1.5f;
	static SpaceShip hero;
	float pickupTimer = 0;
	float disappearedTime = 0;
	public AudioClip blip;
	public Color defaultColor;
	public Color fullColor;
	public Color fullStartColor;
	public GameObject myModel;
	public ParticleEmitter rescueEmitter;
	public ParticleEmitter deathEmitter;
	bool atRisk;
	private PersonState state;
	public LineRenderer beam;

	private bool hasBeam = false;
	
	private Building building;
	
	void Start()
	{
		if(hero == null)
			hero = FindObjectOfType(typeof(SpaceShip)) as SpaceShip;
		hero.AddPerson();
	}
			
	public void SetBuilding(Building b) {
		building = b;
	}
	
	public float GetAlertStatus() {
	
		return building.LifeTimeRemaining();
		
	}
		
	public bool RecentlyInactive() {
		
		if (state == PersonState.Rescued && disappearedTime + recentRescueTime > Time.time) {
			
			return true;
			
		} else if (state == PersonState.Dead && disappearedTime + recentDeathTime > Time.time) {
			
			return true;
			
		}
		
		return false;
	}
	
	public float Recentness() {
		
		if (state == PersonState.Rescued) {
			
			return Mathf.Clamp(1f - (Time.time - disappearedTime)/recentRescueTime, 0, 1f);
			
		} else if (state == PersonState.Dead) {
			
			return Mathf.Clamp(1f - (Time.time - disappearedTime)/recentDeathTime, 0, 1f);
			
		} else {
			
			return 0f;
			
		}
		
	}
	
	public void SetAtRisk (bool val)
	{
		atRisk = val;
	}
	
	public bool IsActive() {
		
		return state == PersonState.Alive;
		
	}
	
	public bool BeingPickedUp() {
		
		return state == PersonState.Alive && pickupTimer > 0;
		
	}
	
	public bool AtRisk() {
		
		return atRisk;
	}
	
	public bool WasSaved() {
		
		return state == PersonState.Rescued;
	}
	
	public bool ReadyToSave() {
		return state == PersonState.Alive && pickupTimer > 0;
	}
	
	void Update()
	{
		if(state != PersonState.Alive)
		{
			// For one second after a rescue the beam's end keeps following the ship; then the beam
			// is destroyed.
			if (state == PersonState.Rescued && Time.time - disappearedTime < beamPersistAfterRescueTime) {
				
				beam.SetPosition(1, hero.transform.position);
			} else {
			
				if(beam != null) {
					Destroy(beam);
				}
				
			}
			
			return;
		}
		
		float dist = Vector3.Distance(transform.position, hero.transform.position);
		
		bool heroIsMoving = hero.rigidbody.velocity.sqrMagnitude > 1f;
		
		// && binds tighter than ||, so the wider radius applies only to a moving ship.
		if (dist < pickupDist || heroIsMoving && dist < pickupDist * flyingRescueDistanceFactor) {
			
			 {
				// pickupTimer is zeroed on leaving range, so the blip plays once per entry.
				if (pickupTimer <= 0) {
					hero.FxSource.PlayOneShot(blip);
				}
				
				if (heroIsMoving) {
					
					pickupTimer += Time.deltaTime * flyingRescueSpeedFactor;
					
				} else {
					
					pickupTimer += Time.deltaTime;
					
				}
				
				if(!hasBeam)
				{
					beam.enabled = true;
					beam.SetVertexCount(2);
					beam.useWorldSpace = true;
					hasBeam = true;
				}
				beam.SetPosition(0, transform.position);
				beam.SetPosition(1, hero.transform.position);
				
				// pickupTimer is already above 0 here, so Rescue works on any in-range frame;
				// returning keeps the rescue colours set by Saved from being overwritten below.
				if (ReadyToSave() && Input.GetButtonDown("Rescue") ) {
						Saved ();
						return;
				}
			
				// reinforce default colour
				beam.SetColors(defaultColor, defaultColor);
				beam.SetWidth(2,2);
				
			}

		}
		else
		{
			pickupTimer = 0;
			if(hasBeam)
			{
				beam.enabled = false;
				hasBeam = false;
			}
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		if (collision.relativeVelocity.magnitude > 5) {
			Die ();
		}

	}
	
	void Die()
	{
		if(state != PersonState.Alive) {
			print("Person tried to die twice?");
			return;
		}
		deathEmitter.Emit();
		
		state = PersonState.Dead;

		hero.AddKilled();
		Disappear ();
		
		Destroy(beam);
		
	}
	
	void Saved()
	{
		if(state != PersonState.Alive) {
			print("Person tried to be saved twice?");
			return;
		}
		beam.SetColors(fullStartColor, fullColor);
		beam.SetWidth(2.2f,1.2f);
		
		rescueEmitter.Emit();
		
		state = PersonState.Rescued;
		
		hero.AddSaved();
		hero.TeleportSomeone();
		
		Disappear ();
	}
	
	/// <summary>
	/// Removing body, model and collider stops further collisions while the GameObject stays for
	/// the icons.
	/// </summary>
	void Disappear() {
		
		disappearedTime = Time.time;
		
		Destroy (rigidbody);
		Destroy (myModel);
		
		Destroy(collider);
		
		
		
	}
	
	
	
    
}
