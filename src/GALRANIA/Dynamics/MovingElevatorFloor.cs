/*
 * Defines the floor assets the elevator travels between, each with a serialized ID and a world
 * height.
 */
using UnityEngine;

namespace GALRANIA.Dynamics
{
    [System.Serializable]
    public class MovingElevatorFloorData
    {
        [SerializeField]
        private SerializedID _id;
        /// <summary>
        /// The ID string used as the elevator's save value.
        /// </summary>
        public string id => _id.id;

        [SerializeField]
        private string _floorName;

        [SerializeField]
        [TransformDrop("SetFloorHeight")]
        private float _floorHeight;
        /// <summary>
        /// Compared directly with the elevator transform's world y.
        /// </summary>
        public float floorHeight => _floorHeight;

        /// <summary>
        /// Sets the height from a transform's world y. The method is named in the TransformDrop
        /// attribute above.
        /// </summary>
        private void SetFloorHeight(Transform transform)
        {
            _floorHeight = transform.position.y;
        }
    }

    [CreateAssetMenu(menuName = "GALRANIA/Game Assets/Moving Elevator Floor")]
    public class MovingElevatorFloor : ScriptableObject
    {
        [SerializeField] 
        private MovingElevatorFloorData _data;
        public MovingElevatorFloorData data => _data;
    }
}
