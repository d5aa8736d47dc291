/*
 * Abstract save and load contract for a ScriptableObject settings type; Save returns the saver.
 */
using UnityEngine;

namespace GALRANIA.Settings
{
    public abstract class ScriptableObjectSaver<T> where T : ScriptableObject
    {
        public abstract ScriptableObjectSaver<T> Save(T asset);

        public abstract T Load();
    }

}
