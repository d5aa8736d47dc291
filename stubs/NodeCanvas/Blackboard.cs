// Stand-in for NodeCanvas blackboards (NodeCanvas.Framework): named variables, and BBParameters bound to them by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public interface IBlackboard
    {
        Variable GetVariable(string name);
        Variable AddVariable(string name, Type type);
        void SetValue(string name, object value);
    }

    public abstract class Variable
    {
        public string name { get; internal set; }
        public abstract Type varType { get; }
        public abstract object objectValue { get; set; }
    }

    public class Variable<T> : Variable
    {
        public T value { get; set; }

        public override Type varType
        {
            get { return typeof(T); }
        }

        public override object objectValue
        {
            get { return value; }
            set { this.value = (T)value; }
        }
    }

    public class Blackboard : MonoBehaviour, IBlackboard
    {
        private readonly Dictionary<string, Variable> variables = new Dictionary<string, Variable>();

        public Variable GetVariable(string name)
        {
            Variable variable;
            return name != null && variables.TryGetValue(name, out variable) ? variable : null;
        }

        public Variable<T> GetVariable<T>(string name)
        {
            return GetVariable(name) as Variable<T>;
        }

        public Variable AddVariable(string name, Type type)
        {
            var variable = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(type));
            variable.name = name;
            variables[name] = variable;
            return variable;
        }

        // Sets an existing variable, or adds one of the value's type.
        public void SetValue(string name, object value)
        {
            var variable = GetVariable(name);
            if (variable == null || (value != null && !variable.varType.IsInstanceOfType(value)))
            {
                variable = AddVariable(name, value != null ? value.GetType() : typeof(object));
            }
            variable.objectValue = value;
        }
    }

    public abstract class BBParameter
    {
        // The blackboard variable this parameter reads and writes; empty when it holds its own value.
        public string name { get; set; }
        public IBlackboard bb { get; set; }

        public bool useBlackboard
        {
            get { return !string.IsNullOrEmpty(name); }
        }

        protected Variable variable
        {
            get { return useBlackboard && bb != null ? bb.GetVariable(name) : null; }
        }
    }

    public class BBParameter<T> : BBParameter
    {
        private T localValue;

        public BBParameter()
        {
        }

        public BBParameter(T value)
        {
            localValue = value;
        }

        public T value
        {
            get
            {
                if (!useBlackboard)
                {
                    return localValue;
                }
                var v = variable;
                return v == null ? default(T) : Convert(v.objectValue);
            }
            set
            {
                if (!useBlackboard)
                {
                    localValue = value;
                }
                else if (bb != null)
                {
                    var v = variable;
                    if (v == null || (value != null && !v.varType.IsInstanceOfType(value)))
                    {
                        v = bb.AddVariable(name, typeof(T));
                    }
                    v.objectValue = value;
                }
            }
        }

        // A GameObject variable read as a component, or a component read as its GameObject or a sibling, as NodeCanvas converts.
        private static T Convert(object o)
        {
            if (o is T t)
            {
                return t;
            }
            var go = o is Component c ? c.gameObject : o as GameObject;
            if (go != null && typeof(T) == typeof(GameObject))
            {
                return (T)(object)go;
            }
            if (go != null && (typeof(T).IsInterface || typeof(Component).IsAssignableFrom(typeof(T))))
            {
                return go.GetComponent<T>();
            }
            return default(T);
        }

        public static implicit operator BBParameter<T>(T value)
        {
            return new BBParameter<T>(value);
        }

        public override string ToString()
        {
            if (useBlackboard)
            {
                return "$" + name;
            }
            return value == null ? "null" : value.ToString();
        }
    }

    public class BlackboardOnlyAttribute : Attribute
    {
    }
}

namespace NodeCanvas.Framework.Internal
{
    public class BBObjectParameter : BBParameter<object>
    {
        /// <summary>
        /// The type is ignored here, unlike NodeCanvas, which sets it as the parameter's variable
        /// type.
        /// </summary>
        public BBObjectParameter(Type type)
        {
        }
    }
}
