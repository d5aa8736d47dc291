/*
 * Plays the walk sound when the walk-step animation event fires.
 */
using GALRANIA.Audio;
using UnityEngine;

namespace GALRANIA.AI
{
    public class SpikeAnimationEvents : MonoBehaviour
    {
        [SerializeField] private SoundEventData _walkSound;
        private void WalkStep() {
            _walkSound.Play();
        }
    }
}
