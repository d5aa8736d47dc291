/*
 * Runs a candy bowl: picks are counted and saved, and the third pick triggers a fatal sequence on
 * the player. OnStreamableEnable registers the pickup handler and loads the saved count, so picks
 * add up across loads. DoEffect plays a scream, applies camera blur and slowing debuffs, plays a
 * music accent, spawns hand models and broadcasts two events. It then starts a bleeding loop that
 * damages the player until death.
 */
using CameraFilterPack.Blur;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using GALRANIA.Messages;
using DG.Tweening;
using MEC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LlockhamIndustries.Decals;
using CameraFilterPack.TV;

public class SCP330 : SimpleStreamableObject
{

    public RandomPickupContainer bowl;

    public GameObject leftHandPrefab;
    public GameObject rightHandPrefab;

    public Printer playerBloodPrinterPrefab;

    [SerializeField]
    private AttackerData _attackerData;

    [SerializeField]
    private SoundEventData scream;

    [SerializeField]
    private MusicCueData horrorAccent;

    /// <summary>
    /// Loaded from and saved under SAVE_KEY.
    /// </summary>
    private int candyCounter;

    private CameraFilterPack_Blur_Movie blurEffect;
    private CameraFilterPack_Blur_BlurHole blurHoleEffect;
    private CameraFilterPack_TV_WideScreenCircle darkenCornersEffect;

    private const string SAVE_KEY = "scp330count";

    private void OnCandyPickedUp()
    {
        Debug.Log("Candy has been picked up");
        candyCounter++;

        // Only reaching exactly 3 starts the sequence. That pick is not saved, while every other
        // count is, including those above 3.
        if (candyCounter == 3)
        {
            Timing.RunCoroutine(DoEffect());
        }
        else
        {
            GameServices.gameSaver.cachedFile.Save(SAVE_KEY, candyCounter);
        }
    }

    /// <summary>
    /// The short waits stagger the scream, the screen effects and the music. Heartbeat runs as a
    /// Unity coroutine on this component, while BleedToDeath runs on MEC's Timing.
    /// </summary>
    private IEnumerator<float> DoEffect()
    {
        Messenger.Broadcast(GameEvents.EventSequenceBegin);

        scream.Play(Engine.player.gameObject);
        yield return Timing.WaitForSeconds(0.15f);
        InitBlurEffect();
        InitDebuffEffect();
        yield return Timing.WaitForSeconds(0.025f);
        GameServices.musicController.PlayCue("330accent", horrorAccent);
        GenerateHands();
        Messenger.Broadcast(GameEvents.PlayerLostHands);

        StartCoroutine(Heartbeat());
        Timing.RunCoroutine(BleedToDeath());
    }

    /// <summary>
    /// Each hand is parented to the camera and zeroed so its offset is applied in camera space,
    /// then unparented, which keeps its world position. The left x subtracts -0.671, giving +0.671,
    /// and the right x becomes -0.556; both sit 0.451 below and 0.344 ahead of the camera.
    /// </summary>
    private void GenerateHands()
    {
        GameObject leftHand = Instantiate(leftHandPrefab);
        GameObject rightHand = Instantiate(rightHandPrefab);

        leftHand.transform.SetParent(Engine.player.PlayerCamera.transform);
        leftHand.transform.localPosition = Vector3.zero;

        Vector3 localLeftHandPosition = leftHand.transform.localPosition;
        localLeftHandPosition.x -= -0.671f;
        localLeftHandPosition.y += -0.451f;
        localLeftHandPosition.z += 0.344f;

        rightHand.transform.SetParent(Engine.player.PlayerCamera.transform);
        rightHand.transform.localPosition = Vector3.zero;

        Vector3 localRightHandPosition = rightHand.transform.localPosition;
        localRightHandPosition.x -= 0.556f;
        localRightHandPosition.y += -0.451f;
        localRightHandPosition.z += 0.344f;

        leftHand.transform.localPosition = localLeftHandPosition;
        rightHand.transform.localPosition = localRightHandPosition;

        leftHand.transform.SetParent(null);
        rightHand.transform.SetParent(null);

        // Both hands take the camera's rotation with its yaw reduced by 90 degrees.
        Quaternion handRotation = Engine.player.PlayerCamera.transform.rotation;
        Vector3 rotationEulerAngles = handRotation.eulerAngles;
        rotationEulerAngles.y -= 90;
        handRotation.eulerAngles = rotationEulerAngles;

        leftHand.transform.rotation = handRotation;
        rightHand.transform.rotation = handRotation;
    }

    /// <summary>
    /// Ends once the tweened volume reaches 0, about 30 s later; in a Unity coroutine, yielding a
    /// float just waits one frame.
    /// </summary>
    private IEnumerator Heartbeat()
    {
        float heartbeatVolume = 1f;
        DOTween.To(() => heartbeatVolume, x => heartbeatVolume = x, 0, 30f).SetEase(Ease.InSine);

        while (heartbeatVolume > 0f)
        {
            yield return float.NegativeInfinity;
        }
    }

    /// <summary>
    /// The blood printer is parented to the player so it follows them. After 1 s the player takes 2
    /// damage, then 0.1 more every 0.75 s (2, 2.1, 2.2 …), so ten hits total 24.5. The loop and the
    /// printer end only when the player is dead.
    /// </summary>
    private IEnumerator<float> BleedToDeath()
    {
        Printer playerBloodPrinter = Instantiate(playerBloodPrinterPrefab, Engine.player.transform.position, Engine.player.transform.rotation);
        playerBloodPrinter.transform.SetParent(Engine.player.transform);
        playerBloodPrinter.enabled = true;

        yield return Timing.WaitForSeconds(1f);

        float bleedAmount = 2f;

        while (Engine.player.IsDead == false)
        {
            Engine.player.Attack(bleedAmount, _attackerData);
            yield return Timing.WaitForSeconds(0.75f);
            bleedAmount += 0.1f;
        }

        playerBloodPrinter.enabled = false;
    }

    /// <summary>
    /// Adds three camera filters at zero strength. The blur hole grows to 12 in 1 s, then eases
    /// back to 2 over 15 s. Meanwhile the corner darkening jumps to 2 and closes to 0.6 over 25 s,
    /// and the movie blur radius rises to 200 over 30 s.
    /// </summary>
    private void InitBlurEffect()
    {
        GameObject playerCamera = Engine.player.PlayerCamera.gameObject;
        blurHoleEffect = playerCamera.AddComponent<CameraFilterPack_Blur_BlurHole>();
        blurHoleEffect.Size = 0f;
        blurHoleEffect._Radius = 0f;
        Debug.Log("Blur effect applied");

        darkenCornersEffect = playerCamera.AddComponent<CameraFilterPack_TV_WideScreenCircle>();
        darkenCornersEffect.Smooth = 0.4f;
        darkenCornersEffect.Size = 0f;

        blurEffect = playerCamera.AddComponent<CameraFilterPack_Blur_Movie>();
        blurEffect.Radius = 0;
        blurEffect.Factor = 150;

        Tween blurTween = DOTween.To(() => blurHoleEffect.Size, x => blurHoleEffect.Size = x, 12f, 1f);

        blurTween.OnComplete(() =>
        {
            blurTween = DOTween.To(() => blurHoleEffect.Size, x => blurHoleEffect.Size = x, 2f, 15f);

            darkenCornersEffect.Size = 2;
            DOTween.To(()=> darkenCornersEffect.Size, x => darkenCornersEffect.Size = x, 0.6f, 25f);
            DOTween.To(()=> blurEffect.Radius, x => blurEffect.Radius = x, 200f, 30f);
        });
    }

    /// <summary>
    /// The slowdowns multiply walk speed by 0.3 and sprint speed by 0.4, and they are never stored,
    /// so nothing here stops them.
    /// </summary>
    private void InitDebuffEffect()
    {
        ModifyStatEffect walkStatAction = ScriptableObject.CreateInstance<ModifyStatEffect>();
        walkStatAction.statModifier = new FloatModifier(0.3f, ModifierType.multiply);
        walkStatAction.statName = "WalkSpeed";
        walkStatAction.Start();

        ModifyStatEffect sprintStatAction = ScriptableObject.CreateInstance<ModifyStatEffect>();
        sprintStatAction.statModifier = new FloatModifier(0.4f, ModifierType.multiply);
        sprintStatAction.statName = "SprintSpeed";
        sprintStatAction.Start();
    }

    /// <summary>
    /// The count is read on every enable and defaults to 0 when no save exists.
    /// </summary>
    public override void OnStreamableEnable(IStreamableParent parent)
    {
        bowl.RegisterPickupAction(OnCandyPickedUp);
        candyCounter = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, 0);
    }

    public override void OnStreamableDisable()
    {

    }
}
