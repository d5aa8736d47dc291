/*
 * Drives a hold-to-confirm action. While player 0 holds the named Rewired button on a target, the
 * target's mask width is set from how long the button has been held. Once the hold exceeds the
 * delay plus the action length, the completion event fires once. Releasing early resets the mask.
 * SetTarget supplies a target and re-arms the action.
 */
using System;
using UnityEngine;
using Rewired;
using GALRANIA.Messages;

namespace GALRANIA.UI
{
    [Serializable]
    public class UIMaskAction : MonoBehaviour
    {
        [SerializeField]
        private string actionName;

        [SerializeField]
        private float delayBeforeStart = 0.15f;

        [SerializeField]
        private float actionLength = 1f;

        private IMaskActionTarget target;
        private float __fill;
        private float fill
        {
            get { return __fill; }
            set
            {
                target.mask.sizeDelta = new Vector2(value, 0);
                __fill = value;
            }
        }

        public UIMaskActionDown onActionDown;
        public UIMaskActionComplete onActionComplete;

        public bool isEnabled { get; private set; }

		private bool isMasking;
		private bool actionComplete;
        private Rewired.Player player;

        /// <summary>
        /// This is the total hold needed; with the defaults it is 0.15 + 1 = 1.15 seconds.
        /// </summary>
        private float maxActionTime { get { return delayBeforeStart + actionLength; } }

        public void SetTarget(IMaskActionTarget target)
		{
            this.target = target;
			isMasking = false;
			actionComplete = false;
        }

        private void OnEnable()
        {
            player = ReInput.players.GetPlayer(0);
        }

        private void OnDisable()
        {
            target = null;
			isMasking = false;
			actionComplete = false;
        }

        private void Update()
        {
            if (Engine.playerInput.allowGameInput && target != null && !actionComplete)
            {
                if (player.GetButtonDown(actionName))
                {
                    onActionDown?.Invoke();
                }

                if (player.GetButton(actionName))
                {
                    var time = player.GetButtonTimePressed(actionName);
                    // Holds shorter than delayBeforeStart change nothing, so taps never start the
                    // fill.
                    if (time > delayBeforeStart)
                    {
                        // For example, with the defaults and 0.65 s held, 0.5 is passed in, and
                        // the target is asked for the fill at 1.15 − 0.5 = 0.65.
                        var fillAmount = GetMaskFill(time - delayBeforeStart);
                        target.mask.sizeDelta = new Vector2(fillAmount, 0);

                        isMasking = true;
                        if (time > actionLength + delayBeforeStart && !actionComplete)
                        {
                            onActionComplete?.Invoke();
                            // Once this is set, Update does nothing until SetTarget or a disable
                            // clears it.
                            actionComplete = true;
                            return;
                        }
                    }

                }
                else if (isMasking)
                {
                    target.ResetMask();
                    isMasking = false;
                }
            }
        }

        private float GetMaskFill(float timePressed)
        {
            float effectiveTimePressed = maxActionTime - timePressed;
            return target.GetMaskFill(effectiveTimePressed);
        }
    }
}
