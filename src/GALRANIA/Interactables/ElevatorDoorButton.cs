/*
 * After its base click, it tells the floor set through SetFloor that it was clicked; with no floor
 * set, only the base click runs.
 */
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class ElevatorDoorButton : Button
    {
        private ElevatorFloor parentFloor;

        public void SetFloor(ElevatorFloor parent)
        {
            parentFloor = parent;
        }

        public override void OnClick()
        {
            base.OnClick();
            if (parentFloor != null)
            {
                parentFloor.CallElevatorButtonClicked();
            }
        }
    }
}
