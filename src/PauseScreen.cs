/*
 * Runs the in-game pause menu, which the "MenuToggle" button of Rewired player 0 opens and closes.
 * Opening sets pauseScreenOpen, pauses the engine, shows the canvas and broadcasts
 * PauseMenuOpened. Closing hides the canvas and broadcasts PauseMenuClosed. The options button
 * hides this canvas but leaves pauseScreenOpen set, so the OptionsMenuClosed listener can show it
 * again. In playground games the component removes itself before any listener is added.
 */
using GALRANIA;
using GALRANIA.Messages;
using UnityEngine;
using Rewired;
using static GALRANIA.Messages.Messenger;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using GALRANIA.Audio;

public class PauseScreen : CanvasController
{
    Rewired.Player rewiredPlayer;

    [SerializeField] SoundEventData _clickSound;

    //Whether the pause screen is open.
    private bool pauseScreenOpen = false;

    /// <summary>
    /// True only while a game is running, the console and PDA are closed, and this screen is not
    /// already open.
    /// </summary>
    private bool canOpenPauseScreen
    { get { return Engine.GameInProgress && !Engine.consoleActivated && !GameServices.ui.pdaController.isOpen && !pauseScreenOpen; } }

    /// <summary>
    /// Refused while the options UI is open, so the toggle button cannot close the pause screen
    /// from underneath the options menu.
    /// </summary>
    private bool canClosePauseScreen
    { get { return Engine.GameInProgress && !Engine.consoleActivated && pauseScreenOpen && !GameServices.ui.optionsUI.isOpen; } }




    public void PlayClick()
    {
        _clickSound.Play ();
    }

    // Use this for initialization
    void Start()
    {
        // Destroy ourselves if this is the playground.
        if (Engine.gameType == GameType.playground)
        {
            // Disabling first stops Update from running before the destroy takes effect; the
            // return skips input and listener setup.
            enabled = false;
            Destroy(gameObject);
            return;
        }




        rewiredPlayer = ReInput.players.GetPlayer(0);

        //Attach to options menu closed events
        Messenger.AddListener(UIEvents.OptionsMenuClosed, OnOptionsMenuClose);

        //Disable the screen, so that it does not block input.
        DisableCanvas();
    }

    #region Button Events
    public void OptionsButton()
    {
        // pauseScreenOpen stays true here, which is what lets OnOptionsMenuClose restore the
        // canvas afterwards.
        DisableCanvas();
        GameServices.ui.optionsUI.Open();
    }

    public void QuitGameButton()
    {
        Application.Quit();
    }

    public void MainMenuButton()
    {
        Engine.Restart();
    }

    public void ResumeButton()
    {
        ClosePauseScreen();
    }
    #endregion



    void Update()
    {

        if (rewiredPlayer.GetButtonDown("MenuToggle"))
        {
          
             // Close is tested first and returns because pauseScreenOpen becomes false on closing,
             // which would make canOpenPauseScreen true and reopen the screen on the same press.
             if (canClosePauseScreen)
            {
                ClosePauseScreen();
                return;
            }

            if (canOpenPauseScreen)
            {
                Debug.Log ("Can open pause screen");
                OpenPauseScreen();
            }
        }
    }

    private void ClosePauseScreen()
    {
        pauseScreenOpen = false;
        DisableCanvas();
        Messenger.Broadcast(UIEvents.PauseMenuClosed);
    }

    private void OpenPauseScreen()
    {
        pauseScreenOpen = true;
        Engine.PauseGame();
        EnableCanvas();
        Messenger.Broadcast(UIEvents.PauseMenuOpened);
    }

    private void OnOptionsMenuClose()
    {
        // Restores the canvas only when the options menu was reached from an open pause screen.
        if (Engine.GameInProgress && pauseScreenOpen)
        {
            EnableCanvas();
        }
    }

}
