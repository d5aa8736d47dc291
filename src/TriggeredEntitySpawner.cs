/*
 * On the first collision reported by _trigger, looks up _entityName in the entity generator and
 * calls SpawnWithParams with the serialized parameters on its AIActor. The first collision marks
 * the spawner as used whether or not the entity was found, so later collisions do nothing.
 */
using System;
using GALRANIA.AI;
using UnityEngine;

/// <summary>
/// Levels can use this to trigger the spawning of specific Entities when the player enters a zone.
/// </summary>
public class TriggeredEntitySpawner : MonoBehaviour
{

   [SerializeField] private String _entityName;
   [SerializeField] private EntitySpawnParams _params;
   [SerializeField] private EventTrigger _trigger;

   private Boolean hasSpawned;


   public String entityName { get { return _entityName; } }

   void Awake()
   {
      _trigger.Register(OnTriggerCollision);
   }

   private void OnTriggerCollision(Collider coll)
   {
      if (!hasSpawned)
      {
         GameObject entity = GameServices.entityGenerator.GetEntity(_entityName);
         // A missing entity and an entity without an AIActor both lead to the error branch.
         AIActor entityToSpawn = entity != null ? entity.GetComponent<AIActor>() : null;
         if (entityToSpawn != null)
         {
            entityToSpawn.SpawnWithParams(_params);
         }
         else
         {
            Debug.LogError("Error, cannot find entity '" + entityName + "'; will not spawn.");
         }

         // Set on the failure path too, so the error is logged only once.
         hasSpawned = true;
      }
   }
}
