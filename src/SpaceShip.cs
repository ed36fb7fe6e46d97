/*
 * Flies the player's ship with rigidbody forces and keeps the rescue tally. Each physics step
 * turns input and the lookObject's heading into height, strafe and yaw changes, then passes the
 * height force and yaw change to AdjustEngines, which tilts the model and engines and sets glow
 * and engine sound. A hard collision sets damageTimer, which cuts control until it runs down.
 * Persons call AddPerson once at start and AddKilled or AddSaved once each; when remainingPeople
 * reaches 0 the PauseQuit menus get GameEnded, and OnGUI shows the counts.
 */
using UnityEngine;

public class SpaceShip : MonoBehaviour
{
	/// <summary>
	/// Up force per step, and the scale that turns heightForce into 0..1 for the engines.
	/// </summary>
	float climbUp = 30;
	float desiredFallSpeed = 30;
	float fastFallDistance = 40;
	float desiredClimbSpeed = 10;
	float leftRightSpeed = 30;
	float forwardSpeed = 30;
	float maxHitDamageTime = 3.5f;
	float smooth = 10.0f; //smooth camera look
	/// <summary>
	/// Yaw change in degrees per step that maps to rotForce 1.
	/// </summary>
	float maxCredibleRotation = 2;
	public Transform lookObject;

	/// <summary>
	/// Altitude held while no vertical button is pressed; yLocked marks that it has been captured.
	/// </summary>
	float desiredY;
	bool yLocked;
	
	float HudFadeInTime = 2f;
	float HudStartFadingInDelay = 5f;
	
	public PauseQuit menus;
	
	public AudioSource FxSource;
	float baseHitDamageTime = 3.5f;
	float damageTimer = 0;

	private bool hasGameEnded = false;

	private int saved = 0;
	private int killed = 0;
	private int totalPeople;
	private int remainingPeople;
	/// <summary>
	/// Minimum gap between teleport sounds, so several rescues at once play one sound.
	/// </summary>
	static float teleportSoundDelay = 0.1f;
	public AudioClip teleportSound;

	public void AddPerson()
	{
		totalPeople++;
		remainingPeople++;
	}

	public void AddKilled()
	{
		killed++;
		remainingPeople--;
		CheckForEndGame();
	}

	public void AddSaved()
	{
		saved++;
		remainingPeople--;
		CheckForEndGame();
	}
	
	public bool IsGameOver() {
		return remainingPeople == 0;
	}
	
	float lastTeleportTime = 0;
	public void TeleportSomeone()
	{
		if(Time.time > lastTeleportTime + teleportSoundDelay) {
			lastTeleportTime = Time.time;
					
			FxSource.PlayOneShot(teleportSound);
			
		}
		
	}

	void CheckForEndGame()
	{
		if(hasGameEnded)
			return;
		
		if(IsGameOver())
		{
			hasGameEnded = true;
			menus.GameEnded();
		}
	}

    void Start ()
	{
		rigidbody.sleepVelocity = 0.01f;
		rigidbody.sleepAngularVelocity = 0.01f;
		
		// Per-engine arrays parallel to engines; each engine needs a ParticleEmitter and
		// ParticleAnimator on it or a child, as AdjustEngines uses both every step.
		defaultEnginePosition = new Quaternion[engines.Length];
		engineGlow = new ParticleEmitter[engines.Length];
		engineGlowAnim = new ParticleAnimator[engines.Length];
		for(int i=0;i<engines.Length;i++)
		{
			defaultEnginePosition[i] = engines[i].rotation;
			
			engineGlow[i] = (ParticleEmitter)engines[i].GetComponentInChildren(typeof(ParticleEmitter));
			engineGlowAnim[i] = (ParticleAnimator)engines[i].GetComponentInChildren(typeof(ParticleAnimator));
		}
    }

	void debug(System.Object s)
	{
		print(s.ToString());
	}

	void FixedUpdate()
	{
        
		// While damaged no input or height-hold force is applied and the engines idle; the timer
		// is snapped to 0 so this test passes again.
		if(damageTimer == 0)
		{
			float heightForce = AdjustHeight();
			AdjustDirections();
			float rotForce = AdjustRotation();
			AdjustEngines(heightForce, rotForce);
		}
		else
		{
			AdjustEngines(0, 0);
			damageTimer -= Time.fixedDeltaTime;
			
			if(damageTimer <= 0)
				damageTimer = 0;
		}
	}
	
	
	
	public bool IsDamaged() {
		
		return damageTimer > 0;
	}
	
	void OnCollisionEnter(Collision collision) {
		
		foreach (ContactPoint contact in collision.contacts) {
			Debug.DrawRay(contact.point, contact.normal, Color.white);
		}
		if(collision.relativeVelocity.magnitude > 15)
		{
			// Hits over 15 cause damage; diff is 0 at 15 and 1 at 38, e.g. 26.5 gives 0.5 and a
			// 4.0 s candidate, which the cap brings to 3.5 s.
			float diff = (collision.relativeVelocity.magnitude - 15)/(38f-15f);
			damageTimer = Mathf.Max(damageTimer, baseHitDamageTime + diff);
			damageTimer = Mathf.Min(damageTimer, maxHitDamageTime);
			print ("Collision " + diff);
        }
    }
	
	float AdjustRotation()
    {
		var lookAngles = lookObject.transform.rotation.eulerAngles;
        var lookYawRotation = Quaternion.Euler(0.0f, lookAngles.y, 0.0f);
		// Only the look yaw is followed, closing a deltaTime*smooth share of the gap per step,
		// e.g. 0.2 at a 0.02 s step.
		var oldRotation = transform.rotation;
        transform.rotation = Quaternion.Slerp(transform.rotation, lookYawRotation, Time.deltaTime * smooth);
		// Yaw change this step, wrapped to -180..180, scaled by maxCredibleRotation and clamped to
		// -1..1 for engine tilt and glow.
		return Mathf.Min(1,Mathf.Max(-1,Mathf.DeltaAngle(transform.rotation.eulerAngles.y, oldRotation.eulerAngles.y) / maxCredibleRotation));
    }
	
	public Transform[] engines;
	Quaternion[] defaultEnginePosition;
	ParticleEmitter[] engineGlow;
	ParticleAnimator[] engineGlowAnim;
	public Color[] engineLowColor;
	public Color[] engineHighColor;
	
	public Transform shipModel;
	public AudioSource engineSound;
	public AudioSource engineSound2;
	
	void AdjustEngines(float heightForce, float rotForce)
    {
		// Holding Up gives 30/30 = 1 here; downward force clamps to 0.
		float smoothedHeight = Mathf.Clamp((heightForce/climbUp),0,1);
		
		// necessary as people were able to essentially neutralise gravity
		smoothedHeight *= 0.5f;

		// Adjust ship roll
		float horzInput = Input.GetAxis("Horizontal");
		float vertInput = Input.GetAxis("Vertical");
		if (IsDamaged())
		{
			horzInput = 0;
			vertInput = 0;
		}
		Vector3 currentShipEuler = transform.rotation.eulerAngles;
		// Forward input pitches the model up to 10° and sideways input rolls it, easing 10% of the
		// way each call.
		float rollAngle = vertInput * 10.0f;
		float tiltRight = horzInput * -10.0f;
		Quaternion shipDesiredRot = Quaternion.Euler(currentShipEuler.x + rollAngle, currentShipEuler.y, currentShipEuler.z + tiltRight);
		shipModel.rotation = Quaternion.Slerp(shipModel.rotation, shipDesiredRot, 0.1f);

		
		float moveForce = Mathf.Max(Mathf.Abs(horzInput), Mathf.Abs(vertInput));
		float smoothedUpMove = Mathf.Clamp(heightForce/climbUp, -0.2f, 1);
		// Engine effort in 0..1; e.g. full sideways input while holding height gives 0.5, and
		// falling can pull it down only by 0.2.
		float m = Mathf.Clamp(moveForce * 0.5f + Mathf.Abs(rotForce/2) + smoothedUpMove, -1f, 1f);
	
		if(IsDamaged())
			m = 0.33f;
		
		m = Mathf.Lerp(smoothedEngineForce, m, 0.05f);
		smoothedEngineForce = m;
		
		
		
		Color[] noiseParticleColours = new Color[5];
		for(int c=0;c<5;c++)
			noiseParticleColours[c] = Color.Lerp (engineLowColor[0],engineHighColor[0], Mathf.Clamp(m,0f,1f));
	
		
		
		float soundShipForce = Mathf.Clamp(moveForce + smoothedUpMove, 0f, 1f);
		if(IsDamaged())
			soundShipForce = 0.6f;
		soundShipForce = Mathf.Lerp(smoothedEngineSoundForce, soundShipForce, 0.05f);
		smoothedEngineSoundForce = soundShipForce;
		
		engineSound.volume = Mathf.Clamp(soundShipForce * 0.6f, 0f, 1f);
		engineSound.pitch = 1f;
        
		float rotDiff = 0;
		
		for(int i=0;i<engines.Length;i++)
		{
			if(!IsDamaged()) {
				
				Quaternion shipRot = shipModel.rotation * defaultEnginePosition[i];
				
				var currentEulerAngles = shipRot.eulerAngles;
				
				// Sideways input, lift and turning tilt each engine, capped at ±20°; e.g. full
				// sideways at fwdDir 1 while climbing (smoothedHeight 0.5) gives 10 - 15 = -5.
				float engineRollAngle = horzInput * 10.0f * engineFwdDir[i] + -smoothedHeight * 30.0f + rotForce * 15.0f * engineRotDir[i];
				if (engineRollAngle > 20) {
					engineRollAngle = 20;
				}
				if (engineRollAngle < -20) {
					engineRollAngle = -20;
				}
				
				// Forward input tips engines up to 40°, less while climbing.
				float lookAngle = vertInput * 40f * engineFwdDir[i] * (1-smoothedHeight);
				
				var engineRot = Quaternion.Euler(currentEulerAngles.x + lookAngle, currentEulerAngles.y, currentEulerAngles.z - engineRollAngle);
				
				rotDiff += Quaternion.Angle(engines[i].rotation, engineRot);
				
				engines[i].rotation = Quaternion.Slerp(engines[i].rotation, engineRot, 0.1f);
			}
			
			engineGlow[i].maxSize = 0.4f + m*0.2f;

			engineGlowAnim[i].colorAnimation = noiseParticleColours;
			
		}
		
		smoothedMotorChangeSoundValue = Mathf.Lerp(smoothedMotorChangeSoundValue, rotDiff, 0.1f);
		
		engineSound2.volume = 0.7f + Mathf.Clamp(soundShipForce * 0.3f, 0f, 0.3f);
		engineSound2.pitch = 0.8f + smoothedEngineSoundForce;
		
    }

    void AdjustDirections()
    {
        float horzInput = Input.GetAxis("Horizontal");
		rigidbody.AddForce(lookObject.transform.right * horzInput * leftRightSpeed);
        float vertInput = Input.GetAxis("Vertical");
		rigidbody.AddForce(lookObject.transform.forward * vertInput * forwardSpeed);
    }

	public bool IsJumping() {
		
		return false;
	}
	
	public bool IsMovingBackwards() {
		
		return false;
	}
	
	public float GetLockCameraTimer() {
		
		return 0.0f;
	}
	
	float smoothedEngineForce = 0f;
	float smoothedEngineSoundForce = 0f;
	float smoothedMotorChangeSoundValue = 0f;

	public int[] engineFwdDir;
	public int[] engineRotDir;

    float AdjustHeight()
    {
        float amountOfForceAdded = 0;
		if(Input.GetButton("Down"))
        {
			yLocked = false;
			amountOfForceAdded += FallCarefully();
        }
		else if(Input.GetButton("Up"))
        {
			yLocked = false;
			amountOfForceAdded += AddForceUp(climbUp);
        }
        else
        {
			// The first step without vertical input captures the current height.
			if(!yLocked)
			{
				yLocked = true;
				desiredY = transform.position.y;
			}
			// desiredY follows the ship upward, so after releasing Up while rising the hold height
			// is the highest point reached.
			if(transform.position.y > desiredY)
				desiredY = transform.position.y;
			
			if(transform.position.y > desiredY)
				amountOfForceAdded += FallCarefully();
			else if(transform.position.y < desiredY)
			{
				// lock climb speed
				if(rigidbody.velocity.y < desiredClimbSpeed)
				{
					// Pushes up by enough to cancel falling speed plus 5.9, within 0..climbUp;
					// e.g. falling at 3 gives 8.9.
					amountOfForceAdded += AddForceUp(Mathf.Clamp(-rigidbody.velocity.y + 5.9f, 0, climbUp));
				}
			}
				
			//else we'll float, even with the damping;
        }
		return amountOfForceAdded;
    }
	
	float FallCarefully()
    {
        var air = 0f;
		
		// Pushes down at full force only while falling slower than the target speed, so descent
		// settles near it.
		if(rigidbody.velocity.y > -calcDesiredFallSpeed())
			air += AddForceUp( -climbUp);
		
		return air;
    }
	
	float calcDesiredFallSpeed()
	{
		// While Down is held yLocked is false, so the target is 60; only a held altitude can give
		// 30.
		if(yLocked && Mathf.Abs(rigidbody.velocity.y - desiredY) <= fastFallDistance)
			return desiredFallSpeed;
		else
			return desiredFallSpeed*2;
	}

    float AddForceUp(float force)
    {
		rigidbody.AddForce(Vector3.up * force);
        return force;
    }
	
	void OnGUI()
	{
	
		if (Time.time < HudStartFadingInDelay) {
			
			return;
		
		}
		
		float alpha;
		
		if (Time.time < HudStartFadingInDelay + HudFadeInTime) {
		
			// e.g. at 6 s alpha is 0.5; nothing shows before 5 s.
			alpha = (Time.time - HudStartFadingInDelay)/HudFadeInTime;
			
		} else {
		
			alpha = 1f;
			
		}
	
		MyGUI.Label(new Rect(10,10,300,30), "Saved: " + saved, MyGUI.GetMainStyle(alpha));
		MyGUI.Label(new Rect(10,40,300,30), "Remaining: " + remainingPeople, MyGUI.GetMainStyle(alpha));
		MyGUI.Label(new Rect(10,70,300,30), "Lost: " + killed, MyGUI.GetMainStyle(alpha));
		
	}
	
	
}
