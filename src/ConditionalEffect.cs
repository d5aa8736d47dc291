/*
 * A base effect whose Do runs the wrapped action only when the subclass's canDo returns true.
 */
using UnityEngine;

public abstract class ConditionalEffect : EffectAction
{
    [SerializeField]
    private EffectAction _action;

    protected abstract bool canDo { get; }

    public override void Do()
    {
        if (canDo)
        {
            _action.Do();
        }        
    }
}
