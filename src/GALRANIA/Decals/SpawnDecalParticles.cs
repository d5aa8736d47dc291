using UnityEngine;

namespace GALRANIA.Decals {
    public class SpawnDecalParticles : MonoBehaviour {

        [SerializeField] private GameObject _particlePrefab;

        private GameObject _instance;

        void OnEnable() {
            // Spawns at the parent's local origin, and does so again on every enable, replacing
            // the reference to the previous instance.
            _instance = Instantiate(_particlePrefab, Vector3.zero, Quaternion.identity, transform);
        }
    }
}
