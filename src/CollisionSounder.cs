/*
 * Plays a random hit clip when a collision's relative speed exceeds velocityRequired, using the
 * object's own AudioSource or else the ship's FxSource.
 */
using UnityEngine;

public class CollisionSounder : MonoBehaviour {
	
	public AudioClip[] hitSound;
	
	public AudioSource source;
	
	public float velocityRequired = 15;
	
	static private SpaceShip hero;
	
	// Use this for initialization
	void Start () {
		if ( hero == null) hero = (SpaceShip) FindObjectOfType(typeof(SpaceShip));
		if ( source == null) source = (AudioSource) this.GetComponent(typeof(AudioSource));
		// The ship is found once and shared through a static field by all instances.
		if ( source == null) source = hero.FxSource;
	}
	
	void OnCollisionEnter(Collision collision) {
		
		if (collision.relativeVelocity.magnitude > velocityRequired && source != null) {
			int r = Random.Range(0, hitSound.Length);
			source.PlayOneShot(hitSound[r]);
		}
	}
	
}
