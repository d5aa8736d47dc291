/*
 * Builds a GeneratedRadialGridMap from floor assets, one floor at a time over several frames.
 * Generate starts a coroutine on the update segment in play mode, or on the editor update segment
 * otherwise. The coroutine seeds UnityEngine.Random, runs one reused floor generator for each
 * floor asset, and appends each result. It then publishes the map and raises onMapGenerated.
 */
using System.Collections.Generic;
using MEC;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [CreateAssetMenu(menuName = "GALRANIA/Maps/RadialMapGenerator")]
    public class RadialMapGenerator : MapGenerator
    {
        [SerializeField] private RadialGridFloor[] _floors;
        [SerializeField] private CoreRoomData _coreRoomData;
        [SerializeField] private GridSizeData _data;
        [SerializeField] private RoomPrefabCreator _prefabCreator;
        [SerializeField] private RGClusterGenerationParams _generationParams;
        
        [HideInInspector] public MapGeneratedEvent onMapGenerated;

        [OdinSerialize] private IMapServiceCollection _mapServices;
        
        private GeneratedRadialGridMap _generatedMap;

        public override void Generate(int seedHash)
        {
            // Any listener added before this call is dropped, so subscribe after calling Generate;
            // the coroutine waits at least a frame before raising the event.
            onMapGenerated = null; // Clear the listeners
            Timing.RunCoroutine(_Generate(seedHash), Application.isPlaying ? Segment.Update : Segment.EditorUpdate);
        }

        private IEnumerator<float> _Generate(int seedHash)
        {
            Debug.Log("Generating radial map");
            isGenerating = true;
            
            yield return Timing.WaitForOneFrame;
            
            // Resets the global UnityEngine.Random state from seedHash before any floor is
            // generated.
            Random.InitState(seedHash);

            _generatedMap = new GeneratedRadialGridMap(_prefabCreator, _coreRoomData, _data);
            
            // Generate the floors
            RadialFloorGenerator floorGenerator = new RadialFloorGenerator();
            
            // Let the floor generators handle the floor placing
            for (int i = 0; i < _floors.Length; i++)
            {
                // The same generator is reused for every floor, so its generatedFloor is read
                // before the next Generate call; the loop polls isGenerating once per frame until
                // it finishes.
                floorGenerator.Generate(_floors[i], _generationParams);

                while (floorGenerator.isGenerating)
                {
                    yield return Timing.WaitForOneFrame;
                }
                
                // Add in the floor
                _generatedMap.AddGeneratedFloor(floorGenerator.generatedFloor);
            }

            _generatedMap.placer = this.placer;

            // isGenerated becomes true only after generatedMap is assigned, so code that sees it
            // set can read the map.
            generatedMap = _generatedMap;

            isGenerating = false;
            isGenerated = true;

            // Broadcast the radial grid map
            if (onMapGenerated != null)
            {
                onMapGenerated(_generatedMap);
            }
        }

        /// <summary>
        /// Returns the list built by the configured service collection.
        /// </summary>
        public override List<IMapService> GetServiceInstances()
        {
            return _mapServices.GetServices();
        }
    }
}
