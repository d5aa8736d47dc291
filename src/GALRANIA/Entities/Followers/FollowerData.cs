/*
 * Serializable name and icon pair used for a follower's hint messages and UI icon.
 */
using System;
using UnityEngine;

namespace GALRANIA.Entities.Followers {
    [Serializable]
    public class FollowerData {
        public string followerName;
        public Sprite followerIcon;
    }
}
