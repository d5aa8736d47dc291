/*
 * Makes AssetMap creatable from the asset menu under this type, adding no members of its own.
 */
using UnityEngine;
using GALRANIA.WorldGen;
using GALRANIA;


namespace GALRANIA.Streaming
{
    [CreateAssetMenu(menuName = "GALRANIA/Project/Precombine Asset Map")]
    public class PrecombineAssetMap : AssetMap
    {

    }
}
