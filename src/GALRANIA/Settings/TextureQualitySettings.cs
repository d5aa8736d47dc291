/*
 * Set writes five fields: masterTextureLimit and four mipmap streaming limits (memory budget,
 * renderers per frame, maximum level reduction and file IO requests). For masterTextureLimit, a
 * higher _textureQuality means lower resolution: 0 loads full-size textures and 1 loads them at
 * half size. QualitySettingsMap selects a preset by its qualityLevel tag.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace GALRANIA.Settings
{
    /// <summary>
    /// A texture preset chosen by quality level, copied into Unity's global QualitySettings as one
    /// set.
    /// </summary>
    [System.Serializable]
    public class TextureQualitySettings
    {
        [SerializeField] private QualityLevels _qualityLevel;

        public QualityLevels qualityLevel => _qualityLevel;

        [SerializeField] private int _textureQuality;

        [SerializeField] private int _memoryBudget;

        [SerializeField] private int _renderersPerFrame;

        [SerializeField] private int _maxLevelReduction;

        [SerializeField] private int _maxIORequests;

        public void Set()
        {
            QualitySettings.masterTextureLimit = _textureQuality;

            QualitySettings.streamingMipmapsMemoryBudget = _memoryBudget;

            QualitySettings.streamingMipmapsRenderersPerFrame = _renderersPerFrame;

            QualitySettings.streamingMipmapsMaxLevelReduction = _maxLevelReduction;

            QualitySettings.streamingMipmapsMaxFileIORequests = _maxIORequests;
        }
    }
}
