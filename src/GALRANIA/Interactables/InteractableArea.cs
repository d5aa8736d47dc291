/*
 * A clickable object that broadcasts a messenger event carrying itself when a collider enters its
 * trigger area, and a parameterless event when one leaves. SetBounds resizes that trigger area.
 */
using GALRANIA.Animations;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class InteractableArea : ClickableObject
    {
        [SerializeField]
        private InstanceEventTrigger _areaTrigger;

        protected override void Init()
        {
            base.Init();
            _areaTrigger.onEnterTrigger += OnEnterArea;
            _areaTrigger.onExitTrigger += OnExitArea;
            // The callbacks are attached before the trigger is initialized.
            _areaTrigger.Initialize();
        }

        private void OnEnterArea(Collider collider)
        {
            Messenger.Broadcast(InteractionEvents.OnEnterInteractableArea, this);
        }

        private void OnExitArea(Collider collider)
        {
            Messenger.Broadcast(InteractionEvents.OnExitInteractableArea);
        }

        public void SetBounds(Bounds b)
        {
            _areaTrigger.SetBounds(b);
        }
    }
}
