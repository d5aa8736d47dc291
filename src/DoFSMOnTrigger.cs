/*
 * Starts a NodeCanvas state machine the first time the registered trigger reports an entry.
 * fsmTriggered makes later entries do nothing, and exits are ignored.
 */
using GALRANIA.Streaming;
using NodeCanvas.StateMachines;
using UnityEngine;

public class DoFSMOnTrigger : MonoBehaviour, IStreamableDependent
{
    [SerializeField]
    private FSMOwner _eventFSM;

    [SerializeField]
    private EventTrigger _trigger;

    private bool fsmTriggered;

    public void OnChunkLoaded()
    {
        _trigger.Register(OnTriggerEnter, OnTriggerExit);
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (fsmTriggered) return;
        fsmTriggered = true;
        _eventFSM.StartBehaviour();
    }

    private void OnTriggerExit(Collider collider)
    {
        
    }
}
