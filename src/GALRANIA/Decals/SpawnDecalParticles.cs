using UnityEngine;

namespace GALRANIA.Decals {
    public class SpawnDecalParticles : MonoBehaviour {

        [SerializeField] private GameObject _particlePrefab;

        private GameObject _instance;

        void OnEnable() {
            // Spawns at the parent's local origin, and does so again on every enable, replacing
            // the previous instance.
            if (_instance != null) Destroy(_instance);
            _instance = Instantiate(_particlePrefab, transform.position, Quaternion.identity, transform);
        }
    }
}
