/*
 * Turns the noise detector's latest detection into an attack target. When checkPathToTarget is set
 * and no path leads to the detected receiver, the task fails and leaves attackTarget unchanged.
 */
using UnityEngine;
using GALRANIA.AI.Stealth;
using NodeCanvas.Framework;

public class GetTargetFromNoise : ActionTask
{
    public BBParameter<NoiseDetector> noiseDetector;

    public BBParameter<IDamageReceiver> attackTarget;
    public BBParameter<bool> checkPathToTarget;
    public BBParameter<Transform> thisTransform;
    DetectionEvent detectionEvent;

    protected override void OnExecute()
    {
        detectionEvent = noiseDetector.value.GetLatestEvent();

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
        // Clearing the cached event on stop keeps no reference to the detected object between
        // runs.
        detectionEvent = null;
    }
}
