/*
 * Cab buttons that send the elevator one step up or down. The destination comes from a map entry
 * chosen by the elevator's current floor.
 */
using System.Linq;
using UnityEngine;
using GALRANIA.Interactables;
using GALRANIA.Streaming;

namespace GALRANIA.Dynamics
{
    /// <summary>
    /// One entry per starting floor. A null upFloor or downFloor means that button does nothing
    /// from this floor.
    /// </summary>
    [System.Serializable]
    public class MovingElevatorButtonMap
    {
        public MovingElevatorFloor startingFloor;
        public MovingElevatorFloor upFloor;
        public MovingElevatorFloor downFloor;
    }

    public class MovingElevatorButton : SimpleStreamableObject
    {
        [SerializeField] private MovingElevatorButtonMap[] _buttonMap;
        [SerializeField] private MovingElevator _elevator;

        [SerializeField] private Button _upButton;
        [SerializeField] private Button _downButton;
        
        public override void OnStreamableEnable(IStreamableParent parent)
        {
            _upButton.onClick += OnUpButtonClicked;
            _downButton.onClick += OnDownButtonCLicked;
        }

        public override void OnStreamableDisable()
        {
            _upButton.onClick -= OnUpButtonClicked;
            _downButton.onClick -= OnDownButtonCLicked;
        }

        private void OnUpButtonClicked()
        {
            // An entry must exist for every floor the cab can be on, including a null
            // startingFloor before the first move. The .upFloor access needs a matching entry.
            MovingElevatorFloor floor = _buttonMap.FirstOrDefault(x => x.startingFloor == _elevator.currentFloor).upFloor;

            if (floor != null)
            {
                _elevator.Move(floor);
            }
        }

        private void OnDownButtonCLicked()
        {
            // Works the same as the up button, but uses the entry's downFloor.
            MovingElevatorFloor floor = _buttonMap.FirstOrDefault(x => x.startingFloor == _elevator.currentFloor).downFloor;

            if (floor != null)
            {
                _elevator.Move(floor);
            }
        }
    }
}
