/*
 * Asset describing a player cutscene: an arms animator state, a camera animator state and a foley
 * sound, each behind its own flag. Read-only properties expose the serialized fields, and
 * PlayerAnimator.PlayAnimation reads the flags to decide which parts to start.
 */
using UnityEngine;
using GALRANIA.Messages;
using GALRANIA.WorldGen;
using MEC;
using DG.Tweening;
using GALRANIA.Interactables;
using GALRANIA.Audio;
using ch.sycoforge.Decal;

namespace GALRANIA.Animations
{
    [CreateAssetMenu(menuName = "GALRANIA/GameAssets/PlayerCutscene")]
    public class PlayerAnimation : ScriptableObject
    {
        public string friendlyName => _friendlyName;

        public bool hasArmsAnimation => _hasArmsAnimation;
        public string armsStateName => _armsStateName;


        public bool hasCameraAnimation => _hasCameraAnimation;
        public string cameraStateName => _cameraStateName;

        public bool hasFoley => _hasFoley;
        public SoundEventData foleySound => _foleySound;

        [SerializeField] string _friendlyName;
        [SerializeField] string _tag;

        /// <summary>
        /// Each has-flag gates its paired value, and PlayerAnimator skips the state name or sound
        /// when the flag is off.
        /// </summary>
        [SerializeField] bool _hasArmsAnimation;
        [SerializeField] string _armsStateName;

        [SerializeField] bool _hasCameraAnimation;
        [SerializeField] string _cameraStateName;

        [SerializeField] bool _hasFoley;
        [SerializeField] SoundEventData _foleySound;
    }
}
