using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GALRANIA.Interactables;
using GALRANIA.Messages;
using MEC;

/// <summary>
/// Tracks menu, screen zoom and focus state and reapplies the cursor every 0.25 s so other code
/// cannot leave it unlocked.
/// </summary>
public class CursorController : MonoBehaviour
{
    //used for consistency when application loses focus and regains it.
    private bool cursorLocked;
    private bool menuOpen;
    private bool interactingWithScreen;
    private bool applicationFocused;

    private CoroutineHandle cursorCheck;

    private void Awake()
    {
        Messenger.AddListener(UIEvents.PDAOpened, new Callback(OnPDAOpen));
        Messenger.AddListener(UIEvents.PDAClosed, new Callback(OnPDAClose));
        Messenger.AddListener(UIEvents.PauseMenuOpened, new Callback(OnPauseMenuOpen));
        Messenger.AddListener(UIEvents.PauseMenuClosed, new Callback(OnPauseMenuClose));
        Messenger.AddListener(UIEvents.GameOverScreenEnabled, new Callback(OnPlayerDie));
        Messenger.AddListener(GameEvents.GamePaused, new Callback(OnGamePause));
        Messenger.AddListener(GameEvents.GameUnpaused, new Callback(OnGameUnpause));
        Messenger.AddListener(LoadEvents.PlayerPressedStart, new Callback(OnPlayerPressStart));
        Messenger.AddListener<ZoomableObject>(GameEvents.OnInteractableZoomBegin, new Callback<ZoomableObject>(OnScreenInteractBegin));
        Messenger.AddListener(GameEvents.OnInteractableZoomExitEnd, new Callback(OnScreenInteractEnd));
    }

    /// <summary>
    /// Only started mid-game; otherwise it starts when the player presses start.
    /// </summary>
    private void OnEnable()
    {
        //need to keep this running so that syringes don't unlock the cursor when the player gets the yellow & red keycard
        if (Engine.GameInProgress)
            cursorCheck = Timing.RunCoroutineSingleton(_KeepCursorLocked(), cursorCheck, SingletonBehavior.Overwrite);
    }

    private void OnDisable()
    {
        cursorCheck.IsRunning = false;
    }

    private void OnPlayerPressStart()
    {
        LockCursor();
        cursorCheck = Timing.RunCoroutineSingleton(_KeepCursorLocked(), cursorCheck, SingletonBehavior.Overwrite);
    }

    private void OnPDAOpen()
    {
        menuOpen = true;
        UnlockCursor();
        Debug.Log("PDA opening");
    }

    private void OnPDAClose()
    {
        menuOpen = false;
        LockCursor();
    }

    /// <summary>
    /// The pause menu does not unlock here; GamePaused does that.
    /// </summary>
    private void OnPauseMenuOpen()
    {
        menuOpen = true;
    }

    private void OnPauseMenuClose()
    {
        menuOpen = false;
        LockCursor();
    }

    private void OnGamePause()
    {
        UnlockCursor();
    }

    /// <summary>
    /// Locks again only if the game is active and no menu or zoom screen is open.
    /// </summary>
    private void OnGameUnpause()
    {
        if (Engine.GameState != GameState.active || menuOpen || interactingWithScreen)
            return;

        LockCursor();
    }

    private void LockCursor()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        cursorLocked = true;
    }

    /// <summary>
    /// Outside the editor the cursor is confined to the window rather than freed.
    /// </summary>
    private void UnlockCursor(bool alsoMakeVisible = true)
    {
        Cursor.visible = alsoMakeVisible;
        if (Application.isEditor)
        {
            Cursor.lockState = CursorLockMode.None; //let us drag windows to other monitors
        }
        else
        {
            Cursor.lockState = CursorLockMode.Confined; //don't let the cursor escape the game window
        }

        cursorLocked = false;
    }
    
    /// <summary>
    /// Losing focus frees the cursor without changing cursorLocked, so regaining focus restores the
    /// prior state.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        applicationFocused = focus;

        //Only reapply the cursor state if the game is being opened/tabbed into/brought to focus
        if (applicationFocused)
        {
            ReapplyCursorState();
        }
        else
        {
            //This one line unlocks the cursor whenever the game is tabbed away from
            Cursor.lockState = CursorLockMode.None;
        }
    }

    /// <summary>
    /// While zoomed on a screen with no menu, the cursor is unlocked but hidden; otherwise it is
    /// unlocked and visible.
    /// </summary>
    private void ReapplyCursorState()
    {
        if (cursorLocked && !menuOpen && !interactingWithScreen)
        {
            LockCursor();
        }
        else
        {
            UnlockCursor(menuOpen || !interactingWithScreen);
        }
    }

    IEnumerator<float> _KeepCursorLocked()
    {
        while(true)
        {
            // Have to check this or we will override the state when the application loses focus
            //  or we could stop this coroutine ^ but I like the safety check.
            if(applicationFocused)
            {
                ReapplyCursorState();
            }

            yield return Timing.WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Stops the loop so it cannot relock the cursor over the game over screen.
    /// </summary>
    void OnPlayerDie()
    {
        UnlockCursor();
        cursorCheck.IsRunning = false;
    }

	void OnScreenInteractBegin(ZoomableObject screen)
	{
		interactingWithScreen = true;
		ReapplyCursorState();
	}

	/// <summary>
	/// Locks directly rather than through ReapplyCursorState, so cursorLocked becomes true even if
	/// it was false before.
	/// </summary>
	void OnScreenInteractEnd()
	{
		interactingWithScreen = false;
		if (!menuOpen)
		{
			LockCursor();
		}
	}
}
