/*
 * An effect that broadcasts the UI OnMAV message with no arguments.
 */
using GALRANIA.Messages;
using UnityEngine;

public class MemoryAccessViolation : EffectAction
{

    public override void Do()
    {
        Messenger.Broadcast(UIEvents.OnMAV);

    }
}
