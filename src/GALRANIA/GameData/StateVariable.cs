/*
 * A serializable, typed game-state value with an id, name and description. Set stores the value
 * and raises onVariableChanged with it. The copy constructor makes runtime instances from stored
 * ones. The nested StateVariableData holds the same four fields as a plain object, and Create and
 * CreateVariableFromData convert in each direction.
 */
using System;
using UnityEngine;

namespace GALRANIA.GameData
{
    [Serializable]
    public class StateVariable<T>
    {
        [SerializeField]
        protected SerializedID _id;
        [SerializeField]
        protected string _name;
        [SerializeField]
        protected string _description;
        [SerializeField]
        protected T _value;

        public VariableChangedEvent onVariableChanged;

        public string id { get { return _id.id; } }
        public string variableName { get { return _name; } }
        public string description { get { return _description; } }

        public T Get()
        {
            return _value;
        }

        public void Set(T value)
        {
            _value = value;
            // The event fires on every Set, even when the value is unchanged.
            onVariableChanged?.Invoke(_value);
        }

        public StateVariable() { }

        /// <summary>
        /// onVariableChanged is not copied, so a clone starts with no subscribers.
        /// </summary>
        public StateVariable(StateVariable<T> clone)
        {
            _name = clone._name;
            _value = clone._value;
            _description = clone._description;
            _id = clone._id;
        }

        public delegate void VariableChangedEvent(T value);

        /// <summary>
        /// T1 is separate from the outer T; because this type is nested, it can read and write the
        /// protected fields of StateVariable&lt;T1&gt; directly.
        /// </summary>
        public class StateVariableData<T1>
        {
            public SerializedID id;
            public string name;
            public string description;
            public T1 value;

            public static StateVariableData<T1> Create(StateVariable<T1> variable)
            {
                StateVariableData<T1> result = new StateVariableData<T1>()
                {
                    id = variable._id,
                    name = variable._name,
                    description = variable.description,
                    value = variable._value
                };

                return result;
            }

            /// <summary>
            /// Virtual so that derived data types can build a different variable; the event is not
            /// carried over.
            /// </summary>
            public virtual StateVariable<T1> CreateVariableFromData()
            {
                StateVariable<T1> result = new StateVariable<T1>()
                {
                    _id = id,
                    _name = name,
                    _description = description,
                    _value = value
                };

                return result;
            }
        }
    }
}
