/*
 * Each frame, turns the character toward targetPoint on the horizontal plane, easing its rotation
 * with Slerp; it does nothing while the character or the target is unset.
 */
using UnityEngine;

public class TurnCharacterEffect : LoopingEffectAction
{
    public CharacterController character;
    public Transform targetPoint;
    public float speed = 3.0f;
    public bool turnCamera = true;

    public override void OnUpdate()
    {

        if (character == null || targetPoint == null)
        {
            return;
        }

        Vector3 charForward = character.gameObject.transform.forward;
        Vector3 targetDir = targetPoint.position - character.gameObject.transform.position;

        charForward /= charForward.magnitude;
        targetDir /= targetDir.magnitude;

        // Flattening after normalizing keeps only the horizontal direction, which is enough for
        // LookRotation.
        charForward.y = 0.0f;
        targetDir.y = 0.0f;

        Quaternion lookRotation = Quaternion.LookRotation(targetDir, character.gameObject.transform.up);

        // The step is deltaTime × speed, so at 60 fps with speed 3, t is 0.05. Each frame covers
        // 5% of the remaining angle, easing in rather than moving at a fixed rate.
        character.gameObject.transform.rotation = Quaternion.Slerp(character.gameObject.transform.rotation, lookRotation, Time.deltaTime * speed);

    }

}
