/*
 * Connects the four directional signs on one core-room floor to that floor's clusters. Each sign
 * whose direction has a cluster is given the paths from that cluster's entrance. A sign with no
 * cluster has its GameObject deactivated.
 */
using UnityEngine;

namespace GALRANIA.WorldGen.RadialGridMap {
    public class CoreRoomSignController : MonoBehaviour {
        /// <summary>
        /// CoreRoomPrefab checks this against the generated floor count; a value outside that range
        /// leaves the whole controller uninitialized.
        /// </summary>
        [SerializeField, Range(0, 99), Tooltip("The floor this is on, 0 at the bottom")] int _floor;

        [SerializeField] ClusterSignsController _topSign;
        [SerializeField] ClusterSignsController _rightSign;
        [SerializeField] ClusterSignsController _downSign;
        [SerializeField] ClusterSignsController _leftSign;

        public int floor { get { return _floor; } }

        public void Initialize(GeneratedRGFloor floor) {
            InitializeSign(floor, _topSign, GridDirection.up);
            InitializeSign(floor, _rightSign, GridDirection.right);
            InitializeSign(floor, _downSign, GridDirection.down);
            InitializeSign(floor, _leftSign, GridDirection.left);
        }

        void InitializeSign(GeneratedRGFloor floor, ClusterSignsController sign, GridDirection direction) {
            RadialGridClusterBuilder cluster = floor.GetClusterForDirection(direction);
            if (cluster != null) {
                sign.Initialize(cluster.GetPathsFromClusterEntrance());
                return;
            }
            sign.gameObject.SetActive(false);
        }
    }
}
