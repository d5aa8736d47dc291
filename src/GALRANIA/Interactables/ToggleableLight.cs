/*
 * A single light fixture whose on/off state is saved per object. Switching sets an emissive preset
 * and, when it has point lights, activates or deactivates their GameObjects. DefaultLightState
 * restores the saved state and expects to be called when the owner loads. Every LightOn and
 * LightOff call writes the state to the save cache.
 */
using GALRANIA.Interactables.Components;
using GALRANIA.Streaming;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Interactables
{
    [Serializable]
    [RequireComponent(typeof(SerializedIDComponent))]
    public class ToggleableLight : MonoBehaviour
    {
        [SerializeField]
        private ToggleEmissiveComponent emissiveComponent;

        [SerializeField]
        private MappedEmissive _onEmissive;

        [SerializeField]
        private MappedEmissive _offEmissive;

        [SerializeField]
        private bool _hasPointLight;

        [SerializeField]
        private List<Light> pointLights;

        [SerializeField]
        private bool isLightOn;

        [SerializeField]
        private SerializedIDComponent _id;
        /// <summary>
        /// For an id of 12 the key is "ToggleableLight_12_isLightOn".
        /// </summary>
        private string SAVE_KEY => $"ToggleableLight_{_id.id}_isLightOn";

        /// <summary>
        /// Reports true if any entry is null. An empty list gives false.
        /// </summary>
        private bool PointLightIsNull()
        {
            for(int i = 0; i < pointLights.Count; i++)
            {
                if(pointLights[i] == null)
                {
                    return true;
                }
            }

            return false;
        }

        public void DefaultLightState()
        {            
            // With point lights expected, a single missing entry aborts the restore, so the saved
            // state is not loaded or applied.
            if (_hasPointLight && PointLightIsNull())
            {
                Debug.LogError("ToggleableLight: Error, point light is null");
                return;
            }

            isLightOn = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, isLightOn);

            // Enables the Light components themselves. The on/off state below is then applied only
            // through the GameObjects' active flag.
            if (_hasPointLight)
            {
                for (int i = 0; i < pointLights.Count; i++)
                {
                    pointLights[i].enabled = true;
                }
            }

            if (isLightOn)
            {
                LightOn();
            }
            else
            {
                LightOff();
            }
        }

        public void LightOn()
        {
            emissiveComponent.ToggleEmissive(_onEmissive);

            if(_hasPointLight)
            {
                for (int i = 0; i < pointLights.Count; i++)
                {
                    pointLights[i].gameObject.SetActive(true);
                }
            }

            isLightOn = true;
            GameServices.gameSaver.cachedFile.Save(SAVE_KEY, isLightOn);
        }

        public void LightOff()
        {
            emissiveComponent.ToggleEmissive(_offEmissive);

            if (_hasPointLight)
            {
                for (int i = 0; i < pointLights.Count; i++)
                {
                    pointLights[i].gameObject.SetActive(false);
                }
            }

            isLightOn = false;
            GameServices.gameSaver.cachedFile.Save(SAVE_KEY, isLightOn);
        }

        public void ToggleLight()
        {
            if (isLightOn)
            {
                LightOff();
            }
            else
            {
                LightOn();
            }
        }
    }
}
