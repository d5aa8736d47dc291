/*
 * Holds lists of bool, string, int and float state variables in a serialized ScriptableObject and
 * hands out copies of them. Each getter builds a fresh list and fills it through StateVariable's
 * copy constructor. Callers can then Set values and subscribe to change events without touching
 * the entries stored in the asset. Each copy takes the id, name, description and current value of
 * its stored variable.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.GameData
{
    /// <summary>
    /// The state variables are serialized in this SerializableScriptableObject, but need to be referenced in Monobehaviors.
    /// To do this, the GameStateVariableDatabase will create new state objects and pass them on.
    /// </summary>
    public class GameStateVariableDatabase : SerializedScriptableObject
    {
        [SerializeField]
        private List<StateVariable<bool>> _boolVariables;
        [SerializeField]
        private List<StateVariable<string>> _stringVariables;
        [SerializeField]
        private List<StateVariable<int>> _intVariables;
        [SerializeField]
        private List<StateVariable<float>> _floatVariables;

        /// <summary>
        /// Each call returns a new list of new objects, so two callers get independent variables
        /// whose changes do not reach each other.
        /// </summary>
        public List<StateVariable<bool>> GetBools()
        {
            List<StateVariable<bool>> result = new List<StateVariable<bool>>();

            for (int i = 0; i < _boolVariables.Count; i++)
            {
                result.Add(new StateVariable<bool>(_boolVariables[i]));
            }

            return result;
        }

        /// <summary>
        /// Same copy pattern as GetBools, applied to the int list.
        /// </summary>
        public List<StateVariable<int>> GetInts()
        {
            List<StateVariable<int>> result = new List<StateVariable<int>>();

            for (int i = 0; i < _intVariables.Count; i++)
            {
                result.Add(new StateVariable<int>(_intVariables[i]));
            }

            return result;
        }

        /// <summary>
        /// Same copy pattern, applied to the string list.
        /// </summary>
        public List<StateVariable<string>> GetStrings()
        {
            List<StateVariable<string>> result = new List<StateVariable<string>>();

            for (int i = 0; i < _stringVariables.Count; i++)
            {
                result.Add(new StateVariable<string>(_stringVariables[i]));
            }

            return result;
        }

        /// <summary>
        /// Same copy pattern, applied to the float list.
        /// </summary>
        public List<StateVariable<float>> GetFloats()
        {
            List<StateVariable<float>> result = new List<StateVariable<float>>();

            for (int i = 0; i < _floatVariables.Count; i++)
            {
                result.Add(new StateVariable<float>(_floatVariables[i]));
            }

            return result;
        }
    }
}
