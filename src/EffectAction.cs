/*
 * A base ScriptableObject for one-shot effects: subclasses implement Do, and Initialize does
 * nothing by default.
 */
using UnityEngine;

public abstract class EffectAction : ScriptableObject, IAction
{
    public string friendlyName;
    
    public abstract void Do();

    public virtual void Initialize() { }

}
