/*
 * RoomEntity describes one candidate entity: an asset reference, a 0–99 spawn chance and a
 * persistent id. On its first streamable enable, RoomEntitySpawner decides for each entity whether
 * it spawns. It uses a saved decision when one exists and a random roll otherwise, saves the
 * result, and starts async loads for the entities that spawn. Each loaded asset is instantiated
 * inactive at a spawn position, with unused positions taken first. Enabling waits until every load
 * has finished, then activates the entities and starts them wandering inside the parent location's
 * bounds. Disabling deactivates them, and destroying the spawner destroys them.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using GALRANIA.Streaming;
using Pathfinding;
using GALRANIA.WorldGen;

[Serializable]
public class RoomEntity
{
    [SerializeField]
    private GameObjectReference _entityObject;
    [SerializeField]
    [Range(0, 99)]
    private int _spawnChance;

    public string entityId {
        get { return _entityId; }
    }
    
    public GameObjectReference entityObject
    {
        get { return _entityObject; }
    }

    public int spawnChance
    {
        get
        {
            return _spawnChance;
        }
    }

    void RegenerateId()
    {
        _entityId = System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// The initializer gives each newly constructed entry a fresh id. Unity's deserialization then
    /// overwrites it with the stored value, which keeps save keys stable.
    /// </summary>
    [SerializeField]
    private string _entityId = System.Guid.NewGuid().ToString();
}

public class RoomEntitySpawner : SimpleStreamableObject
{
    [SerializeField]
    private List<RoomEntity> _entitiesToSpawn;
    [SerializeField]
    private List<Transform> _spawnPositions;
    private List<GameObject> spawnedEntities;

    [SerializeField]
    private SerializedIDComponent _serializedId;

    private Bounds wanderBounds;

    /// <summary>
    /// The loaded and expected counts start equal, so a room where nothing spawns counts as fully
    /// loaded at once.
    /// </summary>
    private int entitiesToLoad = 0;
    private int entitiesLoaded = 0;

    private List<Transform> usedSpawnPositions;
    private List<Transform> allowedPositions;

    private bool isInitialized;

    private CoroutineHandle _enableEntitiesHandle;

    string INSTANCE_SAVE_KEY
    {
        get
        {
            return string.Format("RoomEntitySpawner_{0}", _serializedId.id);
        }
    }

    bool allEntitiesLoaded
    {
        get
        {
            return entitiesLoaded == entitiesToLoad;
        }
    }

    void OnDestroy()
    {
        if (spawnedEntities == null)
        {
            return;
        }
        for(int i=0; i<spawnedEntities.Count; i++)
        {
            Destroy(spawnedEntities[i]);
        }
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        if (!isInitialized)
        {
            Initialize();
        }

        // The wander area is re-read on every enable from the parent's ILocation component.
        ILocation parentLocation = parent.worldPosition.GetComponent<ILocation>();
        wanderBounds = parentLocation.locationBounds;

        //Delay the enabling of the entities so that they don't start wandering only to see
        //a hole in the ground/not fully generated hallways. 
        Timing.KillCoroutines(_enableEntitiesHandle);
        // If every load has already finished, the entities are enabled at once with no wait.
        if (allEntitiesLoaded)
        {
            EnableEntities();
            return;
        }

        _enableEntitiesHandle = Timing.RunCoroutine(_EnableEntitiesWithDelay());

    }

    void Initialize()
    {
        spawnedEntities = new List<GameObject>();
        usedSpawnPositions = new List<Transform>(_spawnPositions.Count);
        allowedPositions = new List<Transform>();

        for (int i = 0; i < _entitiesToSpawn.Count; i++)
        {
            bool spawn = false;
            string saveKey = GetSaveKey(_entitiesToSpawn[i].entityId);
            if (GameServices.gameSaver.cachedFile.KeyExists(saveKey))
            {
                spawn = GameServices.gameSaver.cachedFile.Load<bool>(saveKey);
            }
            else
            {
                // Range(0, 100) returns 0–99, and the test uses <=. Example: a chance of 30 spawns
                // on rolls 0–30, which is 31 out of 100. A chance of 99 always spawns.
                spawn = (UnityEngine.Random.Range(0, 100) <= _entitiesToSpawn[i].spawnChance);
            }

            if (spawn)
            {
                // The counter goes up before Load, so the loaded count cannot overtake the
                // expected count even if the callback runs at once.
                entitiesToLoad++;
                _entitiesToSpawn[i].entityObject.Load(OnEntityLoad, null);
            }
            // Every decision, spawn or not, is saved, so later loads repeat the same result
            // instead of rolling again.
            GameServices.gameSaver.cachedFile.Save(saveKey, spawn);
        }
        isInitialized = true;
    }

    IEnumerator<float> _EnableEntitiesWithDelay()
    {
        while (!allEntitiesLoaded)
        {
            yield return Timing.WaitForOneFrame;
        }
        EnableEntities();
    }

    void EnableEntities()
    {
        for (int i = 0; i < spawnedEntities.Count; i++)
        {

            spawnedEntities[i].SetActive(true);
            spawnedEntities[i].GetComponent<WanderingRoomEntity>().StartWanderingInArea(wanderBounds);

        }
    }

    private void OnEntityLoad(GameObject loadedEntityAsset)
    {
        var entity = GameObject.Instantiate(loadedEntityAsset);
        // The entity stays inactive until EnableEntities, so it cannot move before the
        // surroundings are ready.
        entity.SetActive(false);

        var spawnTransform = GetSpawnTransform();
        entity.transform.position = spawnTransform.position;
        spawnedEntities.Add(entity);
        entitiesLoaded++;
    }

    Transform GetSpawnTransform()
    {
        // Once every position has been used, a random position is returned and may repeat.
        if (_spawnPositions.Count == usedSpawnPositions.Count)
        {
            return _spawnPositions[UnityEngine.Random.Range(0, _spawnPositions.Count)];
        }

        allowedPositions.Clear();
        allowedPositions.AddRange(_spawnPositions);

        for (int i = 0; i < allowedPositions.Count; i++)
        {
            if (usedSpawnPositions.Contains(allowedPositions[i]))
            {
                // The i-- keeps the loop on the element that shifted into the removed slot.
                // Example: positions A, B, C with B used leaves A and C.
                allowedPositions.RemoveAt(i--);
            }
        }

        var spawnTransform = allowedPositions[UnityEngine.Random.Range(0, allowedPositions.Count)];
        usedSpawnPositions.Add(spawnTransform);
        return spawnTransform;
    }

    public override void OnStreamableDisable()
    {
        // Killing the wait here stops a pending enable from activating entities after the room has
        // streamed out.
        Timing.KillCoroutines(_enableEntitiesHandle);
        for (int i = 0; i < spawnedEntities.Count; i++)
        {
            spawnedEntities[i].gameObject.SetActive(false);
        }
    }

    string GetSaveKey(string entityId)
    {
        return INSTANCE_SAVE_KEY + "_" + entityId;
    }
}
