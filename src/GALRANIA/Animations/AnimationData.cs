/*
 * Serializable pair of an animation clip and a playback speed limited to 0–10, exposed read-only
 * for the players that use it.
 */
using System;
using UnityEngine;

namespace GALRANIA.Animations
{
    [Serializable]
    public class AnimationData
    {
        public AnimationClip clip => _clip;
        public float speed => _speed;

        [SerializeField] private AnimationClip _clip;
        [SerializeField] [Range(0, 10f)] float _speed = 1;
    }
}
