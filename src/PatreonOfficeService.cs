/*
 * Map service that chooses offices for each room, remembers that choice by room ID, and loads and
 * instantiates the office prefabs. OnMapLoad clears the per-room list and prepares the office
 * database. LoadOfficesForRoom reuses the stored office IDs for a room, or draws new ones from the
 * database, then loads each prefab in a coroutine and passes the instances to a callback. Saving
 * writes the whole service through ES3; loading restores the list and passes each room's office
 * IDs back to the database.
 */
using GALRANIA.Patreon;
using GALRANIA.Streaming;
using GALRANIA.WorldGen;
using MEC;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PatreonOfficeService : SimpleMapService
{
    [SerializeField]
    private List<LoadedOfficesMap> _loadedOffices;

    #region Properties

    private OfficeDatabase officeDatabase
    {
        get
        {
            return GameServices.assetCaches.patronDatabaseStore.officeDatabase;
        }
    }

    #endregion

    public override void OnMapLoad(Map map)
    {
        _loadedOffices = new List<LoadedOfficesMap>();
        officeDatabase.PrepareToSpawn();
    }

    public bool RoomHasLoaded(string id, out LoadedOfficesMap map)
    {
        // Linear search by room ID; when nothing matches, map is null and the method returns
        // false.
        map = _loadedOffices.FirstOrDefault((x) => x.roomId.Equals(id));
        return map != null;
    }

    // Loads/spawns the offices on a room
    public void LoadOfficesForRoom(string id, int count, Action<List<LoadedOffice>> onComplete)
    {
        Timing.RunCoroutine(_LoadOfficesForRoom(id, count, onComplete));
    }

    private IEnumerator<float> _LoadOfficesForRoom(string id, int count, Action<List<LoadedOffice>> onComplete)
    {
        LoadedOfficesMap mapData;
        // A room seen before reuses its stored office IDs, so the same offices come back when the
        // room loads again.
        if (!RoomHasLoaded(id, out mapData))
        {
            //Create a map for the selected patrons
            mapData = CreateMap(id, count);
        }
        var officesToLoad = new List<OfficeToLoad>();
        for (int i = 0; i < mapData.officeIds.Count; i++)
        {
            officesToLoad.Add(officeDatabase.GetOfficePrefabRefById(mapData.officeIds[i]));
        }

        var loadedOffices = new List<LoadedOffice>(officesToLoad.Count);
        // Each load is awaited frame by frame before the next starts, so offices load one after
        // another and the list follows the order of officeIds.
        for (int i = 0; i < officesToLoad.Count; i++)
        {
            var officeLoadOp = new AsyncLoadOp<GameObject>();
            officesToLoad[i].officeReference.Load((office) => officeLoadOp.OnLoadComplete(office), null);
            while (!officeLoadOp.isLoaded)
            {
                yield return Timing.WaitForOneFrame;
            }
            loadedOffices.Add(new LoadedOffice(officesToLoad[i].officeData, UnityEngine.Object.Instantiate(officeLoadOp.asset)));
        }
        // Called once, after every office is instantiated; a count of zero gives the callback an
        // empty list.
        onComplete.Invoke(loadedOffices);
    }

    private LoadedOfficesMap CreateMap(string id, int count)
    {
        //Choose patrons ids for the offices
        List<string> officeIds = new List<string>();
        for (int i = 0; i < count; i++)
        {
            officeIds.Add(officeDatabase.GetOfficeIDToSpawn());
        }

        var newMap = new LoadedOfficesMap(id, officeIds);
        // The new map is stored before returning, so later calls for the same room ID find it
        // through RoomHasLoaded.
        _loadedOffices.Add(newMap);
        return newMap;
    }

    public override void LoadMapService(string fileName)
    {
        var loadedService = ES3.Load<PatreonOfficeService>("PatreonOfficeService", fileName, null);
        if (loadedService != null)
        {
            // When no saved service is found, the list created in OnMapLoad is kept.
            _loadedOffices = loadedService._loadedOffices;
        }

        for(int i = 0; i < _loadedOffices.Count; i++)
        {
            // Every restored room's office IDs are passed to the database so it can account for
            // offices already assigned.
            officeDatabase.RemovePrespawnedOffices(_loadedOffices[i].officeIds);
        }
    }

    public override void SaveMapService(string fileName)
    {
        ES3.Save("PatreonOfficeService", this, fileName);
    }
}
