using UnityEngine;

/// <summary>
/// Sets every animation state's playback speed to animSpeed once, before any state starts playing.
/// </summary>
public class AnimFast : MonoBehaviour {
	public float animSpeed;
	
	// Use this for initialization
	public void Awake () {
		// For some reason it is important to use awake instead of start,
		// since start occurs too late when this is attached e.g. to the SR_mine_SphereRing prefab
		foreach(AnimationState state in animation) {
				state.speed = animSpeed;
		}
	}	
	
}
