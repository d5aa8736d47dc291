/*
 * Room trigger that detects the player entering and leaving a location through a main trigger plus
 * any number of extra box triggers. Initialize must run before AddAdditionalTrigger, since it
 * creates the list that the extra triggers are stored in. Each extra trigger forwards its enter
 * and exit events to the same handlers as the main trigger.
 */
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerRoomTrigger : LocationTrigger
{
    /// <summary>
    /// Builds a new list on every read.
    /// </summary>
    public List<Bounds> additionalBounds { get { return additionalTriggers.Select((x) => x.bounds).ToList(); } }
    private List<InstanceEventTrigger> additionalTriggers;

    public void Initialize(RoomInstance roomInstance, ILocation location, Bounds b)
    {
        if (_trigger == null)
        {
            AddTrigger();
        }

        RegisterListeners();

        _location = location;
        SetTriggerBounds(b);
        additionalTriggers = new List<InstanceEventTrigger>();
    }

    public Bounds AddAdditionalTrigger(Bounds additionalBounds)
    {
        var newGo = Utilities.CreateGameObjectZeroed("Additional Trigger", transform).AddComponent<InstanceEventTrigger>();
        newGo.Initialize();
        SetTriggerLayers(newGo);
        newGo.SetBounds(additionalBounds);

        newGo.onEnterTrigger += OnPlayerEnterLocation;
        newGo.onExitTrigger += OnPlayerExitLocation;

        additionalTriggers.Add(newGo);
        return newGo.bounds;
    }
}
