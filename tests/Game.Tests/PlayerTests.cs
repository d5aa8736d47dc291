/*
 * Exercises the player during active play. Each test builds one through NewPlayer and may add
 * hazards, a stain, input or a camera. It then advances frames with UnityPlayer.Step and asserts
 * on health, position, speeds, stats and broadcasts. Fifty steps make one second of game time,
 * which is how the frame counts below become seconds. Input is set on Rewired player 0 and read
 * through an InputController, and Record fills the per-test broadcasts list with event names in
 * the order they fire.
 */
using System.Collections.Generic;
using GALRANIA.Animations;
using GALRANIA.Audio;
using GALRANIA.Interactables;
using GALRANIA.LookObjects;
using GALRANIA.Messages;
using GALRANIA.Movement;
using GALRANIA.Timers;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>
/// The player during play: health and hazards, moving with sprint stamina and crouch, and the stats
/// that set the speeds.
/// </summary>
public class PlayerTests : GameTest
{
    /// <summary>
    /// A new list for each test, since xUnit builds a new instance per test; Record appends to it.
    /// </summary>
    private readonly List<string> broadcasts = new List<string>();

    public PlayerTests()
    {
        SetGameState(GameState.active);
    }

    /// <summary>
    /// The game's services that the player uses, and the player prefab: a capsule on the Player layer
    /// standing on a floor, with its stats, mover, blink and (inactive, as only their fields are read
    /// here) rig, camera and interaction handler; addParts adds more before the prefab wakes.
    /// </summary>
    internal static Player NewPlayer(System.Action<GameObject> addParts = null)
    {
        var services = new GameObject("Services");
        GameServices.timerController = services.AddComponent<TimerController>();
        GameServices.lookObjectController = services.AddComponent<LookObjectController>();
        var floor = new GameObject("Floor").AddComponent<BoxCollider>();
        // The 1 m thick floor centred at y -0.5 puts its top at y 0, under the player placed at y
        // 1.
        floor.size = new Vector3(100f, 1f, 100f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);

        var database = ScriptableObject.CreateInstance<PlayerStatDatabase>();
        var stats = new List<PlayerStat>();
        // These bases drive the expected numbers: walk 3 and sprint 6 are the speeds, BlinkTimer 8
        // is the blink interval and EyesClosedDuration 0.2 is the length of a blink.
        var bases = new[] { ("WalkSpeed", 3f), ("SprintSpeed", 6f), ("SprintRegenSpeed", 1f), ("BlinkTimer", 8f), ("EyesClosedDuration", 0.2f) };
        foreach ((string name, float baseStat) in bases)
        {
            stats.Add(Set(Set(ScriptableObject.CreateInstance<PlayerStat>(), "_statName", name), "baseStat", baseStat));
        }
        Set(database, "playerStats", stats);

        var playerObject = new GameObject("Player");
        // Left inactive until every field is set and addParts has run, so the player's components
        // wake fully wired.
        playerObject.SetActive(false);
        playerObject.layer = LayerMask.NameToLayer("Player");
        playerObject.transform.position = new Vector3(0f, 1f, 0f);
        playerObject.AddComponent<CharacterController>();
        var rig = new GameObject("Rig");
        rig.SetActive(false);
        rig.transform.SetParent(playerObject.transform);
        var player = playerObject.AddComponent<Player>();
        Set(player, "_playerStats", Set(playerObject.AddComponent<PlayerStats>(), "_statDatabase", database));
        Set(player, "_playerAnimator", Set(rig.AddComponent<PlayerAnimator>(), "_cameraBone", rig.transform));
        Set(player, "_interactionHandler", rig.AddComponent<InteractionHandler>());
        Set(player, "playerCamera", rig.AddComponent<PlayerCamera>());
        var blink = playerObject.AddComponent<PlayerBlink>();
        Set(blink, "_playerStats", player.playerStats);
        Set(blink, "_blinkHeartbeatLoop", new SoundEventData());
        Set(player, "_playerBlink", blink);
        playerObject.AddComponent<CharacterMover>();
        addParts?.Invoke(playerObject);
        playerObject.SetActive(true);
        Engine.player = player;
        return player;
    }

    private void Record(params string[] events)
    {
        foreach (string name in events)
        {
            // Each listener captures its own event name, so broadcasts records names in firing
            // order.
            Messenger.AddListener(name, () => broadcasts.Add(name));
        }
    }

    [Fact]
    public void DamageAndHealingChangeHealthAndDeathIsBroadcast()
    {
        Player player = NewPlayer();
        var changes = new List<HealthChangeEvent>();
        AttackerData killer = null;
        var attacker = new AttackerData();
        Messenger.AddListener<HealthChangeEvent>(GameEvents.PlayerHealthChanged, changes.Add);
        Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, data => killer = data);

        // Attack 30 takes health from 100 to 70, and Heal 50 stops at the cap of 100 while its
        // event still reports 50. BuffHealth 20 raises the max to 120 without a health event,
        // which is why four calls give three changes. Heal 10 then brings health to 110.
        player.Attack(30f, attacker);
        player.Heal(50f);
        player.BuffHealth(20f);
        player.Heal(10f);
        Assert.Equal(new[] { 70f, 100f, 110f }, changes.ConvertAll(c => c.health));
        Assert.Equal(new[] { -30f, 50f, 10f }, changes.ConvertAll(c => c.changeInHealth));
        Assert.Equal(120f, player.maxHealth);
        Assert.Null(killer);

        // 150 exceeds the remaining 110, so the player dies; the death event carries the same
        // attacker object, and further attacks are refused.
        player.Attack(150f, attacker);

        Assert.True(player.IsDead);
        Assert.Same(attacker, killer);
        Assert.False(player.CanBeAttacked);
    }

    [Fact]
    public void GodModeBlocksDamageAndLoweringMaxHealthClampsHealth()
    {
        Player player = NewPlayer();
        bool died = false;
        Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, data => died = true);

        // With godMode on, neither a 500 hit nor InstaKill moves health off 100.
        player.godMode = true;
        player.Attack(500f, null);
        player.InstaKill(null);
        Assert.Equal(100f, player.health);

        player.godMode = false;
        // Cutting the max from 100 to 60 pulls health down to 60 without a death.
        player.NerfHealth(40f);
        Assert.Equal(60f, player.maxHealth);
        Assert.Equal(60f, player.health);
        Assert.False(died);

        player.InstaKill(null);
        Assert.True(died);
        Assert.Equal(0f, player.health);
    }

    [Fact]
    public void AHazardDamagesThePlayerWhileInsideAndBrieflyAfterLeaving()
    {
        Player player = NewPlayer();
        NewGasHazard();
        UnityPlayer.Step(5);
        Assert.Equal(100f, player.health);

        // The gas box spans x 8 to 12, so x 10 is inside. One second at 5 per 0.1 s is about ten
        // hits, or 50 damage, leaving roughly 50.
        player.transform.position = new Vector3(10f, 1f, 0f);
        UnityPlayer.Step(50);
        Assert.InRange(player.health, 45f, 60f);

        // At x -10 the player is outside, yet damage goes on for 0.3 s, about three more hits; the
        // following second then changes nothing.
        player.transform.position = new Vector3(-10f, 1f, 0f);
        UnityPlayer.Step(50);
        float afterLeaving = player.health;
        UnityPlayer.Step(50);

        Assert.InRange(afterLeaving, 35f, 55f);
        Assert.Equal(afterLeaving, player.health);
    }

    [Fact]
    public void AHazardWhoseTriggerWasAskedForThePlayerStillDamagesThemWhileInside()
    {
        Player player = NewPlayer();
        InstanceEventTrigger trigger = NewGasHazard();
        UnityPlayer.Step(5);
        Assert.False(trigger.PlayerInCollider()); // as an area sound sharing the trigger asks

        player.transform.position = new Vector3(10f, 1f, 0f);
        UnityPlayer.Step(50);
        Assert.InRange(player.health, 45f, 60f); // hit every 0.1 s for the whole second
    }

    /// <summary>
    /// An inactive object at (10, 1, 0) whose box of the given size notices the player.
    /// </summary>
    private static InstanceEventTrigger NewPlayerTrigger(string name, float size)
    {
        var triggerObject = new GameObject(name);
        // Inactive so callers can add components before the trigger wakes; only the Player layer
        // that NewPlayer assigns is noticed.
        triggerObject.SetActive(false);
        triggerObject.transform.position = new Vector3(10f, 1f, 0f);
        triggerObject.AddComponent<BoxCollider>().size = new Vector3(size, size, size);
        var trigger = triggerObject.AddComponent<InstanceEventTrigger>();
        trigger.triggerLayers = LayerMask.GetMask("Player");
        return trigger;
    }

    /// <summary>
    /// A 4 m gas cloud, active, that deals 5 every 0.1 s while the player is inside and for 0.3 s after.
    /// </summary>
    private static InstanceEventTrigger NewGasHazard()
    {
        InstanceEventTrigger trigger = NewPlayerTrigger("Gas", 4f);
        var hazard = trigger.gameObject.AddComponent<DamageWhileInTrigger>();
        // Equal minimum and maximum fix each hit at 5 and the interval at 0.1 s.
        Set(hazard, "_minDamage", 5f);
        Set(hazard, "_maxDamage", 5f);
        Set(hazard, "_minDamageInterval", 0.1f);
        Set(hazard, "_maxDamageInterval", 0.1f);
        Set(hazard, "_persistsAfterLeaving", 0.3f);
        trigger.gameObject.SetActive(true);
        return trigger;
    }

    [Fact]
    public void SprintRunsOnStaminaUntilExhaustedAndRestRestoresIt()
    {
        Player player = NewPlayer();
        var input = new GameObject("InputController").AddComponent<InputController>();
        input.mouseLook = new MouseLook();
        Record(GameEvents.PlayerSprintStart, GameEvents.PlayerSprintEnd);
        // Sent before stepping in every test here that drives input.
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        Rewired.Player keys = ReInput.players.GetPlayer(0);
        UnityPlayer.Step();

        keys.SetAxis("Move Vertical", 1f);
        keys.SetButton("Sprint", true);
        // After one second of sprinting the timer is near 5, and the player is past the 3 m a walk
        // would cover.
        UnityPlayer.Step(50);
        Assert.True(player.Mover.IsRunning);
        Assert.InRange(player.sprintTimer, 4.9f, 5.1f);
        Assert.True(player.transform.position.z > 3f);

        // Six more seconds drain the stamina: running stops, CanRun turns false, and start and end
        // were each broadcast once.
        UnityPlayer.Step(300);
        Assert.False(player.CanRun);
        Assert.False(player.Mover.IsRunning);
        Assert.Equal(new[] { GameEvents.PlayerSprintStart, GameEvents.PlayerSprintEnd }, broadcasts);
        float walked = player.transform.position.z;
        UnityPlayer.Step(50);
        Assert.InRange(player.transform.position.z - walked, 2.9f, 3.1f); // walk speed for one second

        // With sprint released, 1.2 s of rest restores enough stamina to run again.
        keys.SetButton("Sprint", false);
        UnityPlayer.Step(60);
        Assert.True(player.CanRun);
        Assert.True(player.sprintTimer > 0f);
    }

    [Fact]
    public void CrouchingSlowsToCrouchSpeedAndRulesOutSprint()
    {
        Player player = NewPlayer();
        var input = new GameObject("InputController").AddComponent<InputController>();
        input.mouseLook = new MouseLook();
        Record(GameEvents.PlayerStanceChanged, GameEvents.PlayerSprintStart);
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        Rewired.Player keys = ReInput.players.GetPlayer(0);
        // Crouch is pressed for one frame and released, and the player stays crouched afterwards.
        keys.SetButton("Crouch", true);
        UnityPlayer.Step();
        keys.SetButton("Crouch", false);

        keys.SetAxis("Move Vertical", 1f);
        keys.SetButton("Sprint", true);
        // Two seconds let the stance settle; the measured second then covers about 1.5 m, half the
        // walk speed of 3.
        UnityPlayer.Step(100);
        float start = player.transform.position.z;
        UnityPlayer.Step(50);

        Assert.True(player.Mover.isCrouching);
        Assert.False(player.Mover.IsRunning);
        Assert.InRange(player.transform.position.z - start, 1.4f, 1.6f);
        // Sprint was held throughout, yet the stamina never drained and no sprint start was
        // broadcast.
        Assert.Equal(player.maxSprintTime, player.sprintTimer);
        Assert.Equal(new[] { GameEvents.PlayerStanceChanged }, broadcasts);
        Assert.Equal(0.5f, player.Mover.Height, 2);
    }

    [Fact]
    public void LookTurnsThePlayerAndTheWalkBobsTheHeadPassesMovingObjectsAndZoomNarrowsTheView()
    {
        HeadBobCamera bob = null;
        Player player = NewPlayer(p =>
        {
            var head = new GameObject("Head");
            head.transform.SetParent(p.transform);
            head.transform.localPosition = new Vector3(0f, 0.6f, 0f);
            bob = head.AddComponent<HeadBobCamera>();
            bob.restPosition = head.transform.localPosition;
            // The mover ignores the InteractableObject layer, so the door beside the head does not
            // block the walk.
            Set(p.GetComponent<CharacterMover>(), "_ignoreColliderMask", (LayerMask)LayerMask.GetMask("InteractableObject"));
        });
        var door = new GameObject("DoorLeaf"); // swung against the head, on the layer the mover passes through
        door.layer = LayerMask.NameToLayer("InteractableObject");
        door.transform.position = new Vector3(0.75f, 1.8f, 0f);
        // The box spans x 0.5 to 1.0 and y 1.4 to 2.2, across the head's path at y 1.6 once the
        // player faces +x.
        door.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.8f, 2f);
        var view = player.PlayerCamera.gameObject.AddComponent<Camera>();
        Set(player.PlayerCamera, "_camera", view);
        player.PlayerCamera.baseFOV = 70f;
        var input = new GameObject("InputController").AddComponent<InputController>();
        input.mouseLook = new MouseLook();
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        Rewired.Player keys = ReInput.players.GetPlayer(0);

        keys.SetAxis("Look Horizontal", 45f, ControllerType.Mouse); // 9 degrees a frame at sensitivity 2
        keys.SetAxis("Look Vertical", 100f, ControllerType.Mouse);
        // Ten frames of 9 degrees turn the player to 90, so forward now runs along +x.
        UnityPlayer.Step(10);
        keys.SetAxis("Look Horizontal", 0f, ControllerType.Mouse);
        keys.SetAxis("Look Vertical", 0f, ControllerType.Mouse);
        keys.SetAxis("Move Vertical", 1f);
        keys.SetButton("Zoom", true);
        UnityPlayer.Step(50);

        // Yaw 90 sends the walk along x while z stays at 0, and zoom narrows the 70 base view to
        // 50.
        Assert.Equal(90f, player.transform.eulerAngles.y, 2);
        Assert.Equal(270f, player.playerAnimator.cameraBone.localEulerAngles.x, 1); // pitch stops at straight up
        Assert.True(player.transform.position.x > 2.5f);
        Assert.Equal(0f, player.transform.position.z, 2);
        Assert.Equal(50f, view.fieldOfView, 2);
        Assert.InRange(bob.transform.localPosition.x, 0.04f, 0.05f); // swayed to the side
        keys.SetButton("Zoom", false);
        keys.SetAxis("Move Vertical", 0f);
        // After release, 0.6 s returns the view to 70 and the head to its rest position.
        UnityPlayer.Step(30);
        Assert.Equal(70f, view.fieldOfView, 2);
        Assert.Equal(0f, (bob.transform.localPosition - bob.restPosition).magnitude, 3);
    }

    [Fact]
    public void StatModifiersSetTheSpeedsAndBroadcastTheChange()
    {
        Player player = NewPlayer();
        var changed = new List<string>();
        Messenger.AddListener<PlayerStat>(GameEvents.PlayerStatChanged, stat => changed.Add(stat.statName + "=" + stat.amount));
        UnityPlayer.Step();
        Assert.Equal((3f, 8f), (player.playerStats.GetStat("WalkSpeed"), player.playerStats.GetStat("BlinkTimer"))); // the bases, before any modifier

        var plusTwo = new FloatModifier(2f, ModifierType.add);
        // The add applies before the multiply: (3 + 2) × 2 = 10, and the mover's walk speed
        // follows the stat.
        player.playerStats.AddStatModifier("WalkSpeed", plusTwo);
        player.playerStats.AddStatModifier("WalkSpeed", new FloatModifier(2f, ModifierType.multiply, "coffee"));
        Assert.Equal(10f, player.playerStats.GetStat("WalkSpeed"));
        Assert.Equal(10f, player.Mover.walkSpeed);

        // Without the +2 only the ×2 remains: 3 × 2 = 6.
        player.playerStats.RemoveStatModifier("WalkSpeed", plusTwo);
        Assert.Equal(6f, player.Mover.walkSpeed);
        player.playerStats.AddStatModifier("SprintSpeed", new FloatModifier(2f, ModifierType.divide));
        Assert.Equal(3f, player.Mover.runSpeed);
        Assert.False(player.CanRun); // a run speed below 4 rules sprint out
        // 6 / 2 × 2 = 6 brings the run speed back above the threshold.
        player.playerStats.AddStatModifier("SprintSpeed", new FloatModifier(2f, ModifierType.multiply));

        Assert.Equal(6f, player.Mover.runSpeed);
        Assert.True(player.CanRun);
        // Each add or remove broadcasts the stat with its new amount.
        Assert.Equal(new[] { "WalkSpeed=5", "WalkSpeed=10", "WalkSpeed=6", "SprintSpeed=3", "SprintSpeed=6" }, changed);
    }

    [Fact]
    public void SCP106sStainSlowsThePlayerInsideItUntilItDecaysAway()
    {
        Player player = NewPlayer();
        InstanceEventTrigger notifier = NewPlayerTrigger("SCP106Decal", 2f);
        GameObject stainObject = notifier.gameObject;
        var stain = Set(stainObject.AddComponent<SCP106Decal>(), "playerNotifier", notifier);
        Set(stain, "_growTimeSeconds", 0.3f);
        Set(stain, "_decayTimeMinutes", 0.01f); // 0.6 s
        Set(stain, "walkStatModifier", new FloatModifier(2f, ModifierType.divide));
        Set(stain, "sprintStatModifier", new FloatModifier(2f, ModifierType.divide));
        stainObject.SetActive(true);
        UnityPlayer.Step(5);

        player.transform.position = new Vector3(10f, 1f, 0f);
        // Both halving modifiers apply once the player is inside the 2 m box at x 10.
        UnityPlayer.Step(5);
        Assert.Equal((1.5f, 3f), (player.Mover.walkSpeed, player.Mover.runSpeed));

        // Within 200 frames (4 s) the stain grows, decays and is destroyed, which Unity's null
        // comparison reports; its modifiers leave with it, restoring 3 and 6.
        Assert.True(UnityPlayer.StepUntil(() => stainObject == null, 200));
        UnityPlayer.Step(5);
        Assert.Equal((3f, 6f), (player.Mover.walkSpeed, player.Mover.runSpeed));
    }

    [Fact]
    public void AModifierWithAKnownIdIsIgnoredUnlessItOverrides()
    {
        Player player = NewPlayer();
        UnityPlayer.Step();
        var first = new FloatModifier(3f, ModifierType.add, "candy");
        player.playerStats.AddStatModifier("WalkSpeed", first);

        // Same id without override: the +5 is ignored, and 3 + 3 = 6 stands.
        player.playerStats.AddStatModifier("WalkSpeed", new FloatModifier(5f, ModifierType.add, "candy"));
        Assert.Equal(6f, player.playerStats.GetStat("WalkSpeed"));

        // Overriding replaces the +3 with ×3: 3 × 3 = 9.
        player.playerStats.AddStatModifier("WalkSpeed", Set(new FloatModifier(3f, ModifierType.multiply, "candy"), "_overrideExistingModifiers", true));
        Assert.Equal(9f, player.playerStats.GetStat("WalkSpeed"));

        first.amount = 10f; // the replaced modifier no longer counts
        Assert.Equal(9f, player.playerStats.GetStat("WalkSpeed"));
    }

    [Fact]
    public void SpottingSCP173RunsTheBlinkCycleUntilItIsForgotten()
    {
        Player player = NewPlayer();
        Set(player.playerBlink, "_blinkSystemDuration", 10f);
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        Record(GameEvents.BlinkSystemActive, GameEvents.PLAYER_BLINKED, GameEvents.PLAYER_OPENED_EYES, GameEvents.BlinkSystemDisabled);
        UnityPlayer.Step();

        Messenger.Broadcast(SCPEvents.SCP173SpottedByPlayer);
        // 395 steps is 7.9 s after the sighting: the system is active, the eyes are open, and the
        // interval is 8 from the BlinkTimer stat.
        UnityPlayer.Step(395);
        Assert.True(player.playerBlink.blinkSystemActive);
        Assert.False(player.IsBlinking);
        Assert.Equal(8f, player.playerBlink.blinkFrequency);
        // At 8.1 s the eyes are shut; by 8.3 s, past the 0.2 s shut time, they are open again.
        UnityPlayer.Step(10);
        Assert.True(player.IsBlinking);
        UnityPlayer.Step(10);
        Assert.False(player.IsBlinking);

        // The expected trace has two blinks before the system turns off, at about 20 s of game
        // time.
        Assert.True(UnityPlayer.StepUntil(() => !player.playerBlink.blinkSystemActive, 1000));
        Assert.Equal(new[]
        {
            GameEvents.BlinkSystemActive, GameEvents.PLAYER_BLINKED, GameEvents.PLAYER_OPENED_EYES,
            GameEvents.PLAYER_BLINKED, GameEvents.PLAYER_OPENED_EYES, GameEvents.BlinkSystemDisabled,
        }, broadcasts);
        Assert.InRange(Time.time, 19.9f, 20.2f);
    }

    [Fact]
    public void HeldBlinkKeepsTheEyesShutAndEachSightingKeepsTheSystemOn()
    {
        Player player = NewPlayer();
        Set(player.playerBlink, "_blinkSystemDuration", 10f);
        var input = new GameObject("InputController").AddComponent<InputController>();
        input.mouseLook = new MouseLook();
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        Rewired.Player keys = ReInput.players.GetPlayer(0);
        keys.SetButton("Blink", true);
        UnityPlayer.Step(5);
        Assert.False(player.IsBlinking); // no blinking before a sighting

        Messenger.Broadcast(SCPEvents.SCP173SpottedByPlayer);
        // Two seconds into the system, well before the first forced blink, the held key keeps the
        // eyes shut.
        UnityPlayer.Step(100);
        Assert.True(player.IsBlinking);
        keys.SetButton("Blink", false);
        // After release the eyes are still shut at 0.16 s and open by 0.24 s, bracketing the 0.2 s
        // shut time.
        UnityPlayer.Step(8);
        Assert.True(player.IsBlinking);
        UnityPlayer.Step(4);
        Assert.False(player.IsBlinking);

        UnityPlayer.Step(750); // 17 s after the first sighting
        Messenger.Broadcast(SCPEvents.SCP173SpottedByPlayer);
        // Ten seconds after the second sighting the system is still on, so each sighting renews
        // it; it then turns off within 600 frames with the eyes open.
        UnityPlayer.Step(500);
        Assert.True(player.playerBlink.blinkSystemActive);
        Assert.True(UnityPlayer.StepUntil(() => !player.playerBlink.blinkSystemActive, 600));
        Assert.False(player.IsBlinking);
    }

    [Fact]
    public void AScreenOpenedWithTheEyesShutHoldsTheForcedBlinksUntilItIsLeft()
    {
        Player player = NewPlayer();
        Set(player.playerBlink, "_blinkSystemDuration", 10f);
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        Record(GameEvents.PLAYER_BLINKED);
        UnityPlayer.Step();

        Messenger.Broadcast(SCPEvents.SCP173SpottedByPlayer);
        UnityPlayer.Step(405);
        Assert.True(player.IsBlinking);
        // The screen opens while the eyes are shut by the first forced blink at 8 s.
        Messenger.Broadcast<ZoomableObject>(GameEvents.OnInteractableZoomBegin, null);
        Assert.True(UnityPlayer.StepUntil(() => !player.playerBlink.blinkSystemActive, 1000));
        Assert.False(player.IsBlinking);
        Assert.Single(broadcasts); // the eyes reopened, but no forced blink came on the screen

        // Left after the system ran out: the next sighting blinks every interval again.
        Messenger.Broadcast(GameEvents.OnInteractableZoomExitEnd);
        Messenger.Broadcast(SCPEvents.SCP173SpottedByPlayer);
        // 830 steps is 16.6 s, long enough for forced blinks at 8 s and 16 s after the new
        // sighting, which makes three in all.
        UnityPlayer.Step(830);
        Assert.Equal(3, broadcasts.Count);
    }
}
