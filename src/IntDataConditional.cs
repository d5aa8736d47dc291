/*
 * Passes when the state-store int named by the reference compares true against checkValue, with
 * the stored value on the left of the chosen operator. This gates the wrapped action in
 * ConditionalEffect.
 */
using GALRANIA.GameData;
using UnityEngine;

public class IntDataConditional : ConditionalEffect
{
    [SerializeField]
    private IntVariableReference _variableReference;
    [SerializeField]
    private IntConditionalCompare _comparer;
    [SerializeField]
    private int checkValue;

    protected override bool canDo
    {
        get
        {
            int storedInt = GameServices.stateStore.GetInt(_variableReference.name).Get();

            // For example, a stored 3 with GTE and checkValue 5 gives 3 >= 5, which is false, so
            // the action is skipped.
            switch(_comparer)
            {
                case IntConditionalCompare.LT:
                    return storedInt < checkValue;
                case IntConditionalCompare.LTE:
                    return storedInt <= checkValue;
                case IntConditionalCompare.EQUALS:
                    return storedInt == checkValue;
                case IntConditionalCompare.GT:
                    return storedInt > checkValue;
                case IntConditionalCompare.GTE:
                    return storedInt >= checkValue;
                // Any comparer value not listed fails the condition.
                default:
                    return false;
            }
        }
    }

}
