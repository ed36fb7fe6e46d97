/*
 * Mouse look that rotates the transform by mouse axes. Vertical pitch is clamped to
 * minimumY..maximumY and tracked in rotationY. All input is ignored while either static lock is
 * set. Start sets a 0.1-second lock.
 */
using UnityEngine;
using System.Collections;
 
[AddComponentMenu("Camera-Control/My Mouse Look")]
public class MyMouseLook : MonoBehaviour {
	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	
	public float minimumX = -360F;
	public float maximumX = 360F;
	
	public float minimumY = -60F;
	public float maximumY = 60F;
	
	float rotationY = 0F;
	
	private static bool temporaryLock;
	private static bool mouseLock;
	
	public static void LockControls(bool value) {
		mouseLock = value;
	}
	
	private void InstTemporarilyLockControls() {
		temporaryLock = true;
		StartCoroutine(RestoreControlsLater());
	}
	
	private IEnumerator RestoreControlsLater() {
		yield return new WaitForSeconds(0.1f);
		temporaryLock = false;
	}

	void Update ()
	{
		if (temporaryLock || mouseLock) return;
		if (axes == RotationAxes.MouseXAndY)
		{
			// Yaw is read back from the current angles and is not clamped, so minimumX and
			// maximumX do not take effect here.
			float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
			
			rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
			
			transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
		}
		else if (axes == RotationAxes.MouseX)
		{
			transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
		}
		else
		{
			rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
			
			transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
		}
	}
	
	void Start ()
	{
		// Make the rigid body not change rotation
		if (rigidbody)
			rigidbody.freezeRotation = true;
		// The lock is static, so an instance starting inside another's 0.1-second window does not
		// start a second restore.
		if (! temporaryLock) {
			InstTemporarilyLockControls(); // to avoid firing accidentally on start
		}
	}
}
