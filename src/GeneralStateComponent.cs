/*
 * Mirrors global messenger broadcasts into two flags, one for the safe area and one for the event
 * sequence, and re-raises each change through its own callback. Listeners are added on enable and
 * removed on disable, so the flags stop tracking while the component is off.
 */
using GALRANIA.Messages;
using GALRANIA.Utils;
using GALRANIA.Events;
using UnityEngine;

public class GeneralStateComponent : MonoBehaviour
{
    /// <summary>
    /// Both flags start false until a message arrives.
    /// </summary>
    private bool _isSafeArea;
    private bool _eventSequenceActive;

    /// <summary>
    /// The setters invoke the callback on every assignment, even when the value is unchanged, so a
    /// repeated broadcast notifies listeners again.
    /// </summary>
    public bool inSafeArea { get { return _isSafeArea; } set { _isSafeArea = value; onSafeAreaChange?.Invoke(value); } }
    public bool eventSequenceActive { get { return _eventSequenceActive; } set { _eventSequenceActive = value; onEventSequenceChange?.Invoke(value); } }


    public OnStateChange onSafeAreaChange;
    public OnStateChange onEventSequenceChange;

    private void OnEnable()
    {
        Messenger.AddListener(GameEvents.OnEnterSafeArea, OnEnterSafeArea);
        Messenger.AddListener(GameEvents.OnLeaveSafeArea, OnLeaveSafeArea);
        Messenger.AddListener(GameEvents.EventSequenceBegin, OnEventSequenceBegin);
        Messenger.AddListener(GameEvents.EventSequenceEnd, OnEventSequenceEnd);
    }

    void OnEventSequenceEnd()
    {
        eventSequenceActive = false;
    }

    void OnEventSequenceBegin()
    {
        eventSequenceActive = true;
    }

    void OnLeaveSafeArea()
    {
        inSafeArea = false;
    }

    void OnEnterSafeArea()
    {
        inSafeArea = true;
    }

    void OnDisable()
    {
        Messenger.RemoveListener(GameEvents.OnEnterSafeArea, OnEnterSafeArea);
        Messenger.RemoveListener(GameEvents.OnLeaveSafeArea, OnLeaveSafeArea);
        Messenger.RemoveListener(GameEvents.EventSequenceBegin, OnEventSequenceBegin);
        Messenger.RemoveListener(GameEvents.EventSequenceEnd, OnEventSequenceEnd);
    }
}
