/*
 * Marks a region that gives the current map area-specific skybox, fog and camera view distance
 * while the player is inside. It listens to an EventTrigger's enter and exit events for as long as
 * the component is enabled. On enter it hands itself to the current map, whose public getters
 * expose the override flags and values. On exit it asks the map to drop the area settings.
 */
using UnityEngine;

namespace GALRANIA.WorldGen
{
    public class AreaSkyboxTrigger : MonoBehaviour
    {
        [SerializeField] private bool _overrideSkybox = true;
        [SerializeField] private Material _skyboxMaterial;

        [SerializeField] private bool _overrideFog = true;
        [SerializeField] private MapFogSettings _mapFogSettings;

        [SerializeField] private EventTrigger trigger;
        [SerializeField] private bool _adjustCameraDistance;
        [SerializeField] private float _cameraViewDistance;


        public bool overrideSkybox { get { return _overrideSkybox; } }
        public Material skyboxMaterial { get { return _skyboxMaterial; } }
        public bool overrideFog { get { return _overrideFog; } }
        public MapFogSettings mapFogSettings { get { return _mapFogSettings; } }
        public bool adjustCameraDistance { get { return _adjustCameraDistance; } }
        public float cameraViewDistance { get { return _cameraViewDistance; } }


        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable pairs the handlers, so disabling and
        /// re-enabling does not register them twice.
        /// </summary>
        private void OnEnable()
        {
            trigger.onEnterTrigger += OnPlayerEnter;
            trigger.onExitTrigger += OnPlayerLeave;
        }

        private void OnDisable()
        {
            trigger.onEnterTrigger -= OnPlayerEnter;
            trigger.onExitTrigger -= OnPlayerLeave;
        }

        /// <summary>
        /// The collider is not examined; every enter event the trigger raises switches the map to
        /// this area's settings.
        /// </summary>
        private void OnPlayerEnter(Collider coll)
        {
            Engine.world.currentMap.EnableAreaSkybox(this);
        }

        private void OnPlayerLeave(Collider coll)
        {
            // DisableAreaSkybox takes no area argument, so leaving any area clears whatever area
            // settings are active.
            Engine.world.currentMap.DisableAreaSkybox();
        }
    }
}
