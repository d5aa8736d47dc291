/*
 * A serializable bundle of the map services this map uses, assigned in the inspector. Seven of
 * them also have typed getters for direct access. The core room discovery event service is
 * reachable only through GetServices, which returns all eight services.
 */
using System;
using System.Collections.Generic;
using GALRANIA.Audio;
using GALRANIA.Streaming.RadialGridMap;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.WorldGen
{
    [Serializable]
    public class LCZMapServices : IMapServiceCollection
    {
        [SerializeField] private RoomStreamer _roomStreamer;
        [SerializeField] private RadialGridMapLocationService _locationService;
        [SerializeField] private RadialGridMapGridService _gridService;
        [SerializeField] private EnvironmentalAudioService _envAudioService;
        [SerializeField] private AmbientMusicControllerLCZ _ambMusicService;
        [SerializeField] private RoomSignService _roomSignService;
        [SerializeField] private PatreonOfficeService _patreonOfficeService;
        [SerializeField] private CoreRoomDiscoveryEventService _coreRoomEventService;

        public RoomStreamer roomStreamer { get { return _roomStreamer; } }
        public RadialGridMapLocationService locationService { get { return _locationService; } }
        public RadialGridMapGridService gridService { get { return _gridService; } }
        public EnvironmentalAudioService envAudioService { get { return _envAudioService; } }
        public AmbientMusicControllerLCZ ambMusicService { get { return _ambMusicService; } }
        public RoomSignService roomSignService { get { return _roomSignService; } }
        public PatreonOfficeService patreonOfficeService { get { return _patreonOfficeService; } }

        /// <summary>
        /// Each call builds a fresh list, so callers can change it without touching these fields;
        /// the order is streamer, location, grid, environmental audio, ambient music, room sign,
        /// office, core room event.
        /// </summary>
        public List<IMapService> GetServices()
        {
            return new List<IMapService>()
            {
                _roomStreamer,
                _locationService,
                _gridService,
                _envAudioService,
                _ambMusicService,
                _roomSignService,
                _patreonOfficeService,
                _coreRoomEventService
            };
        }
    }
}
