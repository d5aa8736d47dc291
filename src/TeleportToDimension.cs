/*
 * An effect that stores a dimension name; its Do body is empty.
 */
using UnityEngine;

public class TeleportToDimension : EffectAction
{
    public string dimensionName;

    public override void Do()
    {
    }

}
