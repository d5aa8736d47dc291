/*
 * Keeps the player's current followers in a list. Followers add and remove themselves through
 * OnFollowStart and OnFollowEnd, and UI can act on a follower by its list index.
 */
using System.Collections.Generic;
using GALRANIA.UI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GALRANIA.Entities.Followers {
    public class PlayerFollowers : MonoBehaviour {

        [SerializeField] private List<PlayerFollower> _currentFollowers;
        
        public List<PlayerFollower> currentFollowers => _currentFollowers;

        public bool hasFollowers => _currentFollowers.Count > 0;

        private Rewired.Player player;

        private void Awake() {
            player = ReInput.players.GetPlayer(0);
        }

        public void OnFollowStart(PlayerFollower follower) {
            // Add does not check for duplicates; PlayerFollower's own isFollowing guard prevents
            // double entries.
            _currentFollowers.Add(follower);
        }

        public void OnFollowEnd(PlayerFollower follower) {
            _currentFollowers.Remove(follower);
        }

        public void DismissFollower(int index) {
            // Dismiss calls back into OnFollowEnd, which removes the entry, so every later index
            // shifts down by one after this call.
            _currentFollowers[index].Dismiss();
        }

        public void MoveFollowerToPlayer(int index) {
            _currentFollowers[index].MoveAsCloseAsPossibleToPlayer();
        }
        
    }
}
