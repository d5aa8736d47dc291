/*
 * Tests gameplay timers by stepping frames and reading back how much time each timer has counted.
 * The asserts imply each step ticks 0.02 seconds: 10 steps give 0.2. Each test starts with a fresh
 * timer controller and an active game state. The tests cover a timer reaching its length, the
 * conditions that pause ticking, redrawing ranged lengths on reset, and containers ticking only
 * while enabled.
 */
using System.Collections.Generic;
using GALRANIA.Timers;
using UnityEngine;
using Xunit;

/// <summary>
/// The gameplay timers: behaviour timers register with the timer controller, which ticks them by frame time while a
/// game runs and their owner is enabled; lengths drawn from a range are drawn again on every reset.
/// </summary>
public class TimerTests : GameTest
{
    public TimerTests()
    {
        // The controller is set up before any timer exists, so timers created in the tests have a
        // controller to register with.
        GameServices.timerController = new GameObject("Engine").AddComponent<TimerController>();
        SetGameState(GameState.active);
    }

    [Fact]
    public void ABehaviorTimerCountsFrameTimeUntilItIsDoneAndARestartCanReset()
    {
        var owner = new GameObject("SCP-650");
        var timer = new BehaviorTimer("Time until next teleport", 1f, owner);

        // 45 steps of 0.02 seconds leave 0.1 of the 1 second length.
        UnityPlayer.Step(45);
        Assert.False(timer.Done());
        Assert.Equal(0.1f, timer.timeLeft, 3);
        // After 51 steps in all, 1.02 seconds have been ticked, so the timer keeps counting past
        // its length once it is done.
        UnityPlayer.Step(6);

        Assert.True(timer.Done());
        Assert.Equal(1.02f, timer.timeTicked, 3);
        // Creating the timer added a TimerContainer to the owner holding just this timer.
        Assert.Equal(new[] { timer }, owner.GetComponent<TimerContainer>().Timers);
        timer.Start(true); // a restart that resets, as the blink system's interval gets
        Assert.Equal(0f, timer.timeTicked);
    }

    [Fact]
    public void TimersHoldOutsidePlayWhileTheirOwnerIsInactiveOrStoppedAndOnceItIsDestroyed()
    {
        var owner = new GameObject("SCP-1499");
        var timer = new BehaviorTimer("Commune Timer", 10f, owner);
        UnityPlayer.Step(10);
        Assert.Equal(0.2f, timer.timeTicked, 3);

        // The steps taken while loading, and then while the owner is inactive, add nothing.
        SetGameState(GameState.loading);
        UnityPlayer.Step(10);
        SetGameState(GameState.active);
        owner.SetActive(false);
        UnityPlayer.Step(10);
        Assert.Equal(0.2f, timer.timeTicked, 3);

        owner.SetActive(true);
        timer.Stop();
        UnityPlayer.Step(10);
        Assert.Equal(0.2f, timer.timeTicked, 3);
        // Ticking resumes from the stopped total rather than from zero.
        timer.Start();
        UnityPlayer.Step(10);
        Assert.Equal(0.4f, timer.timeTicked, 3);

        Object.Destroy(owner);
        // One step lets the destruction take effect before the total is read.
        UnityPlayer.Step();
        float ticked = timer.timeTicked;
        UnityPlayer.Step(10);
        Assert.Equal(ticked, timer.timeTicked);
    }

    [Fact]
    public void RangedTimersDrawANewLengthOnEveryResetAndContainersTickTheirsWhileEnabled()
    {
        var variable = new VariableBehaviorTimer("Commune Duration", 12f, 8f, 15f, new GameObject("SCP-1499"));
        var containerObject = new GameObject("SCP-106");
        // The object stays inactive until the container's private timer list is filled, so the
        // container first runs with its timers in place.
        containerObject.SetActive(false);
        var ranged = new BetterTimer();
        Set(ranged, "_timerName", "Respawn");
        Set(ranged, "_timerDurationType", TimerDurationType.range);
        Set(ranged, "_minDuration", 20f);
        Set(ranged, "_maxDuration", 30f);
        Set(ranged, "_isEnabled", true);
        Set(containerObject.AddComponent<BetterTimerContainer>(), "_timers", new List<BetterTimer> { ranged });
        containerObject.SetActive(true);

        var variableLengths = new HashSet<float>();
        var rangedLengths = new HashSet<float>();
        for (int i = 0; i < 5; i++)
        {
            variable.Reset();
            ranged.Reset();
            Assert.InRange(variable.duration, 8f, 15f);
            Assert.InRange(ranged.duration, 20f, 30f);
            variableLengths.Add(variable.duration);
            rangedLengths.Add(ranged.duration);
        }
        // Five draws must give at least two distinct lengths for each timer, so the length changes
        // between resets and is not drawn once.
        Assert.True(variableLengths.Count > 1 && rangedLengths.Count > 1);

        UnityPlayer.Step(10);
        containerObject.GetComponent<BetterTimerContainer>().enabled = false;
        UnityPlayer.Step(10);
        // The ranged timer counted only the 10 steps before its container was disabled, while the
        // variable timer, whose owner stays active, counted all 20.
        Assert.Equal(0.2f, ranged.timeTicked, 3);
        Assert.Equal(0.4f, variable.timeTicked, 3);
    }
}
