using GALRANIA.Streaming;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// A set of bounds that will force neighboring rooms to spawn, marking it alongside other bounds on the room as necessary for
    /// graph traversal
    /// </summary>
    public class AdditionalRoomBounds : MonoBehaviour
    {
        [SerializeField]
        private SECTR_Sector _sector;

        /// <summary>
        /// Uses the override when the sector has one, otherwise SECTR's render bounds; _sector must
        /// be assigned.
        /// </summary>
        public Bounds additionalBounds => _sector.OverrideBounds ? _sector.BoundsOverride : _sector.RenderBounds;
    }
}
