/*
 * Manages the player's camera: it applies video settings, switches rendering features and drives
 * the field of view. Camera and audio listener stay off until the player presses start. Messenger
 * events registered in Awake and removed in OnDestroy drive the state changes. The FOV is base
 * plus a sprint increase. Sprint tweens the increase, while zooming, player animations and
 * zoomable-screen interaction tween the camera FOV directly. The cutsceneActive and screenActive
 * flags keep SetFOV from changing the FOV while those tweens own it. The debug view flag keeps
 * dimension switches from re-enabling the culling camera.
 */
using ch.sycoforge.Decal.Projectors;
using HighlightingSystem;
using Sirenix.OdinInspector;
using UnityEngine;
using DG.Tweening;
using GALRANIA.Messages;
using Rewired;
using UnityEngine.Rendering.PostProcessing;
using DistantLands.Cozy;
using PigeonCoopToolkit.Effects.Trails;

public class PlayerCamera : MonoBehaviour
{
    [SerializeField]
    private Camera _camera;
    
    public Camera camera
    {
        get
        {
            return _camera;
        }
    }
    
    [SerializeField]
    private AudioListener _audioListener;
    
    public AudioListener audioListener
    {
        get
        {
            return _audioListener;
        }
    }
    
    /// <summary>
    /// Both volumetric components are switched together by ToggleVolumetric.
    /// </summary>
    [SerializeField]
    private HxVolumetricCamera _volumetricCamera;
    
    [SerializeField]
    private HxVolumetricImageEffect _volumetricCameraEffect;

    public float openEyeDelay = 0.05f;

    public float viewDistWhenPaused = 10f;

    /// <summary>
    /// The FOV from the video settings; each zoom, cutscene and screen tween returns to it.
    /// </summary>
    private float _baseFOV;

    /// <summary>
    /// Extra degrees added on top of the base FOV while sprinting, between 0 and sprintFOVIncrease.
    /// </summary>
    private float _currentFOVIncrease = 0;


    /// <summary>
    /// Replaced in Awake by the camera's far clip plane, and restored to the camera when debug view
    /// ends.
    /// </summary>
    [SerializeField]
    private float normalViewDist = 100f;

    /// <summary>
    /// While set, dimension switches leave the culling camera disabled.
    /// </summary>
    private bool debugViewEnabled = false;
    private Tween sprintFovTween;

    public float sprintFOVIncrease = 10f;

    /// <summary>
    /// Time in seconds for a full sprint ramp from 0 to sprintFOVIncrease; partial ramps take a
    /// proportional share.
    /// </summary>
    public float sprintFOVTime = 0.75f;

    [SerializeField]
    private float cutsceneFOV = 59.96328f;

    [SerializeField]
    private float _rightClickZoomFOVIncrease = 20f;

    [SerializeField]
    [Tooltip("FOV when looking at a zoomable object")]
    private float _zoomableFOV = 90f;
    
    /// <summary>
    /// zoomedIn changes only when a zoom tween completes; zoomChanging is true from the start of a
    /// zoom until its tween completes.
    /// </summary>
    private bool zoomedIn = false;

    private bool zoomChanging = false;
    
    private Tween zoomTween;

    [SerializeField]
    private HighlightingRenderer _highlightingRenderer;

    [SerializeField] 
    private PostProcessLayer _cameraPostProcessLayer;

    public PostProcessLayer cameraPostProcessLayer
    {
        get
        {
            return _cameraPostProcessLayer;
        }
    }

    [SerializeField] 
    private PostProcessVolume _cameraPostProcessVolume;
    
    private WaitForSeconds openEyeTimer;
    private Vector3 previousPos;
    private Vector3 previousRot;
    private Tween fovTween;
    private Tween cutsceneTween;
    /// <summary>
    /// While this or screenActive is set, SetFOV leaves the camera FOV alone.
    /// </summary>
    private bool cutsceneActive;
    private bool screenActive;

    /// <summary>
    /// Setting the base immediately reapplies base plus the sprint increase, unless a cutscene or
    /// screen tween owns the FOV.
    /// </summary>
    public float baseFOV
    {
        get
        {
            return _baseFOV;
        }
        set
        {
            _baseFOV = value;
            SetFOV();
        }
    }

    /// <summary>
    /// Every write, including each step of a sprint tween, sets the camera FOV to baseFOV plus the
    /// new increase.
    /// </summary>
    private float currentFOVIncrease
    {
        get
        {
            return _currentFOVIncrease;
        }
        set
        {
            _currentFOVIncrease = value;
            currentFOV = baseFOV + _currentFOVIncrease;
        }
    }
    
    private void Awake()
    {
        // Only logs the problem; the rest of Awake still runs.
        if (transform.parent == null)
        {
            Debug.LogError("Player camera not child of player");
        }
        
        // Takes the far clip plane set on the camera as the normal view distance.
        normalViewDist = camera.farClipPlane;

        // The camera and audio listener stay off until OnPlayerPressStart.
        camera.enabled = false;
        _audioListener.enabled = false;
        AddEventListeners();

        
        openEyeTimer = new WaitForSeconds(openEyeDelay);
        SetAntialiasing(Engine.settings.videoSettings.antialiasing);
        ToggleSSS(Engine.settings.videoSettings.subsurfaceScattering);
        ToggleVolumetric(Engine.settings.videoSettings.volumetricLighting);

        // The playground game type runs without the SECTR culling camera.
        if (Engine.gameType == GameType.playground)
        {
            GetComponent<SECTR_CullingCamera>().enabled = false;
        }
        
    }

    public PostProcessProfile GetProfile()
    {
        return _cameraPostProcessVolume.profile;
    }

    /// <summary>
    /// Reads and writes the Unity camera's fieldOfView directly, with no checks on flags.
    /// </summary>
    private float currentFOV
    {
        get
        {
            return _camera.fieldOfView;
        }
        set
        {
            _camera.fieldOfView = value;
        }
    }

    public void SetAntialiasing(GALRANIA.Settings.AA_Options aaOption)
    {
        // smaa and taa map to their post-process modes; fxaa and any other value fall back to
        // FXAA.
        switch (aaOption)
        {
            case GALRANIA.Settings.AA_Options.smaa:
                _cameraPostProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
                break;
            case GALRANIA.Settings.AA_Options.taa:
                _cameraPostProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
                break;
            case GALRANIA.Settings.AA_Options.fxaa:
            default:
                _cameraPostProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
                break;
        }
    }
    
    /// <summary>
    /// Each listener here has a matching removal in OnDestroy; a handler added here needs one there
    /// too.
    /// </summary>
    private void AddEventListeners()
    {
        Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);

        Messenger.AddListener<AttackerData>(GALRANIA.Messages.GameEvents.PLAYER_DEAD, OnPlayerDeath);

        Messenger.AddListener(GALRANIA.Messages.GameEvents.PlayerSprintStart, OnPlayerSprintStart);

        Messenger.AddListener(GALRANIA.Messages.GameEvents.PlayerSprintEnd, OnPlayerSprintEnd);

        Messenger.AddListener(LoadEvents.PlayerPressedStart, OnPlayerPressStart);

        Messenger.AddListener(WorldEvents.BeginDimensionSwitch, OnBeginDimensionSwitch);

        Messenger.AddListener(WorldEvents.EndDimensionSwitch, OnEndDimensionSwitch);

        Messenger.AddListener(GameEvents.OnPlayerAnimationBegin, OnPlayerAnimationBegin);

        Messenger.AddListener(GameEvents.OnPlayerAnimationEnd, OnPlayerAnimationEnd);

        Messenger.AddListener<GALRANIA.Interactables.ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnScreenInteractBegin);
        
        Messenger.AddListener(GameEvents.OnInteractableZoomExitButton, OnScreenInteractEnd);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
        Messenger.RemoveListener<AttackerData>(GALRANIA.Messages.GameEvents.PLAYER_DEAD, OnPlayerDeath);
        Messenger.RemoveListener(GALRANIA.Messages.GameEvents.PlayerSprintStart, OnPlayerSprintStart);
        Messenger.RemoveListener(GALRANIA.Messages.GameEvents.PlayerSprintEnd, OnPlayerSprintEnd);
        Messenger.RemoveListener(LoadEvents.PlayerPressedStart, OnPlayerPressStart);
        Messenger.RemoveListener(WorldEvents.BeginDimensionSwitch, OnBeginDimensionSwitch);
        Messenger.RemoveListener(WorldEvents.EndDimensionSwitch, OnEndDimensionSwitch);
        Messenger.RemoveListener(GameEvents.OnPlayerAnimationBegin, OnPlayerAnimationBegin);
        Messenger.RemoveListener(GameEvents.OnPlayerAnimationEnd, OnPlayerAnimationEnd);
        Messenger.RemoveListener<GALRANIA.Interactables.ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnScreenInteractBegin);
        Messenger.RemoveListener(GameEvents.OnInteractableZoomExitButton, OnScreenInteractEnd);
    }

    private void OnGameLoadComplete()
    {
        camera.allowHDR = true;
        // Goes through the baseFOV setter, so the settings FOV is applied with any sprint
        // increase.
        baseFOV = Engine.settings.videoSettings.fov;
        ToggleHighlight(Engine.settings.videoSettings.highlightOption);
    }

    private void OnPlayerPressStart()
    {
        camera.enabled = true;
        _audioListener.enabled = true;
    }

    public void SetViewDistance(float distance)
    {
        normalViewDist = distance;
        camera.farClipPlane = normalViewDist;
    }

    /// <summary>
    /// Disabling the culling camera as well makes everything within 1000 units render.
    /// </summary>
    public void SetDebugViewDistance()
    {
        camera.farClipPlane = 1000f;
        GetComponent<SECTR_CullingCamera>().enabled = false;
        debugViewEnabled = true;
    }

    public void DisableDebugView()
    {
        // Restores the distance last saved by Awake or SetViewDistance.
        camera.farClipPlane = normalViewDist;
        
        GetComponent<SECTR_CullingCamera>().enabled =  true;
        debugViewEnabled = false;

        
    }

    private void OnPlayerDeath(AttackerData attackerData)
    {
        // A culling mask of 0 renders no layers, so with Color clear flags the screen shows only
        // the background colour.
        camera.cullingMask = 0;
        camera.clearFlags = CameraClearFlags.Color;
        ToggleVolumetric(false);
    }

    public void ToggleHighlight(bool enable)
    {
        _highlightingRenderer.enabled = enable;
    }

    /// <summary>
    /// Eases the sprint increase back to 0 at the same rate it grows.
    /// </summary>
    private void OnPlayerSprintEnd()
    {
        if (currentFOVIncrease > 0)
        {
            KillSprintTween(false);
            
            // Duration is the remaining share of a full ramp: with increase 10 and time 0.75, an
            // increase of 4 takes 4 × 0.75 / 10 = 0.3 s to return to 0.
            var expectedSprintTime = currentFOVIncrease * sprintFOVTime;
            expectedSprintTime /= sprintFOVIncrease;
            
            sprintFovTween = DOTween.To(() => currentFOVIncrease, x => currentFOVIncrease = x, 0, expectedSprintTime);

        }
    }

    private void OnPlayerSprintStart()
    {
        if (currentFOVIncrease < sprintFOVIncrease)
        {
            // Stops a running tween without resetting the increase, so the new tween starts from
            // the current value.
            KillSprintTween(false);

            // Example: from an increase of 4 to 10 takes (10 − 4) × 0.75 / 10 = 0.45 s, so the FOV
            // changes at a constant rate.
            var expectedSprintTime = (sprintFOVIncrease - currentFOVIncrease) * sprintFOVTime;
            expectedSprintTime /= sprintFOVIncrease;
            
            sprintFovTween = DOTween.To(() => currentFOVIncrease, x => currentFOVIncrease = x, sprintFOVIncrease, expectedSprintTime);
        }
    }

    public void ShowLayer(string layerName)
    {
        // Sets the layer's bit in the culling mask; layer 8 is bit 1 << 8 = 256. HideLayer clears
        // the same bit with AND NOT.
        camera.cullingMask = camera.cullingMask | (1 << LayerMask.NameToLayer(layerName));
    }

    public void HideLayer(string layerName)
    {
        camera.cullingMask = camera.cullingMask & ~(1 << LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// The culling camera is off for the whole dimension switch, and debug view keeps its own
    /// setting.
    /// </summary>
    private void OnBeginDimensionSwitch()
    {
        if (!debugViewEnabled)
        {
            GetComponent<SECTR_CullingCamera>().enabled =  false;
        }
        
        
    }

    private void OnEndDimensionSwitch()
    {
        if (!debugViewEnabled)
        {
            GetComponent<SECTR_CullingCamera>().enabled =  true;
        }
    }

    public void ToggleSSS(bool enabled)
    {
    }

    public void ToggleVolumetric(bool enable)
    {
        _volumetricCamera.enabled = enable;
        _volumetricCameraEffect.enabled = enable;
    }
    
    private void OnPlayerAnimationBegin()
    {
        // Resetting the sprint increase puts the camera FOV back to base before the cutscene tween
        // starts.
        KillSprintTween(true);
        // Reaches the cutscene FOV over 0.5 s; the flag keeps a baseFOV change from breaking in.
        cutsceneTween = DOTween.To(() => currentFOV, x => currentFOV = x, cutsceneFOV, 0.5f);
        cutsceneActive = true;
    }
    
    private void OnPlayerAnimationEnd()
    {
        // Returns to the base FOV over 1 s; the sprint increase is not added back.
        cutsceneTween = DOTween.To(() => currentFOV, x => currentFOV = x, _baseFOV, 1f);
        cutsceneActive = false;
    }

    public void ZoomIn()
    {
        // Also runs while a zoom is in progress: a killed zoom tween never reaches OnComplete, so
        // zoomChanging stays true and a reverse call can still take over.
        if (!zoomedIn || zoomChanging)
        {
            KillZoomTween();
            KillSprintTween(true);
            zoomChanging = true;


            Debug.Log("Zooming to: " + (_baseFOV - _rightClickZoomFOVIncrease));
            // Targets base minus the zoom amount, for example 70 − 20 = 50, over 0.5 s, and also
            // clears any sprint increase.
            zoomTween = DOTween.To(() => currentFOV, x => currentFOV = x, _baseFOV - _rightClickZoomFOVIncrease, 0.5f).OnComplete(() =>
            {
                zoomedIn = true;
                zoomChanging = false;
            });
            

        }
    }

    public void ZoomOut()
    {
        // Unlike ZoomIn, zooming out keeps the sprint increase.
        if (zoomedIn || zoomChanging)
        {
            KillZoomTween();

            zoomChanging = true;

            zoomTween = DOTween.To(() => currentFOV, x => currentFOV = x, _baseFOV, 0.5f).OnComplete(() =>
            {
                zoomedIn = false;
                zoomChanging = false;
            });

        }
    }

    private void KillZoomTween()
    {
        if (zoomTween != null && !zoomTween.IsComplete())
        {
            // Kill(false) stops the tween where it is without jumping to the end, so its
            // OnComplete flag updates do not run.
            zoomTween.Kill(false);
        }
    }

    /// <summary>
    /// With true, the sprint increase is set to 0, which also snaps the camera FOV to base.
    /// </summary>
    private void KillSprintTween(bool resetFOVIncrease = false)
    {
        if (sprintFovTween != null && !sprintFovTween.IsComplete())
        {
            sprintFovTween.Kill(false);
        }

        if (resetFOVIncrease)
        {
            currentFOVIncrease = 0;
        }
        
    }

    /// <summary>
    /// Drops zoom and sprint state, then tweens to the zoomable FOV over 1 s; screenActive keeps
    /// baseFOV changes from interrupting it.
    /// </summary>
    private void OnScreenInteractBegin(GALRANIA.Interactables.ZoomableObject interactableScreen)
    {
        KillZoomTween();
        KillSprintTween(true);
        TweenFOV(_zoomableFOV, 1f);
        screenActive = true;
    }

    private void OnScreenInteractEnd()
    {
        // screenActive stays set and the exit-end broadcast waits until the FOV has come back to
        // base.
        TweenFOV(_baseFOV, 1f, OnScreenInteractTweenEnd);
    }

    private void OnScreenInteractTweenEnd()
    {
        Messenger.Broadcast(GameEvents.OnInteractableZoomExitEnd);
        screenActive = false;
    }

    /// <summary>
    /// speed is used as the tween duration in seconds. Only one FOV tween runs at a time.
    /// </summary>
    private void TweenFOV(float targetFOV, float speed = 0.5f, System.Action onComplete = null)
    {
        if (fovTween != null && fovTween.IsPlaying())
        {
            // A replaced tween is killed without completing, so its onComplete is never called.
            fovTween.Kill(false);
        }

        fovTween = DOTween.To(() => currentFOV, x => currentFOV = x, targetFOV, speed).OnComplete(() =>
        {   
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    private void SetFOV()
    {
        // While a cutscene or screen tween owns the FOV, the new base takes effect only when that
        // sequence tweens back to it.
        if (cutsceneActive || screenActive)
        {
            return;
        }
        
        currentFOV = _baseFOV + _currentFOVIncrease;
    }
}
