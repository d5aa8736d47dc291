/*
 * A clickable object that runs the base click and then plays buttonSound on its own game object,
 * unless _playSoundOnClick is turned off. The door, elevator and action buttons in this folder
 * build on it.
 */
using GALRANIA.Streaming;
using UnityEngine;
using UnityEngine.Events;
using GALRANIA.Animations;
using GALRANIA.Audio;
using DG.Tweening;
using MEC;

namespace GALRANIA.Interactables
{
    public class Button : ClickableObject
    {
        [SerializeField]
        protected SoundEventData buttonSound;
        [SerializeField]
        private bool _playSoundOnClick = true;

        protected override void Init()
        {
            base.Init();
        }

        //No animation on button
        public override void OnClick()
        {
            base.OnClick();

            if (_playSoundOnClick)
                buttonSound.Play(this.gameObject);
        }
    }
}
