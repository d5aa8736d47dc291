/*
 * Changes the state-store int named by the reference: add and subtract read the current value and
 * write the result, and set writes _value directly.
 */
using GALRANIA.GameData;
using UnityEngine;

public class UpdateIntVariable : EffectAction
{
    [SerializeField]
    private IntVariableReference _variableReference;
    [SerializeField]
    private IntVariableAction _variableAction;
    [SerializeField]
    private int _value;

    public override void Do()
    {
        // For example, a stored 10 with subtract and _value 3 writes 7. Action values not listed
        // change nothing.
        switch(_variableAction)
        {
            case IntVariableAction.add:
                int storedIntAdd = GameServices.stateStore.GetInt(_variableReference.name).Get();
                GameServices.stateStore.SetInt(_variableReference.name, storedIntAdd + _value);
                break;
            case IntVariableAction.@set:
                GameServices.stateStore.SetInt(_variableReference.name, _value);
                break;
            case IntVariableAction.subtract:
                int storedIntSubtract = GameServices.stateStore.GetInt(_variableReference.name).Get();
                GameServices.stateStore.SetInt(_variableReference.name, storedIntSubtract - _value);
                break;
        }
    }

}
