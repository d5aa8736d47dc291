/*
 * A streamable tank that spawns a set number of Fish, drives every fish's update from its own
 * Update, and destroys their GameObjects when the tank is destroyed. Fish ask it for bounds checks
 * and for the centre to steer back to, which is the fishParent transform.
 */
using System.Collections.Generic;
using GALRANIA.Streaming;
using UnityEngine;

namespace GALRANIA.Entities {
    public class FishTank : SimpleStreamableObject {

        [SerializeField] private List<GameObject> fishPrefabs;
        
        [SerializeField] private MinMax randomScaleFactor = new MinMax(0.85f, 1.2f);
        
        
        [SerializeField] private int numberOfFish;
        
        [SerializeField] private Collider _swimBounds;

        [SerializeField] private Transform fishParent;
        
        
        private List<Fish> spawnedFish;

        public Transform tankCenter => fishParent;
        
        public Bounds tankBounds => _swimBounds.bounds;
        
        /// <summary>
        /// Each fish gets a random prefab, a random position and a random scale factor, and is
        /// parented under fishParent. An empty fishPrefabs list would fail when indexing.
        /// </summary>
        private void Start() {
            spawnedFish = new List<Fish>();
            for (int i = 0; i < numberOfFish; i++) {
                GameObject spawnedFishObject = Instantiate(fishPrefabs[Random.Range(0, fishPrefabs.Count)], GetRandomSpawnPoint(), Quaternion.identity, fishParent);
                spawnedFishObject.transform.localScale *= randomScaleFactor.Get();
                Fish spawnedFish = new Fish(this, spawnedFishObject);
                this.spawnedFish.Add(spawnedFish);
            }

            // Making the bounds collider a trigger keeps it from physically blocking the fish,
            // while its bounds are still read for containment.
            _swimBounds.isTrigger = true;
        }

        private void Update() {
            for (int i = 0; i < spawnedFish.Count; i++) {
                spawnedFish[i].OnUpdate();
            }
        }

        void OnDestroy() {
            // spawnedFish is created in Start, so it can still be null if the tank is destroyed
            // before Start has run.
            if (spawnedFish != null) {
                for (int i = 0; i < spawnedFish.Count; i++) {
                    spawnedFish[i].Kill();
                }
            }
        }
        
        public bool IsInBounds(GameObject gameObject) {
            // Tests the object's world position against the collider's axis-aligned world bounds.
            return tankBounds.Contains(gameObject.transform.position);
        }
        
        public Vector3 GetRandomSpawnPoint() {
            // The offsets come from the bounds' extents but are centred on tankCenter, not on the
            // bounds centre. For example, with extents (2, 1, 3) and the centre at (10, 0, 0), x
            // falls in 8–12.
            return new Vector3(Random.Range(-tankBounds.extents.x, tankBounds.extents.x), Random.Range(-tankBounds.extents.y, tankBounds.extents.y), Random.Range(-tankBounds.extents.z, tankBounds.extents.z)) + tankCenter.position;
        }
    }
}
