/*
 * Destroys its own GameObject when the messenger broadcasts that the game has been cleaned up.
 */
using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.Decals {
    public class DecalPool : MonoBehaviour {
        void Awake() {
            Messenger.AddListener(LoadEvents.GameCleanedUp, OnGameCleanedUp);
        }

        void OnGameCleanedUp() {
            Destroy(gameObject);
        }
    }
}
