/*
 * Remembers the current elevator floor asset and passes each transition on to onFloorChanged
 * listeners.
 */
using UnityEngine;

namespace GALRANIA.World.Components
{
    public class ElevatorFloorTracker : MonoBehaviour
    {
        [SerializeField] private ElevatorFloorAsset _currentFloor = null;
        public OnFloorChanged onFloorChanged;
		/// <summary>
		/// Returns an empty string until a floor is assigned.
		/// </summary>
		public string currentFloor => _currentFloor != null ? _currentFloor.floorName : "";
		
        public void OnElevatorTransition(ElevatorFloor newFloor)
        {
            _currentFloor = newFloor.elevatorFloor;

            // Skips notifying when no listener object is assigned.
            if (onFloorChanged != null)
                onFloorChanged.Invoke(newFloor);
        }
    }
}
