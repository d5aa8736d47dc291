/*
 * Gives AssetReference over GameObject a concrete type that can be declared and serialized as a
 * field.
 */
using UnityEngine;

namespace GALRANIA.Streaming
{
    [System.Serializable]
    public class GameObjectReference : AssetReference<GameObject> { }

}
