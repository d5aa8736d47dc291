using UnityEngine;

/// <summary>
/// Turns the camera towards the target a step each frame, keeping only the yaw.
/// </summary>
public class CameraLookEffect : LoopingEffectAction
{
    public Transform camera;
    public Transform target;
    public float speed = 0.5f;

    public override void OnUpdate()
    {

        Vector3 camForward = camera.transform.forward;
        Vector3 targetDir = target.position - camera.position;

        camForward /= camForward.magnitude;
        // If the camera sits exactly on the target, targetDir has zero length and this division
        // gives NaN components.
        targetDir /= targetDir.magnitude;

        Quaternion lookRotation = Quaternion.LookRotation(targetDir, camera.transform.up);

        // Time.deltaTime * speed is the blend fraction for this frame, so at speed 0.5 the turn
        // stays gradual.
        camera.rotation = Quaternion.Slerp(camera.rotation, lookRotation, Time.deltaTime * speed);

        //zero out rotations on other axes

        Quaternion cameraRotation = camera.rotation;
        Vector3 eulers = cameraRotation.eulerAngles;
        eulers.x = 0;
        eulers.z = 0; //make sure the camera doesn't follow any rotation on the other axes rotation
        cameraRotation.eulerAngles = eulers;

        camera.rotation = cameraRotation;

    }
}
