/*
 * Randomly places items into the grid slots of its spawn zones when its streamable parent is
 * enabled after being placed, and saves a spawned flag in the cached file under a key derived from
 * the serialized ID. Enabling reads that flag, then a coroutine waits one frame and calls
 * SpawnPickups with the parent's position and angle. SpawnPickups lays out every zone's slots for
 * that angle, walks the item list, rolls each item's chance and puts passing items into a random
 * zone that still has free slots. OnDrawGizmos previews the slot grid in the editor.
 */
using GALRANIA.Items;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using MEC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(SerializedIDComponent))]
public class RandomItemSpawner : SimpleStreamableObject
{
    [SerializeField]
    [FormerlySerializedAs("pickups")]
    public List<ItemSpawnData> _items;

    [FormerlySerializedAs("spawnZones")]
    public List<SpawnZone> _spawnZones;

    private List<SpawnZone> remainingZones;

    private bool hasSpawnedItems;

    [SerializeField]
    private SerializedIDComponent _id;

    private RotateAngle roomAngle;

    #region Properties

    private string CACHE_KEY
    {
        get { return "randomItemSpawner_" + _id.id + "_hasSpawned"; }
    }

    #endregion

    private void Reset()
    {
        _id = Utilities.FindOrCreateComponent<SerializedIDComponent>(gameObject);
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        if (GameServices.gameSaver.cachedFile.KeyExists(CACHE_KEY))
        {
            hasSpawnedItems = GameServices.gameSaver.cachedFile.Load<bool>(CACHE_KEY);
        }

        // An unplaced parent skips spawning without setting the flag, so a later enable can still
        // spawn the items.
        if (!hasSpawnedItems && parent.isPlaced)
            Timing.RunCoroutine(_SpawnAsync(parent));
    }

    private IEnumerator<float> _SpawnAsync(IStreamableParent parent)
    {
        yield return Timing.WaitForOneFrame;
        SpawnPickups(parent.worldPosition.position, parent.parentAngle);
    }

    private void SpawnPickups(Vector3 roomPos, RotateAngle rotateAngle)
    {
        Debug.Log("Spawning pickups");
        roomAngle = rotateAngle;
        for (int i = 0; i < _spawnZones.Count; i++)
        {
            _spawnZones[i].Initialize(this, roomAngle);
        }

        remainingZones = new List<SpawnZone>(_spawnZones.Count);
        remainingZones.AddRange(_spawnZones);

        for (int i = 0; i < _items.Count; i++)
        {
            // mustSpawn bypasses the roll; otherwise Random.Range(0, 100) gives 0 to 99, so a
            // SpawnChance of 30 passes for 30 of the 100 values and 100 or more always passes.
            if (_items[i].mustSpawn || Random.Range(0, 100) < _items[i].SpawnChance)
            {
                // Once every zone is full, all remaining items are skipped, including ones marked
                // mustSpawn.
                if (remainingZones.Count == 0)
                    break;

                int j = Random.Range(0, remainingZones.Count);
                remainingZones[j].FillSlot(_items[i], roomPos, roomAngle);
                // Full zones are removed so later picks land only on zones with room left.
                if (!remainingZones[j].hasEmptySlots)
                {
                    remainingZones.RemoveAt(j);
                }
            }
        }

        // The flag is set even when some items found no slot.
        hasSpawnedItems = true;
        GameServices.gameSaver.cachedFile.Save(CACHE_KEY, hasSpawnedItems);
    }

    private void OnDrawGizmos()
    {
        if (_spawnZones == null)
        {
            return;
        }

        for (int k = 0; k < _spawnZones.Count; k++)
        {
            if (_spawnZones[k] == null)
            {
                Debug.LogError("Error, spawn zone on " + name + " is missing");
                continue;
            }

            for (int i = 0; i < _spawnZones[k].yNum; i++)
            {
                for (int j = 0; j < _spawnZones[k].xNum; j++)
                {
                    for (int l = 0; l < _spawnZones[k].zNum; l++)
                    {
                        Vector3 pos = _spawnZones[k].GetSlotPosition(j, i, l, roomAngle);
                        Vector3 size = new Vector3(_spawnZones[k].spawnBlockSize.x, _spawnZones[k].spawnBlockSize.y,
                            _spawnZones[k].spawnBlockSize.z);
                        Gizmos.color = Color.cyan;
                        Gizmos.DrawWireCube(pos, size);
                    }
                }
            }
        }
    }
}
