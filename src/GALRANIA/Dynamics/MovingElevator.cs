/*
 * Moves an elevator transform vertically between configured floor assets. Move starts one
 * coroutine that closes the door, tweens the elevator to the floor height and then opens the door.
 * During the tween, objects inside the cab trigger are parented to the elevator so they travel
 * with it. isMoving rejects new requests until the whole sequence ends. The start of a move
 * broadcasts EventSequenceBegin and raises onElevatorMoveStart with the duration, the target floor
 * index and the direction. The floor reached is saved by ID, and OnStreamableEnable snaps the
 * elevator back to that height.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using GALRANIA.Streaming;
using MEC;
using Rewired;

namespace GALRANIA.Dynamics
{
    [RequireComponent(typeof(SerializedIDComponent))]
    public class MovingElevator : MonoBehaviour, GALRANIA.Streaming.IStreamableObject
    {
        public bool canMove { get; private set; } = true;
        
        [SerializeField] 
        [Tooltip("This will be the transform that is moved")]
        private Transform _elevatorTransform;
        [SerializeField]
        private bool _useSeparateHeightTransform;

        [SerializeField]
        [Tooltip("This transform is used to determine the 'height' of the elevator when comparing it to a floor height")]
        private Transform _footTransform;

        /// <summary>
        /// Speed in units per second. A 12-unit trip at 4 takes 3 seconds.
        /// </summary>
        [SerializeField] 
        private float _moveSpeed = 4f;

        /// <summary>
        /// The position of a floor in this array is its index for announcements, zone texts and the
        /// floor-count sound parameter.
        /// </summary>
        [SerializeField] 
        private MovingElevatorFloor[] _floors;    
        /// <summary>
        /// May be null before the first move. Move then always proceeds, and the start index counts
        /// as 0.
        /// </summary>
        [SerializeField] 
        private MovingElevatorFloor _currentFloor;
        public MovingElevatorFloor currentFloor
        {
            get { return _currentFloor; }
        }

        [SerializeField]
        private Door _elevatorDoor;

        [SerializeField] 
        private EventTrigger _elevatorTrigger;

        [SerializeField]
        private AnimationCurve _moveUpCurve;

        [SerializeField] 
        private AnimationCurve _moveDownCurve;

        [Space]
        [SerializeField]
        private GALRANIA.Audio.SoundEventData _movingSound;

        [SerializeField]
        private string _movingParameter;

        private CoroutineHandle moveRoutine;

        public bool isMoving { get; private set; }

        public bool doorsMoving => _elevatorDoor.switchingStates;

        public MovingElevatorStart onElevatorMoveStart;
        public MovingElevatorStop onElevatorMoveStop;

        [SerializeField]
        private GALRANIA.Streaming.SerializedIDComponent _id;
        /// <summary>
        /// The key is unique per elevator because it includes the serialized ID component.
        /// </summary>
        private string SAVE_KEY => $"MovingElevator_{_id.id}";

        /// <summary>
        /// A request for the current floor, or any request while moving, is ignored.
        /// SingletonBehavior.Abort also refuses to start a new coroutine while moveRoutine is still
        /// running.
        /// </summary>
        public void Move(MovingElevatorFloor floor)
        {
            if (_currentFloor != null && floor == _currentFloor) 
            { 
                Debug.Log("Already at floor, will not move");
                return; 
            }
            
            if(isMoving) { return; }
            
            moveRoutine = Timing.RunCoroutineSingleton(_MoveToFloor(floor), moveRoutine, SingletonBehavior.Abort);
        }

        /// <summary>
        /// Door calls are not guarded by isMoving and run as separate coroutines.
        /// </summary>
        public void OpenDoors()
        {
            Timing.RunCoroutine(_OpenDoors());
        }

        public void CloseDoors()
        {
            Timing.RunCoroutine(_CloseDoors());
        }

        /// <summary>
        /// The doors close before the move and open only after the cab has arrived.
        /// EventSequenceBegin and EventSequenceEnd bracket the whole trip.
        /// </summary>
        private IEnumerator<float> _MoveToFloor(MovingElevatorFloor floor)
        {
            isMoving = true;
            
            GALRANIA.Messages.Messenger.Broadcast(GALRANIA.Messages.GameEvents.EventSequenceBegin);
            
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(_CloseDoors()));
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(_MoveElevator(floor), Segment.LateUpdate));
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(_OpenDoors()));
            
            GALRANIA.Messages.Messenger.Broadcast(GALRANIA.Messages.GameEvents.EventSequenceEnd);

            isMoving = false;
        }
        
        /// <summary>
        /// After one frame, the door is toggled only if it is open. The coroutine then waits until
        /// the door stops switching.
        /// </summary>
        private IEnumerator<float> _CloseDoors()
        {
            yield return Timing.WaitForOneFrame;

            if (_elevatorDoor.IsOpen)
            {
                _elevatorDoor.ToggleDoor(true);
                Debug.Log("Doors are open, closing");
            }

            while (_elevatorDoor.switchingStates)
            {
                yield return Timing.WaitForOneFrame;
            }
        }

        private IEnumerator<float> _MoveElevator(MovingElevatorFloor targetFloor)
        {
            GameObject[] objectsInElevator = _elevatorTrigger.GetUniqueObjectsInCollider();

            // Parent all objects inside of the elevator by storing their original parent for faster reparenting once movement is done
            var parentMap = new Dictionary<GameObject, Transform>(objectsInElevator.Length);
            // Each object's original parent is recorded, so it can be restored after the ride.
            for(int i = 0; i < objectsInElevator.Length; i++)
            {
                parentMap[objectsInElevator[i]] = objectsInElevator[i].transform.parent;
                objectsInElevator[i].transform.SetParent(_elevatorTransform);
            }

            // Determine how far it needs to move and for how long
            float distance = Mathf.Abs(targetFloor.data.floorHeight - _elevatorTransform.position.y);
            float moveDuration = distance / _moveSpeed;
            // For example, moving from index 0 to index 3 gives numberOfFloors = 3, which is
            // stored as the sound's floor-amount parameter.
            int startingFloorIndex = _currentFloor != null ? Array.IndexOf(_floors, _currentFloor) : 0;
            int targetFloorIndex = Array.IndexOf(_floors, targetFloor);
            int numberOfFloors = Mathf.Abs(startingFloorIndex - targetFloorIndex);

            yield return Timing.WaitForOneFrame;

            _movingSound.StoreParameter("f_elev_flooramount", numberOfFloors);
            _movingSound.Play();

            // Equal heights count as down.
            ElevatorMoveDirection direction = targetFloor.data.floorHeight > _elevatorTransform.position.y ? ElevatorMoveDirection.up : ElevatorMoveDirection.down;
            onElevatorMoveStart?.Invoke(moveDuration, targetFloorIndex, direction);
            
            // Smooth towards the position of the floor
            var tween = _elevatorTransform.DOMoveY(targetFloor.data.floorHeight, moveDuration, false).OnUpdate(() =>
                {
                    
                }
            );

            if (direction == ElevatorMoveDirection.up)
            {
                tween.SetEase(_moveUpCurve);
            }
            else
            {
                tween.SetEase(_moveDownCurve);
            }

            // The coroutine resumes only when the tween has completed.
            yield return Timing.WaitUntilDone(tween.WaitForCompletion(true));

            // The current floor changes only on arrival, so the cab buttons still map from the old
            // floor during travel.
            _currentFloor = targetFloor;

            // Reparent all the objects now that we are done moving
            for(int i = 0; i < objectsInElevator.Length; i++)
            {
                objectsInElevator[i].transform.SetParent(parentMap[objectsInElevator[i]]);
            }

            onElevatorMoveStop?.Invoke();
            // Saves the arrived floor's ID for OnStreamableEnable.
            GameServices.gameSaver.cachedFile.Save(SAVE_KEY, _currentFloor.data.id);
        }

        /// <summary>
        /// Waits two frames before checking the door, then waits until it stops switching.
        /// </summary>
        private IEnumerator<float> _OpenDoors()
        {
            yield return Timing.WaitForOneFrame;
            yield return Timing.WaitForOneFrame;

            if (!_elevatorDoor.IsOpen)
            {
                _elevatorDoor.ToggleDoor(true);
            }
            
            while (_elevatorDoor.switchingStates)
            {
                yield return Timing.WaitForOneFrame;
            }        
        }

        public bool IsOnFloor(MovingElevatorFloor floor)
        {
            return _currentFloor != null && _currentFloor == floor;
        }

        public void OnFirstLoad(IStreamableParent parent)
        {
            
        }

        /// <summary>
        /// A saved ID is matched against _floors, and the cab is snapped to the first floor that
        /// matches. An unmatched ID changes nothing. Without a save, the cab snaps to the
        /// inspector's current floor, if one is set.
        /// </summary>
        public void OnStreamableEnable(IStreamableParent parent)
        {
            var currentFloorID = GameServices.gameSaver.cachedFile.Load<string>(SAVE_KEY, null);
            if (!string.IsNullOrEmpty(currentFloorID))
            {
                for (int i = 0; i < _floors.Length; i++)
                {
                    if (_floors[i].data.id.Equals(currentFloorID))
                    {
                        _currentFloor = _floors[i];
                        SetHeight(_currentFloor);
                        break;
                    }
                }
            }
            else
            {
                if (_currentFloor != null)
                {
                    SetHeight(_currentFloor);
                }
            }
        }

        /// <summary>
        /// Only the world y position changes, and no tween is used.
        /// </summary>
        private void SetHeight(MovingElevatorFloor floor)
        {
            var position = _elevatorTransform.position;
            position.y = floor.data.floorHeight;
            _elevatorTransform.position = position;
        }

        public void OnStreamableDisable()
        {
            
        }
    }
}
