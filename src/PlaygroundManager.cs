/*
 * Loads a test scene without a save. On Start it runs a coroutine that stops music, broadcasts
 * GameLoadBegin, optionally spawns and fully loads a room prefab, and spawns the player. It then
 * broadcasts the load-complete and start messages and turns on noclip and sanic through the
 * console. isLoaded becomes true only after all of that.
 */
using System.Collections;
using System.Collections.Generic;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using MEC;
using UnityEngine;

public class PlaygroundManager : MonoBehaviour
{
    [SerializeField] private GameObject _playerPrefab;
    [SerializeField] private GameObject _roomPrefab;

    private GameObject prefabInstance;
    private GameObject playerObject;

    public bool isLoaded { get; private set; }

    private void Start()
    {
        // Without a player prefab nothing is loaded and isLoaded stays false.
        if (_playerPrefab == null)
        {
            Debug.LogError("Can't go to the playground without your toys.");
            return;
        }
        
        Timing.RunCoroutine(_Load());
    }

    private IEnumerator<float> _Load()
    {
        yield return Timing.WaitForOneFrame;
        GameServices.musicController.StopAllCues();
        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        if (_roomPrefab != null)
        {
            prefabInstance = Instantiate(_roomPrefab);
            // The room prefab must carry RoomPrefab and PrecombineLoader components; the coroutine
            // polls once per frame until the loader reports loaded.
            var room = prefabInstance.GetComponent<RoomPrefab>();
            room.OnPlacementComplete();
            room.roomSector.DisableSectors();
            var streamedRoom = prefabInstance.GetComponent<PrecombineLoader>();
            streamedRoom.Load();
            while (!streamedRoom.isLoaded)
            {
                yield return Timing.WaitForOneFrame;
            }
        }

        playerObject = Instantiate(_playerPrefab);
        var playerReference = playerObject.GetComponent<Player>();
        
        Messenger.Broadcast(LoadEvents.PlayerInitialized, playerReference);
        
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        Messenger.Broadcast(LoadEvents.PlayerPressedStart);
        yield return Timing.WaitForOneFrame;
        GameServices.console.EnableNoClip();
        GameServices.console.EnableSanic();
        
        isLoaded = true;
    }
}
