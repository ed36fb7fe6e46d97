/*
 * Places a camera each physics step on an orbit around the object this component sits on. Its yaw
 * damps toward turnLookerX's yaw and its pitch lerps toward turnLookerY's pitch. It then sits
 * distance units behind a center point raised aboveDist above the target. aboveDist starts at
 * initialAboveDist and FixedUpdate moves it toward defaultAboveDist. Awake calls Cut once so the
 * first placement skips yaw smoothing.
 */
using System;
using UnityEngine;

[Serializable]
public class ModifiedThirdPersonCamera : MonoBehaviour
{
    public Transform cameraTransform;

    private Transform _target;

    public Transform turnLookerX;
    public Transform turnLookerY;

    public float distance = 7f;
    private float aboveDist;
    public float defaultAboveDist = 0.6f;
    public float initialAboveDist = 10f;
    public float verticleLerpAmount = 0.2f;
    public float snapSmoothLag = 0.2f;
    public float snapMaxSpeed = 720f;
    public float lockCameraTimeout = 0.2f;

    private Vector3 headOffset = Vector3.zero;
    private Vector3 centerOffset = Vector3.zero;

    private float heightVelocity = 9990f;
    private float horizontalAngleVelocity;
    private float verticalAngleVelocity = 0f;
    private float targetHeight = 100000f;

    public virtual void Awake()
    {
        aboveDist = initialAboveDist;
        if (!cameraTransform && Camera.main)
            cameraTransform = Camera.main.transform;
        // With no assigned or main camera the component disables itself and returns before _target
        // is set.
        if (!cameraTransform)
        {
            Debug.Log("Please assign a camera to the ThirdPersonCamera script.");
            enabled = false;
            return;
        }
        if (transform)
            _target = transform;
        centerOffset = new Vector3(0f, aboveDist, 0f);
        Cut(_target, centerOffset);
    }

    public virtual void DebugDrawStuff()
    {
        Debug.DrawLine(_target.position, _target.position + headOffset);
    }

    public virtual float AngleDistance(float a, float b)
    {
        // Both angles are wrapped into 0 to 360 before the plain difference is taken, so 350 and
        // 10 give 340.
        a = Mathf.Repeat(a, 360f);
        b = Mathf.Repeat(b, 360f);

        return Mathf.Abs(b - a);
    }

    public virtual void Apply(Transform dummyTarget, Vector3 dummyCenter)
    {
        if (!_target)
            return;

        Vector3 centerPos = _target.position + centerOffset;
        float targetYaw = turnLookerX.eulerAngles.y;
        float currentYaw = cameraTransform.eulerAngles.y;
        // horizontalAngleVelocity carries damping state from one call to the next, and the step
        // uses fixedDeltaTime to match FixedUpdate.
        currentYaw = Mathf.SmoothDampAngle(currentYaw, targetYaw, ref horizontalAngleVelocity, snapSmoothLag, snapMaxSpeed, Time.fixedDeltaTime);
        float targetPitch = turnLookerY.eulerAngles.x;
        float currentPitch = cameraTransform.eulerAngles.x;
        // Each call closes the fraction verticleLerpAmount of the remaining pitch gap, so 0.2
        // closes 20 percent per step.
        currentPitch = Mathf.LerpAngle(currentPitch, targetPitch, verticleLerpAmount);
        Quaternion rotation = Quaternion.Euler(currentPitch, currentYaw, 0f);

        cameraTransform.position = centerPos;
        // Rotating Vector3.back puts the camera distance units behind the center along the
        // combined pitch and yaw.
        cameraTransform.position += rotation * Vector3.back * distance;
        SetUpRotation(centerPos);
    }

    public virtual void FixedUpdate()
    {
        if (!Mathf.Approximately(aboveDist, defaultAboveDist))
        {
            // SmoothStep is given t = deltaTime times 5, so the offset shrinks by a frame-rate
            // dependent share each step.
            aboveDist = Mathf.SmoothStep(aboveDist, defaultAboveDist, Time.deltaTime * 5f);
            centerOffset = new Vector3(0f, aboveDist, 0f);
        }
        Apply(transform, Vector3.zero);
    }

    public virtual void Update()
    {
        Debug.DrawLine(_target.position + centerOffset, cameraTransform.position);
    }

    public virtual void Cut(Transform dummyTarget, Vector3 dummyCenter)
    {
        float oldSnapMaxSpeed = snapMaxSpeed;
        float oldSnapSmooth = snapSmoothLag;
        // These settings make the yaw damp reach its target almost at once; pitch still only lerps
        // by verticleLerpAmount.
        snapMaxSpeed = 10000f;
        snapSmoothLag = 0.001f;

        Apply(transform, Vector3.zero);

        // Restoring the old values keeps later steps on the configured smoothing.
        snapMaxSpeed = oldSnapMaxSpeed;
        snapSmoothLag = oldSnapSmooth;
    }

    public virtual void SetUpRotation(Vector3 centerPos)
    {
        var cameraPos = cameraTransform.position;
        var relativeCenter = centerPos - cameraPos;
        Quaternion tRotation;

        // Only an x component of exactly zero falls back to the combined looker rotations.
        if (relativeCenter.x != 0)
        {
            tRotation = Quaternion.LookRotation(relativeCenter);
        }
        else
            tRotation = turnLookerX.rotation * turnLookerY.rotation;

        cameraTransform.rotation = tRotation;
    }

    public virtual Vector3 GetCenterOffset()
    {
        return centerOffset;
    }
}
