/*
 * Runs the main menu: each menu button opens its screen and hides the shared buttons, logo and
 * support section, which come back when MenuItemClosed or OptionsMenuClosed is broadcast. The
 * initial loading screen is activated in Awake and MainMenuActive is broadcast in Start. Once a
 * game load begins, the menu stops listening for its reopen events and hides its canvas.
 */
using GALRANIA.Messages;
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Audio;

//Used for displaying main menu, starting new game, and starting old game
public class MainMenu : CanvasController
{
    public GameObject customGameScreen;
    public GameObject loadGameScreen;
    public GameObject extrasScreen;
    public GameObject creditsScreen;
    public GameObject licenseScreen;

    [SerializeField]
    private GameObject _initialLoadingScreen;
    public GameObject mainMenuLogo;
    public GameObject mainMenuButtons;
    [SerializeField]
    private GameObject _patreonSection;
    [SerializeField]
    private GameObject _supportDevelopmentButton;
    [SerializeField]
    private SoundEventData _clickSound;

    private void Awake()
    {
        Messenger.AddListener(UIEvents.OptionsMenuClosed, EnableMenuButtons);
        Messenger.AddListener(UIEvents.MenuItemClosed, EnableMenuButtons);
        Messenger.AddListener(LoadEvents.GameLoadBegin, OnGameLoadBegin);
        Messenger.AddListener(LoadEvents.ReloadBegin, OnReloadBegin);

        customGameScreen.SetActive(false);
        extrasScreen.SetActive(false);
        // The load-game and license screens are not reset here and keep whatever active state the
        // scene gives them.
        creditsScreen.SetActive(false);

        _initialLoadingScreen.SetActive(true);
    }

    private void OnGameLoadBegin()
    {
        Messenger.RemoveListener(UIEvents.OptionsMenuClosed, EnableMenuButtons);
        Messenger.RemoveListener(UIEvents.MenuItemClosed, EnableMenuButtons);
        // ReloadBegin stays subscribed; only the two reopen events and this handler are removed.
        Messenger.RemoveListener(LoadEvents.GameLoadBegin, OnGameLoadBegin);
        DisableCanvas();
    }

    private void Start()
    {
        // Start runs after the Awake of every object active at scene load, so listeners registered
        // in Awake receive this broadcast.
        Messenger.Broadcast(LoadEvents.MainMenuActive);
    }

    public void PlayClick()
    {
        _clickSound.Play(null, true);
    }


    public void OnQuickGame()
    {
        GameServices.gameLoader.CreateNewGame(new GameParams());
    }


    public void OnNewGame()
    {
        customGameScreen.SetActive(true);
        DisableMenuButtons();
    }


    public void OnLoadGame()
    {
        loadGameScreen.SetActive(true);
        DisableMenuButtons();
    }


    public void OnTools()
    {
        extrasScreen.SetActive(true);
        DisableMenuButtons();
    }


    /// <summary>
    /// The options UI opens without hiding the menu buttons; OptionsMenuClosed still triggers
    /// EnableMenuButtons.
    /// </summary>
    public void OnOptions()
    {
        GameServices.ui.optionsUI.Open();

    }


    public void OnExit()
    {
        Application.Quit();
    }


    void EnableMenuButtons()
    {
        ToggleMenuButtons(true);
    }


    void DisableMenuButtons()
    {
        ToggleMenuButtons(false);
    }

    private void ToggleMenuButtons(bool state)
    {
        mainMenuButtons.SetActive(state);
        mainMenuLogo.SetActive(state);
        _patreonSection.SetActive(state);
        _supportDevelopmentButton.SetActive(state);
    }

    private void OnReloadBegin()
    {
        // Hides the buttons but leaves the canvas enabled.
        ToggleMenuButtons(false);
    }

    /// <summary>
    /// The credits and license screens open over the menu without hiding its buttons.
    /// </summary>
    public void ShowCredits()
    {
        creditsScreen.SetActive(true);
    }

    public void HideCredits()
    {
        creditsScreen.SetActive(false);
    }

    public void ShowLicenseScreen()
    {
        licenseScreen.SetActive(true);
    }

    public void HideLicenseScreen() {
        licenseScreen.SetActive(false);
    }

    /// <summary>
    /// These open fixed external pages in the system browser.
    /// </summary>
    public void LoadWebsite() {
        Application.OpenURL("http://www.game-website.example");
    }


    public void LoadDiscord() {
        Application.OpenURL("http://www.game-website.example/discord/");
    }

    public void LoadPatreon()
    {
        Application.OpenURL("https://www.game-website.example/supportDevelopment");
    }

    public void LoadOfficeInfoPage()
    {
        Application.OpenURL("https://www.game-website.example/patreon-offices");
    }
}
