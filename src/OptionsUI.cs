/*
 * Runs an options menu canvas with four tabbed screens and tracks whether settings changed since
 * they were last saved or reloaded, so closing can save, discard or ask first. Open shows either
 * the options or a permission warning, picks a backdrop by game state and fetches the first
 * Rewired player for Update. Tab clicks go through SwitchScreen, and OnOptionsChanged sets the
 * flag that OnCloseOptions checks. Each close path saves or reloads settings, then ends in
 * CloseOptionsScreen, which hides the canvas and broadcasts OptionsMenuClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
using GALRANIA;
using GALRANIA.Messages;

public class OptionsUI : CanvasController
{
    [Header("Tabs")]
    public Button graphicsButton;
    public Button inputButton;
    public Button generalButton;
    public Button audioButton;

    [Header("Screens")]
    public OptionsScreen graphicsScreen;
    public OptionsScreen inputScreen;
    public OptionsScreen generalScreen;
    public OptionsScreen audioScreen;

    /// <summary>
    /// Null until the first SwitchScreen; holds the screen to hide on the next switch.
    /// </summary>
    private OptionsScreen currentScreen;

    [Header("Misc")]
    public Button saveButton;
    public Button goBackButton;
    public GameObject backdrop;
    [SerializeField]
    private GameObject _gameBackdrop;
    public GameObject confirmDiscardDialog;

    /// <summary>
    /// When true, OnOptionsChanged still records a change but leaves the save button disabled.
    /// </summary>
    private bool disableButtons;
    /// <summary>
    /// Set by OnOptionsChanged and cleared by both the save and discard paths; it decides whether
    /// closing prompts and whether EnableButtons turns save back on.
    /// </summary>
    private bool optionsHaveChanged;
    public GameObject warning;

    private Rewired.Player rewiredPlayer;
    
    private TMP_Text graphicsButtonText;
    private TMP_Text generalButtonText;
    private TMP_Text audioButtonText;
    private TMP_Text inputButtonText;

    [SerializeField]
    private GALRANIA.Audio.SoundEventData _clickSound;

    public bool isOpen { get { return canvasEnabled; } }

    private void Awake()
    {
        // The menu starts hidden until Open is called.
        DisableCanvas();

        // Labels are cached so UpdateTabGraphics can reset all four colours on each switch; each
        // tab needs a TMP_Text child.
        graphicsButtonText = graphicsButton.GetComponentInChildren<TMP_Text>();
        generalButtonText = generalButton.GetComponentInChildren<TMP_Text>();
        audioButtonText = audioButton.GetComponentInChildren<TMP_Text>();
        inputButtonText = inputButton.GetComponentInChildren<TMP_Text>();
    }

    private void Start()
    {
        Messenger.Broadcast(UIEvents.OptionsUILoaded, this);
    }

    public void PlayClick()
    {
        _clickSound.Play();
    }

    public void Open()
    {
        EnableCanvas();

        if (Engine.settings.canSaveSettings)
            ShowOptions();
        else
            ShowPermissionWarning();

        // Exactly one backdrop is active: the menu backdrop in the menu state, the game backdrop
        // in any other state.
        backdrop.SetActive(Engine.GameState == GameState.menu);
        _gameBackdrop.SetActive(Engine.GameState != GameState.menu);

        confirmDiscardDialog.SetActive(false);

        // Update dereferences this only after checking canvasEnabled, which Open sets first, so it
        // is not read before the first Open.
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    private void ShowOptions()
    {
        warning.SetActive(false);
        // All screens are hidden so that only the graphics tab is visible, whatever the last
        // session left active.
        inputScreen.gameObject.SetActive(false);
        generalScreen.gameObject.SetActive(false);
        graphicsScreen.gameObject.SetActive(false);
        audioScreen.gameObject.SetActive(false);

        SwitchScreen(graphicsScreen, graphicsButton);

        EnableButtons();
        // EnableButtons may have re-enabled save because changes were pending, so it is forced off
        // again here.
        saveButton.interactable = false;
    }

    private void ShowPermissionWarning()
    {
        warning.SetActive(true);
    }

    public void ShowGeneralOptions()
    {
        SwitchScreen(generalScreen, generalButton);
    }

    public void ShowGraphicsOptions()
    {
        SwitchScreen(graphicsScreen, graphicsButton);
    }

    public void ShowInputOptions()
    {
        SwitchScreen(inputScreen, inputButton);
    }

    public void ShowAudioOptions()
    {
        SwitchScreen(audioScreen, audioButton);
    }

    private void SwitchScreen(OptionsScreen newScreen, Button selectedTab)
    {
        if (currentScreen != null)
            currentScreen.gameObject.SetActive(false);
        currentScreen = newScreen;
        currentScreen.gameObject.SetActive(true);

        UpdateTabGraphics(selectedTab);
        // Switching tabs disables save even when optionsHaveChanged is true; the flag stays set,
        // so closing still prompts.
        saveButton.interactable = false;
    }

    private void UpdateTabGraphics(Button selectedTab)
    {
        graphicsButtonText.color = (new Color32(255, 255, 255, 255));
        generalButtonText.color = (new Color32(255, 255, 255, 255));
        inputButtonText.color = (new Color32(255, 255, 255, 255));
        audioButtonText.color = (new Color32(255, 255, 255, 255));
        // After all four labels are reset to white, only the selected tab gets the highlight
        // colour.
        selectedTab.GetComponentInChildren<TMP_Text>().color = (new Color32(224, 167, 5, 255));
    }

    public void OnSaveButton()
    {
        SaveAndClose();
    }

    private void SaveAndClose()
    {
        Engine.settings.SaveSettings();
        optionsHaveChanged = false;
        CloseOptionsScreen();
    }

    public void OnGoBackButton()
    {
        OnCloseOptions();
    }

    private void DiscardAndClose()
    {
        // Reloading the stored settings undoes unsaved edits; this path also runs when nothing
        // changed.
        Engine.settings.LoadSettings();
        optionsHaveChanged = false;
        CloseOptionsScreen();
    }

    private void CloseOptionsScreen()
    {
        DisableCanvas();
        Messenger.Broadcast(UIEvents.OptionsMenuClosed);
    }

    public void OnOptionsChanged()
    {
        // Changes reported while this object is inactive are not recorded.
        if (gameObject.activeInHierarchy)
        {
            if (!disableButtons)
                saveButton.interactable = true;
            optionsHaveChanged = true;
        }
    }

    public void DisableButtons()
    {
        graphicsButton.interactable = false;
        inputButton.interactable = false;
        generalButton.interactable = false;
        audioButton.interactable = false;
        saveButton.interactable = false;
        goBackButton.interactable = false;
    }

    public void EnableButtons()
    {
        if (optionsHaveChanged)
            saveButton.interactable = true;

        graphicsButton.interactable = true;
        inputButton.interactable = true;
        generalButton.interactable = true;
        audioButton.interactable = true;
        goBackButton.interactable = true;
    }

    public void DiscardChanges()
    {
        confirmDiscardDialog.SetActive(false);
        DiscardAndClose();
    }

    public void ConfirmChanges()
    {
        confirmDiscardDialog.SetActive(false);
        SaveAndClose();
    }

    private void OnCloseOptions()
    {
        // If there are changes, the dialog's DiscardChanges or ConfirmChanges finishes the close;
        // with no changes it closes at once, reloading settings.
        if (optionsHaveChanged)
        {
            confirmDiscardDialog.SetActive(true);
        }
        else
        {
            DiscardAndClose();
        }
    }

    private void Update()
    {
        if (Engine.GameInProgress && canvasEnabled && rewiredPlayer.GetButtonDown("MenuToggle") && !Engine.consoleActivated)
        {
            // A first press only dismisses the dialog; a second press calls OnCloseOptions, which
            // shows the dialog again while changes are still pending.
            if (confirmDiscardDialog.activeInHierarchy)
            {
                confirmDiscardDialog.SetActive(false);
                return;
            }
            OnCloseOptions();
        }
    }
}
