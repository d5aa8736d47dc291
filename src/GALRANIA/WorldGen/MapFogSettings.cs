using UnityEngine;
using Sirenix.OdinInspector;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// Serialized fog values to apply to the scene fog; nothing is applied until SetFogTo is
    /// called.
    /// </summary>
    [System.Serializable]
    public class MapFogSettings
    {
        ///
        /// Is fog enabled?
        ///
        [SerializeField]
        private bool _fogEnabled;

        public bool fogEnabled => _fogEnabled;

        ///
        /// Fog mode to render using.
        ///
        /// See Also: LinearFog, ExponentialFog.
        ///
        [SerializeField]
        private FogMode _fogMode;

        public FogMode fogMode => _fogMode;

        ///
        /// The color of the fog.
        ///
        ///
        /// The alpha component is not used.
        ///
        ///
        [SerializeField]
        private Color _fogColor;

        public Color fogColor => _fogColor;

        ///
        /// The density of the exponential fog.
        ///
        ///
        /// The density value is clamped to positive values.
        ///
        ///
        [SerializeField]
        private float _exponentialFogDensity;

        public float exponentialFogDensity => _exponentialFogDensity;

        ///
        /// Distance to where linear fog starts.
        ///
        ///
        /// The linear fog start distance is clamped to non-negative values.
        ///
        ///
        [SerializeField]
        private float _startDistance;

        public float startDistance => _startDistance;

        ///
        /// Distance to where linear fog ends.
        ///
        ///
        /// The linear fog end distance is clamped to non-negative values.
        ///
        ///
        [SerializeField]
        private float _endDistance;

        public float endDistance => _endDistance;

        /// <summary>
        /// Sets the unity renderer to have the same fog values
        /// </summary>
        public void SetFogTo()
        {
            // Writes to the global RenderSettings and affects the whole scene until something else
            // changes it.
            RenderSettings.fog = fogEnabled;
            RenderSettings.fogMode = fogMode;
            // Every value is copied whatever the mode, so unused settings still overwrite the
            // global render settings.
            RenderSettings.fogDensity = exponentialFogDensity;
            RenderSettings.fogStartDistance = _startDistance;
            RenderSettings.fogEndDistance = _endDistance;
            RenderSettings.fogColor = _fogColor;
        }
    }
}
