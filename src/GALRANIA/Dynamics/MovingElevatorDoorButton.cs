/*
 * Landing call buttons for one floor. Either button opens the doors if the elevator is already at
 * this floor, and otherwise sends it here.
 */
using ch.sycoforge.Decal.Projectors.Geometric;
using GALRANIA.Interactables;
using GALRANIA.Streaming;
using UnityEngine;

namespace GALRANIA.Dynamics
{    
    public class MovingElevatorDoorButton : SimpleStreamableObject
    {
        [SerializeField] private MovingElevator _elevator;
        [SerializeField] private MovingElevatorFloor _thisFloor;
        
        /// <summary>
        /// These flags decide which buttons get subscribed. OnStreamableDisable checks the same
        /// flags, so each subscription is removed exactly once.
        /// </summary>
        [SerializeField] private bool _hasUpButton = false;
        [SerializeField] private Button _upButton;
        
        [SerializeField] private bool _hasDownButton = false;
        [SerializeField] private Button _downButton;

        [SerializeField] private MovingElevatorFloor _upFloor;
        [SerializeField] private MovingElevatorFloor _downFloor;

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            if (_hasUpButton)
            {
                _upButton.onClick += OnUpButtonClicked;                
            }

            if (_hasDownButton)
            {
                _downButton.onClick += OnDownButtonCLicked;                
            }
        }

        public override void OnStreamableDisable()
        {
            if (_hasUpButton)
            {
                _upButton.onClick -= OnUpButtonClicked;
            }

            if (_hasDownButton)
            {
                _downButton.onClick -= OnDownButtonCLicked;
            }
        }

        /// <summary>
        /// Move ignores the call while the elevator is travelling, but OpenDoors is never blocked.
        /// </summary>
        private void OnUpButtonClicked()
        {
            if (_elevator.IsOnFloor(_thisFloor))
            {
                _elevator.OpenDoors();
            }
            else
            {
                _elevator.Move(_thisFloor);
            }
        }

        /// <summary>
        /// Does the same as the up button. The direction doesn't change where the elevator goes.
        /// </summary>
        private void OnDownButtonCLicked()
        {
            if (_elevator.IsOnFloor(_thisFloor))
            {
                _elevator.OpenDoors();
            }
            else
            {
                _elevator.Move(_thisFloor);
            }
        }
    }
}
