/*
 * Works two doors as an airlock, where each click closes one side and opens the other and flips
 * currentTarget between 0 and 1. Target 0 closes the left door and opens the right; target 1 does
 * the reverse. After Init, a coroutine runs once and resets the target from the doors' actual
 * states.
 */
using UnityEngine;
using System.Collections;

namespace GALRANIA.Interactables
{
    public class AirlockButton : Button
    {
        public Door leftDoor;
        public Door rightDoor;

        private int currentTarget;
        private WaitForSeconds waitCheck;

        protected override void Init()
        {
            base.Init();
            currentTarget = 0;
            StartCoroutine(CheckDoorStates());
            waitCheck = new WaitForSeconds(1);
        }

        public override void OnClick()
        {
            base.OnClick();

            if (currentTarget == 0)
            {
                Debug.Log("AirlockButton calling target0");

                // Each toggle is guarded by the door's current state, so a door already in the
                // wanted position is left alone.
                if (leftDoor.IsOpen)
                {
                    leftDoor.ToggleDoor(false, false);
                }

                if (!rightDoor.IsOpen)
                {
                    rightDoor.ToggleDoor(false, false);
                }

                currentTarget = 1;
            }
            else
            {
                Debug.Log("AirlockButton calling target1");

                if (!leftDoor.IsOpen)
                {
                    leftDoor.ToggleDoor(false, false);
                }

                if (rightDoor.IsOpen)
                {
                    rightDoor.ToggleDoor(false, false);
                }

                currentTarget = 0;
            }
        }

        private IEnumerator CheckDoorStates()
        {
            yield return waitCheck;

            // When both doors are open or both are closed, the target keeps its current value.
            if (leftDoor.IsOpen && !rightDoor.IsOpen)
            {
                currentTarget = 0;
            }
            else if (rightDoor.IsOpen && !leftDoor.IsOpen)
            {
                currentTarget = 1;
            }
        }
    }
}
