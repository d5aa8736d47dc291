/*
 * Links up to four direction triggers to the matching clusters of a generated floor. Initialize
 * treats each direction on its own. A trigger whose direction has a cluster is handed that
 * cluster. A trigger whose direction has no cluster has its GameObject deactivated, so its
 * collider no longer reports entries.
 */
using UnityEngine;

namespace GALRANIA.WorldGen
{
    // This class contains triggers for which clusters to stream, as well as informing when a cluster is streamed (EventTrigger uses colliders, so no need to even script for this)
    public class RGFloorStreamedClusterTriggers : MonoBehaviour
    {
        /// <summary>
        /// Limited to 0 through 99 in the inspector and read by other code through the floor
        /// property.
        /// </summary>
        [SerializeField, Range(0, 99), Tooltip("The floor to stream for, starting from 0 at the bottom")] private int _floor;
        [SerializeField] private SetStreamedClusterTrigger _upTrigger;
        [SerializeField] private SetStreamedClusterTrigger _rightTrigger;
        [SerializeField] private SetStreamedClusterTrigger _downTrigger;
        [SerializeField] private SetStreamedClusterTrigger _leftTrigger;

        public int floor { get { return _floor; } }
        public SetStreamedClusterTrigger upTrigger { get { return _upTrigger; } }
        public SetStreamedClusterTrigger rightTrigger { get { return _rightTrigger; } }
        public SetStreamedClusterTrigger downTrigger { get { return _downTrigger; } }
        public SetStreamedClusterTrigger leftTrigger { get { return _leftTrigger; } }

        /// <summary>
        /// All four trigger fields must be assigned, since each one is used whichever branch runs.
        /// Example: a floor with only upCluster and leftCluster keeps the up and left triggers and
        /// disables right and down.
        /// </summary>
        public void Initialize(GeneratedRGFloor floor)
        {
            if (floor.upCluster != null)
            {
                _upTrigger.Initialize(floor.upCluster);
            }
            else
            {
                _upTrigger.gameObject.SetActive(false);
            }

            if (floor.rightCluster != null)
            {
                _rightTrigger.Initialize(floor.rightCluster);
            }
            else
            {
                _rightTrigger.gameObject.SetActive(false);
            }

            if (floor.downCluster != null)
            {
                _downTrigger.Initialize(floor.downCluster);
            }
            else
            {
                _downTrigger.gameObject.SetActive(false);
            }

            if (floor.leftCluster != null)
            {
                _leftTrigger.Initialize(floor.leftCluster);
            }
            else
            {
                _leftTrigger.gameObject.SetActive(false);
            }
        }
    }
}
