/*
 * An asset type, created from the editor's Create menu, that holds serialized references to a
 * precombine asset map, a localization source and a quality settings map.
 */
using I2.Loc;
using GALRANIA.Streaming;
using GALRANIA.Settings;
using UnityEngine;

[CreateAssetMenu(menuName = "GameModuleSettings")]
public class GameModuleSettings : ScriptableObject
{
    [SerializeField]
    private PrecombineAssetMap _precombineAssetMap;
    [SerializeField]
    private LanguageSourceAsset _localizationPrefab;
    [SerializeField]
    private QualitySettingsMap _settingsMap;
}
