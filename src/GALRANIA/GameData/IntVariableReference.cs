/*
 * A serializable DatabaseReference for int variables, built from an ID and a name.
 */
using System;

namespace GALRANIA.GameData
{
    [Serializable]
    public class IntVariableReference : DatabaseReference
    {
        public IntVariableReference(string ID, string name) : base(ID, name) { }
    }
}
