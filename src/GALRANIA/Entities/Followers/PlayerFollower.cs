/*
 * Lets an NPC start or stop following the player. It registers with the player's PlayerFollowers
 * controller, shows a hint, and raises UnityEvents that other components use to move the NPC. The
 * controller reference is only set once a game load has completed, so a follow call before that
 * point has no controller to register with.
 */
using GALRANIA.Messages;
using GALRANIA.UI;
using UnityEngine;

namespace GALRANIA.Entities.Followers {
    public class PlayerFollower : MonoBehaviour {

        [SerializeField] private FollowerData _followerData;
        
        public FollowerData followerData => _followerData;
        
        private PlayerFollowers playerFollowersController;

        public bool isFollowing { get; private set; }

        public StartFollowingEvent onStartFollowing;
        public StopFollowingEvent onStopFollowing;
        public MoveToPlayerEvent onMoveToPlayer;
        

        private void Awake() {
            // Covers followers that appear after the game has already loaded, when the
            // GameLoadComplete message has already been sent.
            if (Engine.GameInProgress) OnGameLoadComplete();
        }

        private void OnEnable() {
            Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
        }

        private void OnDisable() {
            Messenger.RemoveListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
        }

        private void OnGameLoadComplete() {
            playerFollowersController = Engine.player.playerFollowers;
        }

        public void StartFollowing(bool displayMessage = true) {
            // This guard stops the same follower from being added to the controller's list twice.
            if (isFollowing) return;
            OnStartFollowing(displayMessage);
        }

        private void OnStartFollowing(bool displayMessage = true) {
            // Registering comes before the flag, the hint and the event, so listeners on
            // onStartFollowing already see this follower in the controller's list.
            playerFollowersController.OnFollowStart(this);
            isFollowing = true;
            if (displayMessage) {
                HintMessageData message = new HintMessageData("playerFollowerStartHint", "Player Follower Start Hint", $"{_followerData.followerName} has started following you. Hold G to dismiss", _followerData.followerIcon);
                GameServices.ui.hud.hintDisplay.DisplayMessage(message);
            }
            onStartFollowing?.Invoke();
        }

        public void StopFollowing() {
            // Only this explicit stop path checks the state; Dismiss goes straight to
            // OnStopFollowing.
            if (!isFollowing) {
                Debug.LogError("Follower is not following");
                return;
            }
            OnStopFollowing();
        }

        public void Dismiss() {
            // Marks the stop as player-initiated so onStopFollowing listeners can tell a dismissal
            // from a normal stop.
            OnStopFollowing(true);
        }

        public void MoveAsCloseAsPossibleToPlayer() {
            // Only raises the event; the actual movement is up to whatever is subscribed to it.
            onMoveToPlayer?.Invoke();
        }

        /// <summary>
        /// Unlike starting, the stop hint is always shown. The event gets the dismissal flag last,
        /// after the controller list and state have been updated.
        /// </summary>
        private void OnStopFollowing(bool dismissedByPlayer = false) {
            playerFollowersController.OnFollowEnd(this);
            isFollowing = false;
            HintMessageData message = new HintMessageData("playerFollowerStopHint", "Player Follower Stop Hint", $"{_followerData.followerName} has stopped following you.", _followerData.followerIcon);
            GameServices.ui.hud.hintDisplay.DisplayMessage(message);
            onStopFollowing?.Invoke(dismissedByPlayer);
        }
        
    }
}
