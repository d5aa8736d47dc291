/*
 * Shows the game-over canvas after the player dies. A PLAYER_DEAD message starts a coroutine that
 * waits one second, fills in the cause of death and the run details, sets up the quick-load
 * button, enables the canvas and then broadcasts GameOverScreenEnabled. Its public methods back
 * the screen's buttons for quitting, returning to the main menu and loading the latest quicksave.
 */
using System.Collections.Generic;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Messages;

public class GameOverScreen : CanvasController
{

    [SerializeField] private DeathScreen _defaultDeathScreen;

    [SerializeField] private TMP_Text _deathMessage;

    [SerializeField] private Button _quickSaveButton;

    [SerializeField] private Color _disabledButtonColor;

    [SerializeField] private Color _enabledButtonColor;

    [SerializeField] private TMP_Text _quickSaveButtonText;

    [SerializeField] private Image _quickSaveButtonImage;

    [SerializeField] private I2.Loc.Localize _quickSaverLocalizer;

    [SerializeField] private TMP_Text _playerNameText;

    [SerializeField] private TMP_Text _difficultyText;

    [SerializeField] private TMP_Text _saveNameText;

    [SerializeField] private TMP_Text _mapSeedText;

    [SerializeField] private GALRANIA.Audio.SoundEventData _clickSound;


    void Awake()
    {
        Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, new Callback<AttackerData>(OnPlayerDeath));
        DisableCanvas();
    }

    public void PlayClick()
    {
        _clickSound.Play();
    }

    void OnPlayerDeath(AttackerData attackerData)
    {
        Timing.RunCoroutine(_ShowGameOverScreen(attackerData));
    }

    private void PopulateDeathScreen(AttackerData attackerData)
    {
        // The prefix uses TextMeshPro rich-text tags: the label is drawn grey, then the colour
        // switches to white and a one-em space separates the label from the cause text appended
        // below.
        string message = "<#C6C6C6>CAUSE OF DEATH: <color=\"white\"><space=1em>";

        // Attackers without their own death screen fall back to the default one.
        if (attackerData.hasDeathScreen)
        {
            message += attackerData.deathScreen.text.text;
        }
        else
        {
            message += _defaultDeathScreen.text.text;
        }

        _deathMessage.text = message;

        _difficultyText.text = "Normal";

        _saveNameText.text = "qs.sav";

        _mapSeedText.text = Engine.world.gameParams.gameSeed;

        _playerNameText.text = Engine.world.gameParams.playerName;
    }

    private void ToggleQuicksaveButton()
    {
        // With no quicksave for this game, the button is disabled, dimmed and relabelled through
        // the localizer term instead of being hidden.
        if (GameServices.gameLoader.HasQuicksaveForThisGame())
        {
            _quickSaveButton.interactable = true;
            _quickSaverLocalizer.SetTerm("GameOverScreen.LoadGameButton");
            _quickSaveButtonImage.color = _enabledButtonColor;
        }
        else
        {
            _quickSaveButton.interactable = false;
            _quickSaverLocalizer.SetTerm("NoQuicksavesExist");
            _quickSaveButtonImage.color = _disabledButtonColor;
        }
    }


    IEnumerator<float> _ShowGameOverScreen(AttackerData attackerData)
    {
        yield return Timing.WaitForSeconds(1);
        PopulateDeathScreen(attackerData);
        ToggleQuicksaveButton();
        EnableCanvas();
        // Broadcast last, after the canvas is enabled; CursorController listens for it to unlock
        // the cursor and stop its lock check.
        Messenger.Broadcast(UIEvents.GameOverScreenEnabled);
    }

    #region UIButtonFunctions

    public void QuitGameButton()
    {
        Application.Quit();
    }

    public void MainMenuButton()
    {
        Engine.Restart();
    }

    public void QuickLoadButton()
    {
        GameServices.gameLoader.LoadLatestQuicksave();
    }

    #endregion
}
