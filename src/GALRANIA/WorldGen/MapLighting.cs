/*
 * Holds one map's render settings and applies them to Unity's global RenderSettings. OnSwitchToMap
 * sets the skybox and ambient colour and, when a sun prefab is set, instantiates it under root and
 * registers its Light as the scene sun. It then applies fog and the camera view distance through
 * SetMapFog. OnSwitchFromMap clears the scene sun and destroys the instance.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Rewired.Integration.UnityUI;
using System;
using TMPro;
using UnityEngine;

namespace GALRANIA.WorldGen {
    [Serializable]
    public class MapLighting {

        [SerializeField] public Color baseAmbientColor;
        [SerializeField, Range(1, 5000)] public int camViewDistance = 20;

        [SerializeField] public Material skybox;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("dimensionFog")] public MapFogSettings mapFog;

        [SerializeField] bool _hasSun;
        [SerializeField] GameObject _sunPrefab;
        GameObject sunObj;

        public void OnSwitchToMap(Transform root = null) {
            RenderSettings.skybox = skybox;
            RenderSettings.ambientLight = baseAmbientColor;
            if (_sunPrefab != null) {
                sunObj = GameObject.Instantiate(_sunPrefab);
                // With root left null, the sun stays at the scene root.
                sunObj.transform.SetParent(root);
                RenderSettings.sun = sunObj.GetComponent<Light>();
            }

            SetMapFog();
        }

        public void SetMapFog() {

            if (mapFog.fogEnabled) {
                RenderSettings.fog = true;
                RenderSettings.fogMode = mapFog.fogMode;
                RenderSettings.fogColor = mapFog.fogColor;
                // Only FogMode.Exponential takes the density; every other mode is given start and
                // end distances.
                if (mapFog.fogMode == FogMode.Exponential) {
                    RenderSettings.fogDensity = mapFog.exponentialFogDensity;
                } else {
                    RenderSettings.fogStartDistance = mapFog.startDistance;
                    RenderSettings.fogEndDistance = mapFog.endDistance;
                }
            } else {
                // Turning fog off leaves the previously set fog colour and distances in
                // RenderSettings.
                RenderSettings.fog = false;
            }

            // The view distance is applied whether or not fog is enabled.
            Engine.player.PlayerCamera.SetViewDistance(camViewDistance);
        }

        public void OnSwitchFromMap() {
            RenderSettings.sun = null;
            GameObject.Destroy(sunObj);
        }
    }
}
