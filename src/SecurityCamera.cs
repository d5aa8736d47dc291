using System.Collections.Generic;
using UnityEngine;
using MEC;
using GALRANIA;
using DG.Tweening;
using GALRANIA.Streaming;
using GALRANIA.Audio;
using GALRANIA.Messages;

public class SecurityCamera : SimpleStreamableObject
{
    [SerializeField]
    private bool enableCameraRendering = true;

    private RenderTexture renderTexture;
    public Camera securityCamera;

    [SerializeField]
    private SECTR_CullingCamera _cullingCamera;

    [SerializeField]
    private HxVolumetricCamera _hxCamera;
    [SerializeField]
    private HxVolumetricImageEffect _hxEffect;

    [SerializeField]
    private Transform rotateTransform;
    [SerializeField]
    private SoundEventData movementSound;

    private bool renderingInitialized;
    private bool initializedAfterGameStart;
    public bool staticCamera;

    private Quaternion startRotation;
    public int rotationAmount = 15;

    private Vector3 leftRotationBound;
    private Vector3 rightRotationBound;

    private Tween moveTween;

    private bool gameLoaded; 

    private CoroutineHandle moveRoutine;
    public CameraRenderBegin onCameraRenderBegin;

    private void OnCanSeeLayer(string layer)
    {
        ShowLayer(layer);
    }

    private void OnCantSeeLayer(string layer)
    {
        HideLayer(layer);
    }

    public void ShowLayer(string layerName)
    {
        // If NameToLayer finds no layer it returns -1, and the shift then sets the bit for layer
        // 31 rather than doing nothing.
        securityCamera.cullingMask |= (1 << LayerMask.NameToLayer(layerName));
    }

    public void HideLayer(string layerName)
    {
        securityCamera.cullingMask &= ~(1 << LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    ///  Applies a new renderBuffer to a material, or create one if this camera doesn't have one.
    /// </summary>
    public Material GetCameraBuffer(Material renderMaterial)
    {
        // The texture is created lazily, so a screen may ask for the buffer before _SetupRendering
        // has run. Both paths share one texture.
        if (renderTexture == null)
            CreateTexture();

        renderMaterial.mainTexture = renderTexture;

        //Set emission map as well
        renderMaterial.SetTexture("_EmissionMap", renderTexture);

        return renderMaterial;
    }

    /// <summary>
    /// This loops until its handle is stopped in OnStreamableDisable. Each half is a 4 second sweep
    /// followed by a 1.5 second pause, so one full cycle takes 11 seconds.
    /// </summary>
    private IEnumerator<float> _MoveCamera()
    {
        while (true)
        {
            moveTween = rotateTransform.DORotate(leftRotationBound, 4f);
            movementSound.Play(gameObject, true);
            yield return Timing.WaitUntilDone(moveTween.WaitForCompletion());
            yield return Timing.WaitForSeconds(1.5f);

            moveTween = rotateTransform.DORotate(rightRotationBound, 4f);
            movementSound.Play(gameObject, true);
            yield return Timing.WaitUntilDone(moveTween.WaitForCompletion());
            yield return Timing.WaitForSeconds(1.5f);
        }
    }

    /// <summary>
    /// This can run either straight from OnChunkLoaded or later from the MapLoadComplete message,
    /// so it must not assume which one called it.
    /// </summary>
    private void OnMapLoadComplete()
    {
        if (!gameLoaded)
            startRotation = rotateTransform.rotation;
        Vector3 startRotationEulers = startRotation.eulerAngles;

        // The bounds are absolute eulers around the rotation at load time. With y at 90 and
        // rotationAmount at 15, the camera sweeps between 75 and 105.
        leftRotationBound = new Vector3(startRotationEulers.x, startRotationEulers.y - rotationAmount, startRotationEulers.z);
        rightRotationBound = new Vector3(startRotationEulers.x, startRotationEulers.y + rotationAmount, startRotationEulers.z);

        if (!staticCamera)
            moveRoutine = Timing.RunCoroutine(_MoveCamera());

        gameLoaded = true;
    }

    /// <summary>
    /// Streamed cameras have to start disabled. They are switched on only through
    /// EnableCameraRendering once rendering is set up.
    /// </summary>
    public override void OnStreamableEnable(IStreamableParent parent)
    {
        if (securityCamera != null)
        {
            if (securityCamera.enabled)
            {
                Debug.LogError("SecurityCamera: Streamed camera began enabled, this will cause lag.");
                securityCamera.enabled = false;
            }
        }

        if (_cullingCamera != null)
        {
            if (_cullingCamera.enabled)
            {
                Debug.LogError("SecurityCamera: Streamed culling camera began enabled, this will cause lag.");
                _cullingCamera.enabled = false;
            }
        }
    }

    /// <summary>
    /// If the game is already running, MapLoadComplete has passed and will not fire again, so the
    /// setup runs at once. The flag set here tells OnStreamableDisable that no listener was added.
    /// </summary>
    public override void OnChunkLoaded()
    {
        if (enableCameraRendering)
            setupRoutine = Timing.RunCoroutine(_SetupRendering());

        if (Engine.GameInProgress)
        {
            initializedAfterGameStart = true;
            OnMapLoadComplete();
        }
        else
        {
            Messenger.AddListener(LoadEvents.MapLoadComplete, OnMapLoadComplete);
        }
    }

    private CoroutineHandle setupRoutine;
    /// <summary>
    /// The listeners are registered only after the waits, which is why OnStreamableDisable removes
    /// them only when renderingInitialized is true.
    /// </summary>
    private IEnumerator<float> _SetupRendering()
    {
        //Yikes, nasty hack. But I don't think we can tell when the visuals are finished loading in this building,
        yield return Timing.WaitForSeconds(1);

        if (renderTexture == null)
            CreateTexture();

        yield return Timing.WaitForSeconds(.25f);

        securityCamera.targetTexture = renderTexture;

        Messenger.AddListener<string>(GameEvents.PlayerCanSeeLayer, OnCanSeeLayer);
        Messenger.AddListener<string>(GameEvents.PlayerCantSeeLayer, OnCantSeeLayer);
        Messenger.AddListener(SystemEvents.VolumetricOptionChanged, OnHxChange);

        // Hide the Note Layer
        HideLayer("178");

        ToggleHX();

        renderingInitialized = true;

        if (onCameraRenderBegin != null)
            onCameraRenderBegin();
    }

    private void CreateTexture()
    {
        // Each camera renders at 256x256 with a 24-bit depth buffer.
        renderTexture = new RenderTexture(256, 256, 24);
        renderTexture.Create();
    }

    public override void OnStreamableDisable()
    {
        // renderTexture is destroyed here but not set to null. CreateTexture only runs when the
        // field is null, so it will not be rebuilt if the chunk is enabled again.
        if (enableCameraRendering && renderingInitialized)
        {
            Messenger.RemoveListener<string>(GameEvents.PlayerCanSeeLayer, OnCanSeeLayer);
            Messenger.RemoveListener<string>(GameEvents.PlayerCantSeeLayer, OnCantSeeLayer);
            Messenger.RemoveListener(SystemEvents.VolumetricOptionChanged, OnHxChange);

            Destroy(renderTexture);
        }
        
        if(!initializedAfterGameStart)
            Messenger.RemoveListener(LoadEvents.MapLoadComplete, OnMapLoadComplete);

        // Stopping the routines that were never started is expected here, because moveRoutine does
        // not run for static cameras.
        moveRoutine.IsRunning = false;
        setupRoutine.IsRunning = false;

        if (moveTween != null)
            moveTween.Kill();
    }

    private void ToggleHX()
    {
        // Only _hxEffect is checked, so _hxCamera must be assigned whenever _hxEffect is.
        if (_hxEffect == null)
            return;

        bool valid = Engine.settings.videoSettings.volumetricLighting;

        _hxEffect.enabled = valid;
        _hxCamera.enabled = valid;
    }

    private void OnHxChange()
    {
        ToggleHX();
    }

    #region Camera Rendering Helpers
    /// <summary>
    /// Enables the camera(s) that provide video feed to this object if they have been set up (streamed in and enabled.)
    /// </summary>
    public void EnableCameraRendering()
    {
        // Before setup has finished, calls to this do nothing, so the camera stays off until its
        // texture is bound.
        if (enableCameraRendering && renderingInitialized)
        {
            securityCamera.enabled = true;

            if (_cullingCamera != null)
                _cullingCamera.enabled = true;
        }
    }

    /// <summary>
    /// Disables the camera(s) that provide video feed to this object if they have been set up.
    /// 
    /// Either the frustum or security cameras might render odd blind spots that the player will be able to see when this object (a TV or computer screen) is animated.
    /// Therefore we need these cameras to only render when the player is looking directly at the screen to disguise this effect
    /// </summary>
    public void DisableCameraRendering()
    {
        if (enableCameraRendering && renderingInitialized)
        {
            securityCamera.enabled = false;

            if (_cullingCamera != null)
                _cullingCamera.enabled = false;
        }
    }
    #endregion
}
