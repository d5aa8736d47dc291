/*
 * Drives a security-office control panel whose state is kept in GameServices.stateStore as four
 * booleans: offices opened, gates turned off, gates overcharged and elevated permissions. Start
 * reads these and replays the UI coroutines with no delays, so the panel matches the stored state.
 * The gate and override handlers check the permission flag first. Without it they open a
 * credential popup and remember which action asked. Once the player holds the credentials key,
 * _ElevatedPermissionsCoroutine stores the permission and replays that action. The override
 * toggle's onToggleActivate event is wired to ManualOverrrideToggle only while the object is
 * streamed in.
 */
using GALRANIA;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using MEC;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SecurityControlScreen : MonoBehaviour, IStreamableDependent
{
    [SerializeField] private TMP_Text elevatedPermissionField;

    #region Tesla Office Variables
    [SerializeField] private List<Image> teslaOfficeStatusIcons;
    [SerializeField] private Sprite lockedIcon;
    [SerializeField] private Sprite unlockedIcon;
    
    [SerializeField] private Button officeLockButton;
    [SerializeField] private Image officeLockButtonIcon;
    [SerializeField] private TMP_Text officeLockButtonText;

    /// <summary>
    /// These strings carry TextMeshPro rich-text color tags, so the field shows the word already
    /// tinted.
    /// </summary>
    private string permissionGrantedText = "<color=#6A945F>GRANTED";
    private string permissionDeniedText = "<color=#CA534B>DENIED";

    [SerializeField] private GameObject credentialPopup;
    [SerializeField] private Button credentialPopupOKButton;
    [SerializeField] private List<GameObject> credentialPopupMiscObjects;
    [SerializeField] private TMP_Text credentialPopupHeaderText;
    [SerializeField] private TMP_Text credentialPopupBodyText;
    [SerializeField] private TMP_Text credentialPopupErrorText;
    #endregion

    #region Tesla Door Variables
    [SerializeField] private List<TMP_Text> teslaPriorityList;

    [SerializeField] private Button teslaDisableButton;
    [SerializeField] private TMP_Text teslaDisableButtonText;
    [SerializeField] private GameObject teslaDisableButtonIcon;
    #endregion

    #region Override Variables
    [SerializeField] private GameObject overridePopUp;
    [SerializeField] private TMP_Text overridePopUpText;
    [SerializeField] private List<GameObject> overridePopUpMiscObjects;

    /// <summary>
    /// activeButtonColor tints the gate button when the gates are off and inactiveButtonColor when
    /// they are on. inactiveButtonColor also tints the office lock button once the offices open.
    /// lockedIconColor is applied to each office status icon when it switches to the unlocked
    /// sprite.
    /// </summary>
    private Color activeButtonColor = new Color32(77, 159, 100, 255);
    private Color inactiveButtonColor = new Color32(111, 65, 44, 255);
    private Color lockedIconColor = new Color32(106, 148, 95, 255);
    #endregion

    [SerializeField] private SoundEventData powerOffSound;
    [SerializeField] private SoundEventData powerOnSound;
    [SerializeField] private SoundEventData overchargeSound;

    [SerializeField] private SoundEventData clickAcceptSound;
    [SerializeField] private SoundEventData clickDenySound;
    [SerializeField] private SoundEventData clickWarningSound;

    [SerializeField] private SliderToggle overrideToggle;

    [SerializeField] private KeyReference elevatedPermissionCredentials;

    /// <summary>
    /// These flags record which action opened the credential popup, so a successful login can
    /// replay it. If both are set, the override is checked first.
    /// </summary>
    private bool OverrideActivatedCredientialPopup = false;
    private bool TeslaDisableCredientialPopup = false;

    #region States
    /// <summary>
    /// Each helper reads the store on every call rather than caching. The coroutines therefore see
    /// changes made while they run; for example, the gate flag is read again for every priority
    /// light.
    /// </summary>
    private bool teslaGatesDisabled()
    {
        return GameServices.stateStore.GetBool("teslaGatesTurnedOff").Get();
    }

    private bool teslaOfficesOpened()
    {
        return GameServices.stateStore.GetBool("teslaOfficesOpened").Get();
    }

    private bool hasManualOverride()
    {
        return GameServices.stateStore.GetBool("teslaGatesOvercharged").Get();
    }

    private bool hasElevatedPermissions()
    {
        return GameServices.stateStore.GetBool("securityOfficeHasElevatedPermissions").Get();
    }
    #endregion

    /// <summary>
    /// Zero delays let the coroutines rebuild the panel without the timed pauses used for button
    /// presses. The office coroutine runs only when the offices are open, because it only draws the
    /// unlocked look. The gate and override coroutines always run because they handle both states.
    /// </summary>
    public void Start()
    {
        overrideToggle.toggle.isOn = hasManualOverride();

        if (hasElevatedPermissions())
            elevatedPermissionField.text = permissionGrantedText;
        else
            elevatedPermissionField.text = permissionDeniedText;

        if (teslaOfficesOpened())
            Timing.RunCoroutine(_OfficeUnlockCoroutine(0f));

        Timing.RunCoroutine(_TeslaGateStateToggleCoroutine(0f, 0f));
        Timing.RunCoroutine(_ManualOverrideCoroutine(0f));
    }

    #region Audio Helper
    /// <summary>
    /// Each click helper skips playback while its sound is already playing, so rapid clicks don't
    /// stack the same sound.
    /// </summary>
    public void PlayClickAccept()
    {
        if (!clickAcceptSound.IsPlaying())
            clickAcceptSound.Play();
    }

    public void PlayClickDeny()
    {
        if (!clickDenySound.IsPlaying())
            clickDenySound.Play();
    }

    public void PlayClickWarning()
    {
        if (!clickWarningSound.IsPlaying())
            clickWarningSound.Play();
    }
    #endregion

    /// <summary>
    /// The state is written before the coroutine starts, so Start replays the unlocked look on a
    /// later load. A 0.15 s delay staggers the icons one by one.
    /// </summary>
    public void UnlockTeslaDoors()
    {
        PlayClickAccept();

        GameServices.stateStore.SetBool("teslaOfficesOpened", true);
        Timing.RunCoroutine(_OfficeUnlockCoroutine(.15f));
    }

    /// <summary>
    /// With permission, the gate state flips at once and the controls stay locked for the light
    /// sequence plus 15 s. Without it, the request is parked in TeslaDisableCredientialPopup so it
    /// can be replayed after login.
    /// </summary>
    public void TeslaGateStateButton()
    {
        if (hasElevatedPermissions())
        {
            PlayClickAccept();
            ToggleTeslaGate();

            Timing.RunCoroutine(_TeslaGateStateToggleCoroutine(.15f, 15f));
        }
        else
        {
            PlayClickDeny();

            OpenCredentialPopup();
            TeslaDisableCredientialPopup = true;
        }
    }

    /// <summary>
    /// Flips the stored flag, then reads it back to choose the sound: power-off when the gates are
    /// now off, power-on otherwise.
    /// </summary>
    private void ToggleTeslaGate()
    {
        GameServices.stateStore.SetBool("teslaGatesTurnedOff", !teslaGatesDisabled());

        if (GameServices.stateStore.GetBool("teslaGatesTurnedOff").Get())
            powerOffSound.Play(gameObject);
        else
            powerOnSound.Play(gameObject);
    }

    /// <summary>
    /// With permission, pressing while the override is engaged turns it off by hiding the popup and
    /// clearing the flag. Pressing while the toggle is now on only opens a confirmation prompt; the
    /// flag itself is set in OverridePopUpOKButton. Without permission, the toggle is forced back
    /// off and the request is parked for replay.
    /// </summary>
    public void ManualOverrrideToggle()
    {
        if (hasElevatedPermissions())
        {
            if (hasManualOverride())
            {
                PlayClickAccept();

                overridePopUp.SetActive(false);

                GameServices.stateStore.SetBool("teslaGatesOvercharged", false);
            }
            else if (overrideToggle.toggle.isOn)
            {
                PlayClickWarning();
                OpenOverridePopUp();
            }
        }
        else
        {
            PlayClickDeny();

            OpenCredentialPopup();
            OverrideActivatedCredientialPopup = true;

            overrideToggle.toggle.isOn = false;
        }
    }

    /// <summary>
    /// Of the streaming hooks, only enable and disable do work: they subscribe and unsubscribe the
    /// toggle handler, pairing each subscription with a removal.
    /// </summary>
    public void OnChunkLoaded() { }

    public void OnFirstLoad(IStreamableParent parent) { }

    public void OnStreamableEnable(IStreamableParent parent)
    {

        if (overrideToggle != null)
            overrideToggle.onToggleActivate += ManualOverrrideToggle;
    }

    public void OnStreamableDisable()
    {
        if (overrideToggle != null)
            overrideToggle.onToggleActivate -= ManualOverrrideToggle;
    }

    #region Credential Popup Handling
    public void CredentialPopupCancelButton()
    {
        PlayClickDeny();

        credentialPopup.SetActive(false);
    }

    /// <summary>
    /// On success the permission is stored, a hint is shown and the login sequence starts. On
    /// failure only the error text appears and the popup stays open for another try.
    /// </summary>
    public void CredentialPopupOKButton()
    {
        if (Engine.player.keyInventory.HasKey(elevatedPermissionCredentials))
        {
            PlayClickAccept();

            GameServices.stateStore.SetBool("securityOfficeHasElevatedPermissions", true);
            GameServices.ui.hud.hintDisplay.DisplayMessage(elevatedPermissionCredentials.KeyMessage("You used the "));
            elevatedPermissionField.text = permissionGrantedText;

            Timing.RunCoroutine(_ElevatedPermissionsCoroutine());
        }
        else
        {
            credentialPopupErrorText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The error text is hidden on each open, so a failure from an earlier attempt isn't shown
    /// again.
    /// </summary>
    private void OpenCredentialPopup()
    {
        credentialPopup.SetActive(true);
        credentialPopupErrorText.gameObject.SetActive(false);
    }
    #endregion

    #region Override Popup Handling
    /// <summary>
    /// Cancelling turns the toggle back off and makes it interactable again, undoing the lock set
    /// in OpenOverridePopUp.
    /// </summary>
    public void OverridePopUpCancelButton()
    {
        PlayClickDeny();

        overridePopUp.SetActive(false);
        overrideToggle.toggle.isOn = false;
        overrideToggle.toggle.interactable = true;
    }

    /// <summary>
    /// Confirming stores the overcharge flag and runs _ManualOverrideCoroutine with a multiplier of
    /// 1, so any standby sequence runs at full length. The popup then swaps its prompt objects for
    /// the status text.
    /// </summary>
    public void OverridePopUpOKButton()
    {
        PlayClickAccept();
        overchargeSound.Play();

        GameServices.stateStore.SetBool("teslaGatesOvercharged", true);

        Timing.RunCoroutine(_ManualOverrideCoroutine(1f));

        overridePopUpText.gameObject.SetActive(true);

        for (int i = 0; i < overridePopUpMiscObjects.Count; i++)
        {
            overridePopUpMiscObjects[i].SetActive(false);
        }
    }

    /// <summary>
    /// The toggle stays non-interactable while the prompt is open. It is released by cancelling or
    /// at the end of _ManualOverrideCoroutine.
    /// </summary>
    private void OpenOverridePopUp()
    {
        overrideToggle.toggle.interactable = false;
        overridePopUp.SetActive(true);
        overridePopUpText.gameObject.SetActive(false);

        for (int i = 0; i < overridePopUpMiscObjects.Count; i++)
        {
            overridePopUpMiscObjects[i].SetActive(true);
        }
    }
    #endregion

    #region Coroutines

    /// <summary>
    /// Handles updating the Security Office's Tesla Building button and status lights when opened
    /// </summary>
    /// 
    /// <param name="delay"> The entire coroutine runs content heavy logic, which we can spread across multiple frames (if we specify a delay higher than 0 seconds) </param>
    private IEnumerator<float> _OfficeUnlockCoroutine(float delay)
    {
        // The button switches to its lock state and is disabled before the icons update. With a
        // 0.15 s delay and four icons, the sweep takes about 0.6 s.
        officeLockButtonIcon.sprite = lockedIcon;
        officeLockButtonText.text = "LOCK TESLA OFFICES";
        officeLockButton.targetGraphic.color = inactiveButtonColor;
        officeLockButton.interactable = false;

        for (int i = 0; i < teslaOfficeStatusIcons.Count; i++)
        {
            teslaOfficeStatusIcons[i].sprite = unlockedIcon;
            teslaOfficeStatusIcons[i].color = lockedIconColor;

            yield return Timing.WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Handles updating the Tesla Disable Button Icon and Label, as well as updating each light to indicate their state when the gates are disabled or enabled
    /// </summary>
    /// 
    /// <param name="delay"> The wait between updating each priority light </param>
    /// <param name="timer"> How long to wait after the lights are updated before the buttons become usable again </param>
    private IEnumerator<float> _TeslaGateStateToggleCoroutine(float delay, float timer)
    {
        // Both controls stay locked for the whole sequence, so the gate state can't be flipped
        // partway through the animation.
        teslaDisableButton.interactable = false;
        overrideToggle.toggle.interactable = false;

        teslaDisableButtonIcon.SetActive(false);
        teslaDisableButtonText.text = "Please Standby...";
        teslaDisableButton.targetGraphic.color = teslaGatesDisabled() ? activeButtonColor : inactiveButtonColor;

        for (int i = 0; i < teslaPriorityList.Count; i++)
        {
            if(teslaGatesDisabled())
            {
                teslaPriorityList[i].text = "INACTIVE";
            }
            else
            {
                // While the gates are active, indices 0–1 show 1, indices 2–4 show 3 and any later
                // index shows 2.
                if(i < 2) { teslaPriorityList[i].text = "1"; }
                else if (i < 5) { teslaPriorityList[i].text = "3"; }
                else { teslaPriorityList[i].text = "2"; }
            }

            // Indices 3 and 4 wait ten times the delay. With a delay of 0.15, every other light
            // waits 0.15 s and those two wait 1.5 s each.
            if(i < 3) { yield return Timing.WaitForSeconds(delay); }
            else if(i < 5) { yield return Timing.WaitForSeconds(delay * 10); }
            else { yield return Timing.WaitForSeconds(delay); }
        }

        // For example, a press from TeslaGateStateButton with seven lights waits 5 × 0.15 + 2 ×
        // 1.5 + 15 = 18.75 s before the controls unlock.
        yield return Timing.WaitForSeconds(timer);

        // The label offers the opposite action, and the icon shows only while the gates are on.
        teslaDisableButtonText.text = teslaGatesDisabled() ? "ENABLE TESLA GATES" : "DISABLE TESLA GATES";
        teslaDisableButtonIcon.SetActive(teslaGatesDisabled() ? false : true);

        overrideToggle.toggle.interactable = true;
        teslaDisableButton.interactable = true;
    }

    /// <summary>
    /// Coroutine for logging in with the elevated permission credentials. Handles updating text and showing/hiding elements when logging in
    /// </summary>
    private IEnumerator<float> _ElevatedPermissionsCoroutine()
    {
        // The error line is reused as a white status line and the prompt objects are hidden. The
        // body and status text appear over 1 s, and the popup closes 4 s later.
        credentialPopupHeaderText.text = "Welcome, Agent Foley";
        credentialPopupBodyText.text = "";
        credentialPopupErrorText.text = "";

        credentialPopupErrorText.gameObject.SetActive(true);
        credentialPopupErrorText.color = Color.white;

        for (int i = 0; i < credentialPopupMiscObjects.Count; i++)
        {
            credentialPopupMiscObjects[i].SetActive(false);
        }

        yield return Timing.WaitForSeconds(.5f);

        credentialPopupBodyText.text = "You are 5 hours and 37 minutes late to your shift.";

        yield return Timing.WaitForSeconds(.5f);

        credentialPopupErrorText.text = "Have a nice day!";

        yield return Timing.WaitForSeconds(4f);

        credentialPopup.SetActive(false);


        // For the override, the toggle is set to the opposite of the stored state, so
        // ManualOverrrideToggle takes the branch the original press wanted: it clears an engaged
        // override or opens the confirmation prompt.
        if (OverrideActivatedCredientialPopup)
        {
            overrideToggle.toggle.isOn = !hasManualOverride();
            ManualOverrrideToggle();
            OverrideActivatedCredientialPopup = false;
        }
        else if (TeslaDisableCredientialPopup)
        {
            TeslaGateStateButton();
            TeslaDisableCredientialPopup = false;
        }
    }

    /// <summary>
    /// Shows the override status and, if the gates were turned off, forces them back on.
    /// ToggleTeslaGate flips the flag, standby dots animate and the gate-light sequence runs scaled
    /// by delayMultiplier. With 0 (from Start) the sequence adds no waits; with 1 it waits 0.15 s
    /// per light plus a 5 s hold.
    /// </summary>
    private IEnumerator<float> _ManualOverrideCoroutine(float delayMultiplier)
    {
        if (hasManualOverride())
        {
            // The popup is rebuilt only when hidden, as on Start. After a confirmation it is
            // already showing with its status text.
            if (!overridePopUp.activeInHierarchy)
            {
                overridePopUp.SetActive(true);
                overridePopUpText.gameObject.SetActive(true);

                for (int i = 0; i < overridePopUpMiscObjects.Count; i++)
                {
                    overridePopUpMiscObjects[i].SetActive(false);
                }
            }

            if (teslaGatesDisabled())
            {
                overridePopUpText.alignment = TextAlignmentOptions.Left;
                overridePopUpText.text = "Please Standby";
                ToggleTeslaGate();

                // The dots run alongside and are not awaited. With a multiplier of 1 they add five
                // dots 1 s apart, while only the gate sequence is waited on.
                Timing.RunCoroutine(_StandbyCoroutine(5, 1f * delayMultiplier));
                yield return Timing.WaitUntilDone(_TeslaGateStateToggleCoroutine(.15f * delayMultiplier, 5f * delayMultiplier));
            }

            overridePopUpText.text = "MANUAL OVERRIDE ENGAGED";
            overridePopUpText.alignment = TextAlignmentOptions.Center;
        }

        // Reached on every path, including when no override is stored, so the toggle lock from
        // OpenOverridePopUp is always released.
        overrideToggle.toggle.interactable = true;
    }

    /// <summary>
    /// Appends one dot per step to the current text, continuing from the "Please Standby" set just
    /// before.
    /// </summary>
    private IEnumerator<float> _StandbyCoroutine(int count, float delay)
    {
        for (int i = 0; i < count; i++)
        {
            overridePopUpText.text += ".";

            yield return Timing.WaitForSeconds(delay);
        }
    }
    #endregion
}
