using System.Collections.Generic;
using GALRANIA.Interactables;
using GALRANIA.Messages;
using GALRANIA.Movement;
using HighlightingSystem;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>
/// Aiming at objects and interacting with them: the player's interaction handler picks its target through the
/// target finder's rays and routes the Interact button to a click, a drag or a zoom.
/// </summary>
public class InteractionTests : GameTest
{
    private readonly InteractionHandler handler;
    private readonly Transform eye;
    private readonly List<string> broadcasts = new List<string>();

    public InteractionTests()
    {
        SetGameState(GameState.active);
        Player player = PlayerTests.NewPlayer();

        // The player's view: a camera at eye height looking along +z, with the target finder and the handler.
        var view = new GameObject("PlayerView");
        view.SetActive(false);
        view.transform.SetParent(player.transform);
        view.transform.position = new Vector3(0f, 1.6f, 0f);
        eye = view.transform;
        var camera = view.AddComponent<Camera>();
        var finder = view.AddComponent<TargetFinder>();
        Set(finder, "_playerCamera", camera);
        Set(finder, "_interactionLayer", (LayerMask)LayerMask.GetMask(InteractableObject.MAIN_INTERACTABLE_LAYER, InteractableObject.NO_COLLISION_INTERACTABLE_LAYER));
        Set(finder, "_checkRaycastLayers", (LayerMask)Physics.DefaultRaycastLayers);
        handler = Set(view.AddComponent<InteractionHandler>(), "targetFinder", finder);
        handler.playerCam = player.PlayerCamera;
        Set(player.PlayerCamera, "_camera", camera);
        Set(player, "_interactionHandler", handler);
        view.SetActive(true);

        var input = new GameObject("InputController").AddComponent<InputController>();
        input.mouseLook = new MouseLook();
        Messenger.Broadcast(LoadEvents.GameLoadComplete);

        Messenger.AddListener(GameEvents.OnInteractableDragBegin, () => broadcasts.Add("drag begin"));
        Messenger.AddListener(GameEvents.OnInteractableDragEnd, () => broadcasts.Add("drag end"));
        Messenger.AddListener<ZoomableObject>(GameEvents.OnInteractableZoomBegin, screen => broadcasts.Add("zoom " + screen.name));
        Messenger.AddListener(GameEvents.OnInteractableZoomExitButton, () => broadcasts.Add("zoom exit"));
    }

    /// <summary>An interactable as a room prefab holds it: a box collider on the object, 1.5 m ahead of the eye.</summary>
    private T Place<T>(string name, float ahead = 1.5f, System.Action<T> setup = null) where T : InteractableObject
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = new Vector3(0f, 1.6f, ahead);
        go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
        T interactable = go.AddComponent<T>();
        setup?.Invoke(interactable);
        go.SetActive(true);
        return interactable;
    }

    /// <summary>A button that counts how often the view takes it as its target.</summary>
    private class CountingButton : ClickableObject
    {
        public int targeted;

        public override void OnTarget()
        {
            targeted++;
            base.OnTarget();
        }
    }

    [Fact]
    public void LookingAtAClickableTargetsAndHighlightsItAndInteractClicksIt()
    {
        int clicks = 0;
        var button = Place<CountingButton>("Button");
        button.onClick += () => clicks++;

        Assert.True(UnityPlayer.StepUntil(() => handler.hasTarget, 20));
        Assert.NotNull(button.GetComponent<Highlighter>());
        Assert.Equal(LayerMask.NameToLayer("InteractableObject"), button.gameObject.layer);

        Press("Interact");
        Assert.Equal(1, clicks);

        // Turned 12 degrees, the centre ray passes it and only the wider box sweep finds it: it is
        // targeted once more, not dropped and retargeted at every pick.
        eye.rotation = Quaternion.Euler(0f, 12f, 0f);
        UnityPlayer.Step(20);
        Assert.True(handler.hasTarget);
        Assert.Equal(2, button.targeted);

        // Turning away loses the target, and its highlight goes once the fade is over.
        eye.rotation = Quaternion.Euler(0f, 90f, 0f);
        Assert.True(UnityPlayer.StepUntil(() => !handler.hasTarget, 20));
        UnityPlayer.Step(15);
        Assert.Null(button.GetComponent<Highlighter>());
        Press("Interact");
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void InteractDragsADraggableAndZoomsIntoAScreenUntilItsExitButton()
    {
        var knob = Place<SCP914Knob>("Knob");
        var knobTransform = new GameObject("KnobModel").transform;
        Set(knob, "_knob", knobTransform);
        foreach (string part in new[] { "_sun", "_carrier", "_ring" })
        {
            Set(knob, part, new GameObject(part).transform);
        }
        Set(knob, "_planets", new Transform[0]);
        Assert.True(UnityPlayer.StepUntil(() => handler.hasTarget, 20));

        Rewired.Player keys = ReInput.players.GetPlayer(0);
        keys.SetAxis("Look Horizontal", 20f);
        keys.SetButton("Interact", true);
        UnityPlayer.Step(); // pressed: the drag begins
        Assert.True(handler.isDragging);
        UnityPlayer.Step(); // held: the look delta turns the knob instead of the view
        keys.SetAxis("Look Horizontal", 0f);
        keys.SetButton("Interact", false);
        UnityPlayer.Step();
        Assert.False(handler.isDragging);
        Assert.Equal(10f, knob.currentAngle, 3);

        Object.DestroyImmediate(knob.gameObject);
        var screen = Place<ZoomableObject>("Screen", 1f);
        Assert.True(UnityPlayer.StepUntil(() => screen.GetComponent<Highlighter>() != null, 20));
        Press("Interact");
        Assert.True(handler.interactingWithScreen);
        Assert.False(handler.hasTarget);
        keys.SetButton("Exit screen", true);
        UnityPlayer.Step();
        keys.SetButton("Exit screen", false);
        Assert.False(handler.interactingWithScreen);

        Assert.Equal(new[] { "drag begin", "drag end", "zoom Screen", "zoom exit" }, broadcasts);
    }

    [Fact]
    public void ALeverSwingsOncePerClickAndKeepsItsNoCollisionLayerWhenReenabled()
    {
        var toggles = new List<LeverState>();
        var lever = Place<Lever>("Lever", 1.5f, l =>
        {
            Set(l, "_handle", new GameObject("Handle").transform);
            Set(l, "_sound", new GALRANIA.Audio.SoundEventData());
            Set(l, "_disableCollisionWithPlayer", true);
        });
        lever.onLeverToggled += toggles.Add;
        int noCollision = LayerMask.NameToLayer(InteractableObject.NO_COLLISION_INTERACTABLE_LAYER);
        Assert.Equal(noCollision, lever.gameObject.layer);

        lever.DisableInteraction();
        Assert.False(UnityPlayer.StepUntil(() => handler.hasTarget, 10));
        lever.EnableInteraction();
        Assert.Equal(noCollision, lever.gameObject.layer);
        Assert.True(UnityPlayer.StepUntil(() => handler.hasTarget, 20));

        Press("Interact");
        Press("Interact"); // mid-swing: refused
        UnityPlayer.Step(30); // the 0.5 s swing is over
        Press("Interact");
        Assert.Equal(new List<LeverState> { LeverState.closed, LeverState.open }, toggles);
    }
}
