/*
 * Shows the quicksave panel of the load-game menu. Each time it is enabled it asks the game loader
 * whether a quicksave exists and enables or disables the detail labels and the load button to
 * match. When one exists, it fills those labels from the loader's QuickSaveInfo.
 */
using GALRANIA.Messages;
using GALRANIA.SaveLoad;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadGameScreen : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _quickSaveButtonText;
    [SerializeField]
    private Button _quickSaveButton;
    [SerializeField]
    private Color _disabledButtonColor;
    [SerializeField]
    private Color _enabledButtonColor;
    [SerializeField]
    private TMP_Text _mismatchWarning;
    [SerializeField]
    private TMP_Text _gameSavedOn;
    [SerializeField]
    private TMP_Text _gameSaveVersion;
    [SerializeField]
    private TMP_Text _gameSeed;
    [SerializeField]
    private TMP_Text _playerDetails;
    [SerializeField]
    private TMP_Text _lastLocation;

    /// <summary>
    /// Inserted between each label and its value; the tags are never closed, so the whole value
    /// renders after a small gap, light grey, at 85% size.
    /// </summary>
    private const string detailsMarkup = "<space=0.25em><color=#dedede><size=85%>";

    private void OnEnable()
    {
        bool hasQuicksave = GameServices.gameLoader.HasQuicksave();
        ToggleComponents(hasQuicksave);
        // ToggleComponents must run before PopulateQuicksaveInfo: it shows the mismatch warning
        // whenever a save exists, and the populate step then narrows that to a version difference.
        ToggleQSButton(hasQuicksave);

        if (hasQuicksave)
        {
            PopulateQuicksaveInfo();
        }
    }

    private void ToggleComponents(bool hasQuicksave)
    {
        _mismatchWarning.gameObject.SetActive(hasQuicksave);
        _gameSaveVersion.enabled = hasQuicksave;
        _gameSavedOn.enabled = hasQuicksave;
        _gameSeed.enabled = hasQuicksave;
        _playerDetails.enabled = hasQuicksave;
        _lastLocation.enabled = hasQuicksave;
    }

    private void ToggleQSButton(bool hasQuicksave)
    {
        _quickSaveButton.interactable = hasQuicksave;
        _quickSaveButtonText.color = hasQuicksave ? _enabledButtonColor : _disabledButtonColor;
        // The format string has no placeholders, so the chosen literal is returned unchanged.
        _quickSaveButtonText.text = string.Format(hasQuicksave ? "Load latest quicksave" : "No quicksaves exist");
    }

    private void PopulateQuicksaveInfo()
    {
        QuickSaveInfo info = GameServices.gameLoader.GetQuicksaveInfo();
        _mismatchWarning.gameObject.SetActive(!info.version.Equals(Application.version));
        _gameSaveVersion.text = string.Format("Game version: {0}{1}", detailsMarkup, info.version);
        _gameSavedOn.text = string.Format("Game saved on: {0}{1}", detailsMarkup, info.date);
        _gameSeed.text = string.Format("Game seed: {0}{1}", detailsMarkup, info.seed);
        // For 40 of 100 health this reads "Player status: <name> 40 / 100", with the name bold.
        _playerDetails.text = string.Format("Player status: {0}<b>{1}</b> {2} / {3}", detailsMarkup, info.playerName, info.playerHealth, info.playerMaxHealth);
        _lastLocation.text = string.Format("Last location: {0}{1}", detailsMarkup, info.playerLocation);
    }

    public void GoBackButtonClicked()
    {
        gameObject.SetActive(false);
        // MainMenu listens for MenuItemClosed to bring back its buttons.
        Messenger.Broadcast(UIEvents.MenuItemClosed);
    }


    public void LoadLatestQuicksave()
    {
        GameServices.gameLoader.LoadLatestQuicksave();
    }
}
