/*
 * A clickable duck that plays its sax sound event and blocks clicks until that play hands control
 * back.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using MEC;
using UnityEngine;

namespace GALRANIA.Ducks {

    public class SaxDuck : SimpleStreamableObject {
        [SerializeField] private SoundEventData _saxSounds;
        [SerializeField] private ActionDrivenClickable _clickable;

        public override void OnStreamableEnable(IStreamableParent parent) {
            _clickable.Register(OnClick);
            _clickable.EnableInteraction();
        }

        void OnClick() {
            _clickable.DisableInteraction();
            // Reenable is passed as Play's third argument; clicking stays off until Play invokes
            // it.
            _saxSounds.Play(null, true, Reenable);
        }

        void Reenable() {
            _clickable.EnableInteraction();
        }
    }
}
