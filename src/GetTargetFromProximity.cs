/*
 * Takes the proximity detector's latest detection as the attack target. An optional reachability
 * check against the detected receiver's transform makes the task fail without touching
 * attackTarget.
 */
using UnityEngine;
using GALRANIA.AI.Stealth;
using NodeCanvas.Framework;

public class GetTargetFromProximity : ActionTask
{
    public BBParameter<ProximityDetector> proximityDetector;

    public BBParameter<IDamageReceiver> attackTarget;
    public BBParameter<bool> checkPathToTarget;
    public BBParameter<Transform> thisTransform;
    DetectionEvent detectionEvent;

    protected override void OnExecute()
    {
        detectionEvent = proximityDetector.value.GetLatestEvent();

        if (checkPathToTarget.value && !GALRANIA.Utils.PathfindingUtilities.PathExists(thisTransform.value.position, detectionEvent.detectedObject.damageReceiverTransform.position))
        {
            EndAction(false);
            return;
        }

        attackTarget.value = detectionEvent.detectedObject.damageReceiver;

        EndAction(true);
    }

    protected override void OnStop()
    {
        // Dropping the event when the task stops means nothing from the last detection lingers
        // until the next run.
        detectionEvent = null;
    }
}
