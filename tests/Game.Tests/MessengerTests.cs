/*
 * Checks the static Messenger event bus by adding lambda listeners under event names, broadcasting
 * with zero, one or two arguments, and reading what the listeners recorded and the public
 * eventTable. xUnit builds a new instance for each test and disposes it afterwards, so the Cleanup
 * calls in the constructor and in Dispose leave the shared table empty at the start and end of
 * every test.
 */
using System;
using System.Collections.Generic;
using GALRANIA.Messages;
using Xunit;

/// <summary>
/// The event bus: delivery with one and two arguments, removal of a listener, and Cleanup.
/// </summary>
public class MessengerTests : IDisposable
{
    public MessengerTests()
    {
        Messenger.Cleanup();
    }

    public void Dispose()
    {
        Messenger.Cleanup();
    }

    [Fact]
    public void BroadcastWithOneArgumentReachesEveryListener()
    {
        var received = new List<string>();
        // Listeners run in the order they were added, and the float 120 formats as "120", so the
        // list reads a120 then b120.
        Messenger.AddListener<float>(GameEvents.PlayerMaxHealthChanged, value => received.Add("a" + value));
        Messenger.AddListener<float>(GameEvents.PlayerMaxHealthChanged, value => received.Add("b" + value));

        Messenger.Broadcast(GameEvents.PlayerMaxHealthChanged, 120f);

        Assert.Equal(new[] { "a120", "b120" }, received);
    }

    [Fact]
    public void BroadcastWithTwoArgumentsPassesBothInOrder()
    {
        string first = null;
        int second = 0;
        Messenger.AddListener<string, int>(WorldEvents.ElevatorArrivesAtFloor, (from, to) =>
        {
            first = from;
            second = to;
        });

        Messenger.Broadcast(WorldEvents.ElevatorArrivesAtFloor, "lobby", 3);

        Assert.Equal("lobby", first);
        Assert.Equal(3, second);
    }

    [Fact]
    public void RemovedListenerIsNoLongerCalled()
    {
        int removedCalls = 0;
        int keptCalls = 0;
        // Kept in a variable because RemoveListener has to be handed the same delegate that was
        // added.
        Callback removed = () => removedCalls++;
        Messenger.AddListener(GameEvents.GamePaused, removed);
        Messenger.AddListener(GameEvents.GamePaused, () => keptCalls++);

        Messenger.RemoveListener(GameEvents.GamePaused, removed);
        Messenger.Broadcast(GameEvents.GamePaused);

        Assert.Equal(0, removedCalls);
        Assert.Equal(1, keptCalls);
    }

    [Fact]
    public void RemovingTheLastListenerEmptiesTheEvent()
    {
        Callback<string> handler = name => { };
        Messenger.AddListener(QuestEvents.ObjectiveCompleted, handler);

        Messenger.RemoveListener(QuestEvents.ObjectiveCompleted, handler);
        // A second removal, after the event has already been emptied, must not throw.
        Messenger.RemoveListener(QuestEvents.ObjectiveCompleted, handler);

        Assert.False(Messenger.eventTable.ContainsKey(QuestEvents.ObjectiveCompleted));
    }

    [Fact]
    public void CleanupForgetsEveryListener()
    {
        int calls = 0;
        Messenger.AddListener(LoadEvents.GameLoadComplete, () => calls++);
        Messenger.AddListener<bool>(UIEvents.OnConsoleStateChange, open => calls++);

        Messenger.Cleanup();
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        Messenger.Broadcast(UIEvents.OnConsoleStateChange, true);

        Assert.Equal(0, calls);
        Assert.Empty(Messenger.eventTable);
    }

    [Fact]
    public void AnotherSignatureUnderTheSameEventThrows()
    {
        Messenger.AddListener<bool>(UIEvents.OnConsoleStateChange, open => { });

        // The event is already bound to Callback<bool>, so a parameterless listener and a
        // broadcast with a string argument under it are both rejected.
        Assert.Throws<InvalidOperationException>(() => Messenger.AddListener(UIEvents.OnConsoleStateChange, () => { }));
        Assert.Throws<InvalidOperationException>(() => Messenger.Broadcast(UIEvents.OnConsoleStateChange, "open"));
    }
}
