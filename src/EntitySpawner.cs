/*
 * Spawns one named entity at spawnTransform, either when SpawnEntity is called or when the player
 * enters the linked trigger, and passes the new object to each configured linker. When
 * _saveSpawnedState is set, the spawned flag is stored in the cached save file under a key built
 * from this spawner's serialized id. On streamable enable the flag is read back, and the trigger
 * handler is subscribed only while nothing has spawned yet.
 */
using GALRANIA.Streaming;
using GALRANIA.Utils;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

[RequireComponent(typeof(SerializedIDComponent))]
public class EntitySpawner : SerializedMonoBehaviour, IStreamableObject
{
    [SerializeField]
    private SerializedIDComponent _id;

    [SerializeField]
    private string entityName;

    [SerializeField]
    private Transform spawnTransform;

    [SerializeField]
    private EventTrigger spawnOnTrigger;
    [SerializeField]
    private bool _saveSpawnedState;

    private bool hasSpawned;

    [OdinSerialize]
    private ISpawnedEntityLinker[] _spawnedEntityEffects;

    string SAVE_KEY
    {
        get
        {
            // The key includes the serialized id, so each spawner keeps its own saved flag.
            return $"EntitySpawner_{_id.id}_hasSpawned";
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, which links or adds
    /// the required id component.
    /// </summary>
    private void Reset()
    {
        _id = Utilities.FindOrCreateComponent<SerializedIDComponent>(gameObject);
    }

    public void SpawnEntity()
    {
        GameObject newEntity = GameServices.entityGenerator.GenerateEntity(entityName, spawnTransform.position);
        // GenerateEntity takes only a position, so the rotation is copied afterwards.
        newEntity.transform.rotation = spawnTransform.rotation;
        hasSpawned = true;
        for (int i = 0; i < _spawnedEntityEffects.Length; i++)
        {
            _spawnedEntityEffects[i].OnSpawn(newEntity);
        }
        if (_saveSpawnedState)
        {
            GameServices.gameSaver.cachedFile.Save(SAVE_KEY, hasSpawned);
        }
    }

    public void SpawnOnTrigger(Collider collider)
    {
        // The handler stays subscribed after a spawn, and this check keeps later player entries
        // from spawning again.
        if (!hasSpawned && Utilities.IsColliderPlayer(collider))
        {
            SpawnEntity();
        }
    }

    #region IStreamableObject

    public void OnFirstLoad(IStreamableParent parent)
    {

    }

    public void OnStreamableEnable(IStreamableParent parent)
    {
        // When no saved key exists, hasSpawned keeps its current value.
        if (_saveSpawnedState && GameServices.gameSaver.cachedFile.KeyExists(SAVE_KEY))
        {
            hasSpawned = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, false);
        }

        if (!hasSpawned && spawnOnTrigger != null)
        {
            spawnOnTrigger.onEnterTrigger += SpawnOnTrigger;
        }
    }

    public void OnStreamableDisable()
    {

    }

    #endregion
}
