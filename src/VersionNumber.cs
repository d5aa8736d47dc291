/*
 * Shows the app version and flags a new version when it differs from the version stored in
 * PlayerPrefs, then saves the current one; a missing key reads as an empty string, so a first run
 * also counts.
 */
using TMPro;
using UnityEngine;

public class VersionNumber : MonoBehaviour
{
    public bool isNewVersion { get; private set; }

    [SerializeField]
    private TMP_Text textComponent;
    public const string LAST_VERSION_PLAYED_KEY = "lastVersionPlayed";

    private void ClearPrefs()
    {
        PlayerPrefs.DeleteKey(LAST_VERSION_PLAYED_KEY);
    }

    void Awake()
    {
        textComponent.text = "Alpha Version " + Application.version;

        if (!PlayerPrefs.GetString(LAST_VERSION_PLAYED_KEY, "").Equals(Application.version))
        {
            isNewVersion = true;
            PlayerPrefs.SetString(LAST_VERSION_PLAYED_KEY, Application.version);
        }
    }
}
