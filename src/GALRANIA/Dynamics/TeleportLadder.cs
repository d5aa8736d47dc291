/*
 * Makes a ladder into two click points that teleport the player. Clicking the top sends the player
 * to the bottom exit, and clicking the bottom sends them to the top exit. Click handlers exist
 * only while the streaming system has the object enabled.
 */
using GALRANIA.Streaming;
using UnityEngine;

namespace GALRANIA.Dynamics
{
    public class TeleportLadder : SimpleStreamableObject
    {
        [SerializeField] private Transform _topExit;
        [SerializeField] private Transform _bottomExit;
        [SerializeField] private ClickableObject _bottomClickable;
        [SerializeField] private ClickableObject _topClickable;

        /// <summary>
        /// Removes exactly the handlers added in OnStreamableEnable, so repeated stream in and out
        /// cycles do not stack duplicate teleports.
        /// </summary>
        public override void OnStreamableDisable()
        {
            _topClickable.onClick -= OnClickGoDown;
            _bottomClickable.onClick -= OnClickGoUp;

        }

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            _topClickable.onClick += OnClickGoDown;
            _bottomClickable.onClick += OnClickGoUp;
        }

        private void OnClickGoUp()
        {
            Engine.player.TeleportPlayer(_topExit);
        }

        private void OnClickGoDown()
        {
            Engine.player.TeleportPlayer(_bottomExit);
        }
    }
}
