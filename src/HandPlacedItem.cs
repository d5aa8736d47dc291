/*
 * Spawns one pickup at this object's position and rotation when its streamable parent is enabled,
 * then records a spawned flag in the game saver's cached file so that later enables skip spawning
 * while the flag is stored. OnStreamableEnable stores the parent room's name for log messages and
 * starts a coroutine. The coroutine waits one frame, reads the flag under a key built from the
 * serialized ID, and calls Spawn only if the flag is not set.
 */
using GALRANIA.Streaming;
using GALRANIA.Utils;
using MEC;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[SelectionBase]
[RequireComponent(typeof(SerializedIDComponent))]
public class HandPlacedItem : SimpleStreamableObject
{
    #region Properties

    public ItemReference itemReference
    {
        get { return _itemReference; }
    }

    public string eventInstanceId
    {
        get { return _eventInstanceId; }
    }

    /// <summary>
    /// The key includes the serialized ID, so each placed item keeps its own spawned flag in the
    /// shared cached file.
    /// </summary>
    private string CACHE_KEY
    {
        get { return "handPlacedItem_" + _id.id + "_hasSpawned"; }
    }

    #endregion

    [SerializeField]
    private ItemReference _itemReference;

    [SerializeField]
    private SerializedIDComponent _id;

    private bool hasSpawned;
    private GameObject _itemPlaceholder;
    private string parentName; // used for debugging purposes

    [SerializeField]
    private string _eventInstanceId = System.Guid.NewGuid().ToString();

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        // Expects the parent to be a PrecombineLoader with its room set, because the cast result
        // is dereferenced directly.
        parentName = (parent as PrecombineLoader).thisRoom.roomInstance.roomData.roomName;
        Timing.RunCoroutine(_SpawnAsync());
    }

    private IEnumerator<float> _SpawnAsync()
    {
        yield return Timing.WaitForOneFrame;

        if (GameServices.gameSaver.cachedFile.KeyExists(CACHE_KEY))
        {
            hasSpawned = GameServices.gameSaver.cachedFile.Load<bool>(CACHE_KEY);
        }

        if (!hasSpawned)
            Spawn();

        if (_itemPlaceholder != null)
        {
            Debug.LogError("HandPlacedItem in '" + parentName + "': Error, item placeholder was not null");
            Destroy(_itemPlaceholder);
        }
    }

    private void Spawn()
    {
        var go = GameServices.pickupFactory.CreateInstanceWithEventId(itemReference, eventInstanceId);
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;

        // The flag is saved right after creating the pickup, so the next enable of this object
        // reads true and does not spawn again.
        hasSpawned = true;
        GameServices.gameSaver.cachedFile.Save(CACHE_KEY, hasSpawned);
    }
}
