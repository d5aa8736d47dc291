using Sirenix.OdinInspector;
using UnityEngine;

namespace GALRANIA.Settings
{
    /// <summary>
    /// A texture preset chosen by quality level. Set applies none of its fields, so choosing a
    /// texture level changes nothing in Unity.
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

        }
    }
}
