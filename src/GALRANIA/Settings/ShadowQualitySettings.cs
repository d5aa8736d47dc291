/*
 * One shadow preset, tagged with a QualityLevels value and edited in the inspector. Its Set copies
 * all seven shadow fields into Unity's global QualitySettings in one go, and QualitySettingsMap
 * picks the preset by tag before calling Set.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace GALRANIA.Settings
{
    [System.Serializable]
    public class ShadowQualitySettings
    {
        [SerializeField] private QualityLevels _qualityLevel;

        public QualityLevels qualityLevel => _qualityLevel;
        
        [SerializeField] private ShadowmaskMode _shadowmaskMode;
    
        [SerializeField] private ShadowQuality _shadows;

        [SerializeField] private ShadowResolution _shadowResolution;

        [SerializeField] private ShadowProjection _shadowProjection;
    
        /// <summary>
        /// Range attributes only limit the inspector slider; values are not clamped when Set
        /// applies them.
        /// </summary>
        [SerializeField, Range(0, 9999)] private float _shadowDistance;

        [SerializeField] private float _shadowNearPlaneOffset;

        [SerializeField, Range(0, 64)] private int _shadowCascades;

        public void Set()
        {
            QualitySettings.shadowmaskMode = _shadowmaskMode;

            QualitySettings.shadows = _shadows;

            QualitySettings.shadowResolution = _shadowResolution;

            QualitySettings.shadowProjection = _shadowProjection;

            QualitySettings.shadowDistance = _shadowDistance;

            QualitySettings.shadowNearPlaneOffset = _shadowNearPlaneOffset;

            QualitySettings.shadowCascades = _shadowCascades;
        }
    }
}
