/*
 * Identifies an observing LookCamera and whether it is the player's, and records when that camera
 * last saw a LookObject.
 */
using UnityEngine;

namespace GALRANIA.LookObjects
{
    public class LookDetector
    {
        public LookCamera observerCamera;
        public float lastObserveTime { get; private set; }
        public bool isPlayer { get; private set; }

        public LookDetector(LookCamera camera, bool isPlayer)
        {
            observerCamera = camera;
            this.isPlayer = isPlayer;
        }

        public void SetObserveTime(float time)
        {
            lastObserveTime = time;
        }
    }
}
