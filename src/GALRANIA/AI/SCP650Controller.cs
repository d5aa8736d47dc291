/*
 * Keeps one controller alive. After each game load completes, it checks the SCP-650 state flag,
 * and if the flag is set it generates a new SCP650 that immediately follows the player.
 */
using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.AI
{
    public class SCP650Controller : MonoBehaviour
    {
        public bool is650Active {
            get { return GameServices.stateStore.GetBool(SCP650.STATE_FLAG_NAME).Get(); }
        }

        private GameObject entityObject;

        public static SCP650Controller S;

        private void Awake() {
            if (S == null) {
                S = this;
                Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
            } else {
                // Only the duplicate component is destroyed, not its GameObject.
                Destroy(this);
            }
        }

        private void OnDestroy() {
            // Only the instance that subscribed removes the listener, so a destroyed duplicate
            // cannot unhook the live one.
            if (S == this) {
                Messenger.RemoveListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
            }
        }

        private void OnGameLoadComplete() {

            if (GameServices.stateStore.GetBool(SCP650.STATE_FLAG_NAME).Get()) {
                entityObject = GameServices.entityGenerator.GenerateEntity("SCP650");
                entityObject.GetComponent<SCP650>().StartFollowingPlayer();
            }
        }
    }
}
