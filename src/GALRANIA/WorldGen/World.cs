/*
 * Sets up the world as a coroutine. It registers itself as Engine.world, stores the loader and
 * parameters and picks the map database's starting map. It then runs Map._LoadMap on a new Map and
 * waits for it to finish. _SaveAsync likewise waits on the current map's save coroutine.
 */
using GALRANIA.SaveLoad;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.WorldGen {
    public class World : MonoBehaviour {

        Map _currentMap;
        public Map currentMap { get { return _currentMap; } }

        GameLoader gameLoader;
        GameParams _gameParams;
        public GameParams gameParams { get { return _gameParams; }}

        public IEnumerator<float> _GenerateWorld(GameLoader gameLoader, GameParams gameParams, string saveFile = null) {
            // Waits one frame before any setup happens.
            yield return float.NegativeInfinity;
            Engine.world = this;
            this.gameLoader = gameLoader;
            _gameParams = gameParams;

            GALRANIA.World.MapData startingMap = null;
            if(gameLoader.isNewGame) {
                startingMap = GameServices.assetCaches.databaseStore.mapDatabase.startingMap;
            } else {
                startingMap = GameServices.assetCaches.databaseStore.mapDatabase.startingMap;
            }

            _currentMap = new Map();
            // WaitUntilDone keeps this coroutine suspended until the map load finishes, so
            // anything waiting on _GenerateWorld resumes only after the map has loaded.
            yield return MEC.Timing.WaitUntilDone(MEC.Timing.RunCoroutine(_currentMap._LoadMap(startingMap, gameParams, saveFile)));
        }

        public IEnumerator<float> _SaveAsync(string saveFile) {
            yield return MEC.Timing.WaitUntilDone(MEC.Timing.RunCoroutine(currentMap._SaveAsync(saveFile)));
        }
    }
}
