// Stand-in for Odin Inspector's base classes (Sirenix.OdinInspector): plain Unity behaviours and assets, and the dropdown list editor helpers fill.
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }

    public class ValueDropdownList<T> : List<KeyValuePair<string, T>>
    {
        public void Add(string text, T value)
        {
            Add(new KeyValuePair<string, T>(text, value));
        }
    }
}
