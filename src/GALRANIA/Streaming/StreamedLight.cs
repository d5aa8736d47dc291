/*
 * Lets a Light and an optional HxVolumetricLight be switched off before streaming and back on when
 * the owning precombine streams its lights. PrepareForStreaming turns both off. Stream turns the
 * Light on only if it is flagged as enabled initially, and turns the volumetric component on after
 * a one-second MEC delay. Disable turns both off again, and _streamHX decides whether the
 * volumetric component takes part at all.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

namespace GALRANIA.Streaming
{
    [RequireComponent(typeof(Light))]
    [DisallowMultipleComponent]
    public class StreamedLight : MonoBehaviour
    {
        [SerializeField]
        private Light _light;

        [SerializeField]
        private HxVolumetricLight _hxLight;

        [SerializeField]
        private bool _streamHX = true;

        [Tooltip("Is the light enabled on load?")]
        [SerializeField]
        private bool _isEnabledInitially = true;

        public bool hasLight => _light;

        public bool isEnabledInitially => _isEnabledInitially;

        /// <summary>
        /// Reset runs when the component is added or reset in the editor; it captures both
        /// components and records the light's current enabled state as the initial one.
        /// </summary>
        private void Reset()
        {
            _light = GetComponent<Light>();
            _hxLight = GetComponent<HxVolumetricLight>();
            _isEnabledInitially = _light.enabled;
        }

        public void PrepareForStreaming()
        {
            // Missing component references are fetched here so that the disable steps below have
            // targets.
            if (!_light)
                _light = GetComponent<Light>();

            _light.enabled = false;

            if (!_hxLight)
                _hxLight = GetComponent<HxVolumetricLight>();

            if (_hxLight && _streamHX)
                _hxLight.enabled = false;

        }

        public void Stream()
        {
            if (_isEnabledInitially)
                _light.enabled = true;

            if (_hxLight && _streamHX)
                Timing.RunCoroutine(_EnableVolumetric());
        }

        IEnumerator<float> _EnableVolumetric()
        {
            yield return Timing.WaitForSeconds(1f);
            // Rechecks the component, because it may have been destroyed during the one-second
            // wait.
            if (_hxLight)
                _hxLight.enabled = true;
        }

        public void Disable()
        {
            _light.enabled = false;

            if (_hxLight && _streamHX)
                _hxLight.enabled = false;

        }
    }
}
