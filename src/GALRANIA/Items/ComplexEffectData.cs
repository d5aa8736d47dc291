/*
 * Serializable save record pairing an effect's ID with its full type name.
 */
using UnityEngine;

namespace GALRANIA.Items
{
    [System.Serializable]
    public class ComplexEffectData
    {
        public string id;
        public string typeName;
    }
}
