/*
 * Passes when the state-store bool named by the reference equals checkValue, which lets
 * ConditionalEffect run its wrapped action.
 */
using GALRANIA.GameData;
using UnityEngine;

public class BoolDataConditional : ConditionalEffect
{
    [SerializeField]
    private BoolVariableReference _variableReference;
    [SerializeField]
    private bool checkValue;

    protected override bool canDo
    {
        get
        {
            bool storedBool = GameServices.stateStore.GetBool(_variableReference.name).Get();
            return (storedBool == checkValue);
        }
    }

}
