/*
 * Map definition asset holding a map's name, ID, type, lighting, save permission, roaming entity
 * names, and either a prebaked map object or a map generator. The generator is kept through Odin
 * serialization, and callers receive a clone of it so that using it does not change the asset
 * itself.
 */
using System.Collections.Generic;
using GALRANIA.WorldGen;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.World
{
    [CreateAssetMenu(menuName = "GALRANIA/Maps/Map")]
    public class MapData : SerializedScriptableObject
    {
        [SerializeField] private string _name = null;
        [SerializeField] private SerializedID _id;
        [SerializeField] private MapType _mapType;

        /// <summary>
        /// Unity's serializer skips this field because of NonSerialized, and Odin stores it
        /// instead.
        /// </summary>
        [OdinSerialize, System.NonSerialized] private MapGenerator _mapGenerator = null;
        [SerializeField] private GameObject _prebakedMap = null;

        /// <summary>
        /// FormerlySerializedAs keeps lighting values saved under the old field name when existing
        /// assets load.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_dimensionLighting")] private MapLighting _mapLighting = null;
        [SerializeField] private bool _allowSaving;
        [SerializeField] private List<string> _roamingEntities;
        public string mapName { get { return _name; } }
        public string id { get { return _id.id; } }
        public MapType mapType { get { return _mapType; } }
        public MapLighting mapLighting { get { return _mapLighting; } }
        public bool allowSaving { get { return _allowSaving; } }
        public List<string> roamingEntities { get { return _roamingEntities; } }
        private bool isGenerated { get { return _mapType == MapType.generated; } }
        

        /// <summary>
        /// Object.Instantiate returns a new copy of the generator each call, so state built up
        /// during generation stays off the shared asset.
        /// </summary>
        public MapGenerator GetMapGeneratorInstance()
        {
            return Instantiate(_mapGenerator);
        }

    }



}
