/*
 * A base ScriptableObject for effects that are switched on by Start and off by Stop.
 */
using UnityEngine;

public abstract class ToggledEffectAction : ScriptableObject, IToggledAction
{
    public abstract void Start();
    public abstract void Stop();
}
