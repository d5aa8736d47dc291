/*
 * A ScriptableObject asset holding lists of texture and shadow presets, each tagged with a
 * QualityLevels value. It applies the first preset whose tag matches the requested level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GALRANIA.Settings
{
    [System.Serializable]
    [CreateAssetMenu (menuName = "GALRANIA/Project/QualitySettingsMap" )]
    public class QualitySettingsMap : ScriptableObject
    {
        [SerializeField] private List<TextureQualitySettings> _textureLevels;

        [SerializeField] private List<ShadowQualitySettings> _shadowLevels;
        
        public void SetTextureLevel(QualityLevels textureLevel)
        {
            // If no preset has that level, FirstOrDefault returns null and nothing changes; with
            // duplicate tags, only the earliest entry in the list is used.
            TextureQualitySettings setting = _textureLevels.FirstOrDefault(x => x.qualityLevel == textureLevel);

            if (setting != null)
            {
                setting.Set();
            }
        }
        
        public void SetShadowsLevel(QualityLevels shadowLevel)
        {
            ShadowQualitySettings setting = _shadowLevels.FirstOrDefault(x => x.qualityLevel == shadowLevel);
            
            if (setting != null)
            {
                setting.Set();
            }
        }
    }
}
