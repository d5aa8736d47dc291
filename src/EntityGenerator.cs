/*
 * Tracks the two roaming entities placed in the scene and instantiates entity prefabs from the
 * asset cache. Awake subscribes to GameLoadComplete, whose handler finds the SCP106 and SCP173
 * clones by name and fills entityMap and the RoamingEntity list. CleanupAndReset drops both and
 * subscribes again, so the next load rebuilds them. GetEntity and GetEntityNames read entityMap,
 * so they need a finished non-playground load first. The GenerateEntity overloads default the
 * position to the origin and the map to the current one.
 */
using System;
using GALRANIA.AI;
using GALRANIA.Messages;
using GALRANIA.WorldGen;
using System.Collections.Generic;
using UnityEngine;


public class EntityGenerator : MonoBehaviour
{

   /// <summary>
   /// Null until the first non-playground load and again after CleanupAndReset.
   /// </summary>
   private Dictionary<String, GameObject> entityMap;

   private List<RoamingEntity> _roamingEntities;
   public List<RoamingEntity> roamingEntities { get { return _roamingEntities; } }

   public Transform entityParent
   {
      get { return Engine.world.currentMap.entityTransform; }
   }

   void Awake()
   {
      Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
   }

   public void CleanupAndReset()
   {
      entityMap = null;
      _roamingEntities = null;
      Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
   }

   void OnGameLoadComplete()
   {
      // Playground games build neither collection, so both stay null.
      if (Engine.gameType == GameType.playground)
      {
         return;
      }

      // GameObject.Find matches an active object by its exact name, here the "(Clone)" name that
      // Unity gives an instantiated prefab.
      GameObject scp106 = GameObject.Find("SCP106(Clone)");
      GameObject scp173 = GameObject.Find("SCP173(Clone)");

      entityMap = new Dictionary<string, GameObject>();
      entityMap.Add("SCP106", scp106);
      entityMap.Add("SCP173", scp173);

      _roamingEntities = new List<RoamingEntity>();
      _roamingEntities.Add(scp106.GetComponent<RoamingEntity>());
      _roamingEntities.Add(scp173.GetComponent<RoamingEntity>());
   }

   public GameObject GenerateEntity(String name)
   {
      return GenerateEntity(name, Vector3.zero);
   }

   public GameObject GenerateEntity(String name, Vector3 location)
   {
      return GenerateEntity(name, location, Engine.world.currentMap);
   }

   public GameObject GenerateEntity(String name, Vector3 location, Map map)
   {
      // Exact, case-sensitive match on the cached prefab's name. When nothing matches, null is
      // returned and nothing is instantiated or reported to the map.
      GameObject entity = GameServices.assetCaches.entities.Find(x => x.name.Equals(name));
      if (entity == null)
      {
         return null;
      }

      GameObject generatedEntity = GameObject.Instantiate(entity, location, Quaternion.identity);
      map.OnEntitySpawn(generatedEntity);


      return generatedEntity;
   }

   public GameObject GetEntity(String name)
   {
      GameObject entity;
      // An unknown name leaves entity null, so it reaches the warning branch.
      entityMap.TryGetValue(name, out entity);

      if (entity != null)
      {
         return entity;
      }
      else
      {
         Debug.LogWarning("Sorry, can't find entity " + name);
         return null;
      }
   }

   public List<String> GetEntityNames()
   {
      // Returns a new list, so callers can change it without touching entityMap.
      List<String> retList = new List<string>();
      foreach (String name in entityMap.Keys)
      {
         retList.Add(name);
      }

      return retList;
   }

}
