/*
 * Runs the normal button click, then calls a delegate supplied through SetAction; if no action has
 * been set, an error is logged instead.
 */
using GALRANIA.Streaming;
using System;
using UnityEngine;
using UnityEngine.Events;
using GALRANIA.Animations;
using GALRANIA.Audio;
using DG.Tweening;
using MEC;

namespace GALRANIA.Interactables
{
    [ObsoleteAttribute]
    [Serializable]
    public class ActionDrivenButton : Interactables.Button
    {
        private Action clickAction;

        public void SetAction(Action action)
        {
            clickAction = action;
        }

        public override void OnClick()
        {
            // The base click runs first, even when no action has been set.
            base.OnClick();
            if (clickAction != null)
            {
                clickAction();
            }
            else
            {
                Debug.LogError("Error, click action must be initialized before using!");
            }
        }
    }
}
