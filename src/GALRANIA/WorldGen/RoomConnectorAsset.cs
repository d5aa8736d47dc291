/*
 * Asset created from the GALRANIA/Maps menu that pairs a connector prefab with its
 * RoomConnectorType; both are set in the inspector and exposed read-only.
 */
using UnityEngine;
using GALRANIA.Utils;

namespace GALRANIA.WorldGen
{
    [CreateAssetMenu(menuName = "GALRANIA/Maps/Room Connector Asset")]
    public class RoomConnectorAsset : ScriptableObject
    {
        [Tooltip("The connector prefab")]
        [SerializeField]
        private GameObject _prefab;

        [Tooltip("The type of the connector, which can affect spawning")]
        [SerializeField]
        private RoomConnectorType _connectorType;

        public GameObject prefab => _prefab;

        public RoomConnectorType connectorType => _connectorType;
    }
}
