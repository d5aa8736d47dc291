/*
 * Streams the precombines of a set of rooms a limited number at a time and reports when all of
 * them are in. LoadCluster resets the four working lists and starts _LoadCluster on MEC's realtime
 * segment. Every 0.2 seconds that coroutine checks whether each room reports isLoaded and calls
 * HandleBuffer. HandleBuffer moves up to maxRoomsToLoadAtOnce rooms from roomsToLoad through
 * buffer into currentlyLoadingRooms, calling Load on each, and moves finished rooms into
 * loadedRooms. Once every room is loaded, the loader broadcasts ClusterPrecombinesStreamed,
 * deactivates each room's precombine root, clears isLoading and sets isLoaded.
 */
using MEC;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using GALRANIA.Messages;

namespace GALRANIA.Streaming
{
    [System.Serializable]
    public class ClusterRoomLoader
    {
        int maxRoomsToLoadAtOnce = 1; //Increasing past one can cause memory to spike dramatically. 

        /// <summary>
        /// The rooms to be loaded
        /// </summary>
        List<PrecombineLoader> roomsToLoad;

        /// <summary>
        /// The currently loading rooms
        /// </summary>
        List<PrecombineLoader> currentlyLoadingRooms;

        List<PrecombineLoader> buffer;

        /// <summary>
        /// After all rooms are loaded they are added here
        /// </summary>
        List<PrecombineLoader> loadedRooms;

        public bool isLoading { get; private set; }
        public bool isLoaded { get; private set; }


        public void LoadCluster(HashSet<PrecombineLoader> roomsToStream)
        {
            // Refuses a second cluster while one runs, because the lists below would otherwise be
            // replaced under the running coroutine.
            if (isLoading)
            {
                Debug.LogError("You cannot load a cluster while another one is loading - did you forget to cancel it?");
                return;
            }

            roomsToLoad = new List<PrecombineLoader>();
            currentlyLoadingRooms = new List<PrecombineLoader>();
            loadedRooms = new List<PrecombineLoader>();
            buffer = new List<PrecombineLoader>();

            Timing.RunCoroutine(_LoadCluster(roomsToStream), Segment.RealtimeUpdate);
        }

        IEnumerator<float> _LoadCluster(HashSet<PrecombineLoader> roomsToStream)
        {
            isLoading = true;
            this.roomsToLoad = roomsToStream.ToList();
            // Waits one frame before the first completion check.
            yield return float.NegativeInfinity;
            bool allRoomsLoaded = false;
            while (!allRoomsLoaded)
            {
                allRoomsLoaded = true;
                // Stops at the first room still loading; the result only decides whether another
                // tick follows.
                for (int i = 0; i < roomsToStream.Count; i++)
                {
                    if (!roomsToStream.ElementAt(i).isLoaded)
                    {
                        allRoomsLoaded = false;
                        break;
                    }
                }
                // Runs on every tick, including the tick that finds all rooms loaded.
                HandleBuffer();
                yield return Timing.WaitForSeconds(0.2f);
            }

            Messenger.Broadcast(LoadEvents.ClusterPrecombinesStreamed);

            for (int i = 0; i < roomsToStream.Count; i++)
            {
                roomsToStream.ElementAt(i).DisablePrecombineRootOnClusterLoad();
            }

            isLoading = false;
            isLoaded = true;
        }

        void HandleBuffer()
        {
            if (roomsToLoad.Count > 0)
            {
                if (currentlyLoadingRooms.Count < maxRoomsToLoadAtOnce)
                {
                    // With three rooms and a limit of one, the first tick starts room A. Later
                    // ticks start nothing until A reports isLoaded and is moved to loadedRooms,
                    // and the tick after that starts B.
                    AddRoomsToBuffer(maxRoomsToLoadAtOnce - currentlyLoadingRooms.Count);
                    LoadRoomsInBuffer();
                }
                if (currentlyLoadingRooms.Count > 0)
                {
                    for (int i = 0; i < currentlyLoadingRooms.Count; i++)
                    {
                        if (currentlyLoadingRooms[i].isLoaded)
                        {
                            loadedRooms.Add(currentlyLoadingRooms[i]);
                            // i-- makes the loop re-check the index that the removal just
                            // refilled.
                            currentlyLoadingRooms.RemoveAt(i--);
                        }
                    }
                }
            }
        }

        void AddRoomsToBuffer(int maxCount)
        {
            // Takes the smaller of the free slots and the rooms left in the queue.
            int count = (maxCount > roomsToLoad.Count) ? roomsToLoad.Count : maxCount;
            for (int i = 0; i < count; i++)
            {
                buffer.Add(roomsToLoad[i]);

            }
            roomsToLoad.RemoveRange(0, count);
        }

        void LoadRoomsInBuffer()
        {
            for (int i = 0; i < buffer.Count; i++)
            {
                buffer[i].Load();
                // Each room moves to the loading list as soon as its Load is requested, so the
                // next HandleBuffer call counts it against the limit.
                currentlyLoadingRooms.Add(buffer[i]);
            }
            buffer.Clear();
        }

    }
}
