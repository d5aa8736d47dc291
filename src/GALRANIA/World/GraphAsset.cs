/*
 * Editor-creatable asset that pairs a graph's text data with a name and a serialized ID.
 */
using UnityEngine;

namespace GALRANIA.World
{
    [CreateAssetMenu(menuName = "GALRANIA/Game Assets/Graph Asset")]
    public class GraphAsset : ScriptableObject
    {
        [SerializeField] private TextAsset _graph = null;
        [SerializeField] private string _graphName = null;
        [SerializeField] private SerializedID _graphId;

        public TextAsset graph { get { return _graph; } }
        public string graphName { get { return _graphName; } }
        public string graphId { get { return _graphId.id; } }
        /// <summary>
        /// True once a TextAsset is stored, whether assigned in the inspector or through Serialize.
        /// </summary>
        public bool isSerialized { get { return _graph != null; } }

        /// <summary>
        /// Replaces the stored TextAsset; passing null clears it and makes isSerialized false.
        /// </summary>
        public void Serialize(TextAsset serializedData)
        {
            _graph = serializedData;
        }
    }
}
