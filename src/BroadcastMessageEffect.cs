/*
 * An effect that broadcasts the Messenger message named in _messageName, with no arguments.
 */
using UnityEngine;

public class BroadcastMessageEffect : EffectAction
{
    [SerializeField]
    private string _messageName;

    public override void Do()
    {

        GALRANIA.Messages.Messenger.Broadcast(_messageName);

    }
}
