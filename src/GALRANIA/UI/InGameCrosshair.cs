/*
 * Shows or hides the crosshair and colors its text from the general settings. The player's chosen
 * visibility is kept in enabledByDefault, separate from the object's active state. While a zone
 * transition animates, the crosshair is hidden. A toggle during the transition only updates the
 * stored choice, and that choice is applied when the transition stops.
 */
using UnityEngine;

namespace GALRANIA.UI
{
    public class InGameCrosshair : MonoBehaviour
    {
        [SerializeField]
        private GameObject _crosshair;

        /// <summary>
        /// Remembers the player's choice, so hiding the crosshair for a transition doesn't lose it.
        /// </summary>
        private bool enabledByDefault = true;

		[SerializeField]
        private ZoneTransition _zonetransition;
        private bool zoneTransitionIsAnimating = false;

        private TMPro.TMP_Text _crosshairElement;
        private Color _crosshairColor;

        void Awake()
        {
            if(_zonetransition != null)
			{
                // These handlers are subscribed only when a transition is assigned; without one,
                // transitions never hide the crosshair.
                _zonetransition.onTransitionStart += ZoneTransitionStart;
                _zonetransition.onTransitionStop += ZoneTransitionStop;
            }

            enabledByDefault = Engine.settings.generalSettings.crosshairIsToggled;
            _crosshair.SetActive(enabledByDefault);
            _crosshairElement = _crosshair.GetComponentInChildren<TMPro.TMP_Text>();
        }

		void OnEnable()
		{
            // The color is reset from the saved settings on every enable, which discards channel
            // changes made at runtime.
            SetDefaultCrosshairColor();
		}

        public void ToggleCrosshair(bool value)
		{
            enabledByDefault = value;

            if (!zoneTransitionIsAnimating)
            {
                _crosshair.SetActive(value);
            }

        }

		/// <summary>
		/// Changes one channel and keeps the others, then applies the whole color. For example,
		/// (blue, 0.5) on opaque white gives (1, 1, 0.5, 1). An unknown channel logs an error and
		/// reapplies the unchanged color.
		/// </summary>
		public void ChangeCrosshairColor(CrosshairColor rgbaColor, float value)
		{
			switch (rgbaColor)
			{
				case CrosshairColor.red:
                    _crosshairColor.r = value;
					break;
				case CrosshairColor.green:
                    _crosshairColor.g = value;
                    break;
				case CrosshairColor.blue:
                    _crosshairColor.b = value;
                    break;
				case CrosshairColor.alpha:
                    _crosshairColor.a = value;
                    break;
				default:
                    Debug.LogError("You did not enter a proper color to change. It must be one of the following: red, green, blue, alpha");
                    break;
			}

			_crosshairElement.color = _crosshairColor;
		}

        private void SetDefaultCrosshairColor()
		{
			_crosshairColor.r = Engine.settings.generalSettings.crosshairColorRed;
			_crosshairColor.g = Engine.settings.generalSettings.crosshairColorGreen;
			_crosshairColor.b = Engine.settings.generalSettings.crosshairColorBlue;
			_crosshairColor.a = Engine.settings.generalSettings.crosshairColorAlpha;

			_crosshairElement.color = _crosshairColor;
		}

		private void ZoneTransitionStart()
		{
            zoneTransitionIsAnimating = true;

			if (enabledByDefault)
			{
                _crosshair.SetActive(false);
            }
        }

        private void ZoneTransitionStop()
        {
            zoneTransitionIsAnimating = false;

            if (enabledByDefault)
            {
                _crosshair.SetActive(true);
            }
        }
    }
}
