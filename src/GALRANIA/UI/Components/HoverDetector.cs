/*
 * Turns pointer enter and exit on a UI element into delegate callbacks and tracks whether the
 * pointer is currently over it.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

namespace GALRANIA.UI.Components {
    
    public class HoverDetector : MonoBehaviour,IPointerEnterHandler, IPointerExitHandler {

        public OnHoverBegin onHoverBegin;
        public OnHoverEnd onHoverEnd;
        
        public bool isHovering { get; private set; } = false;
        
        public delegate void OnHoverBegin(PointerEventData eventData);

        public delegate void OnHoverEnd(PointerEventData eventData);
        
        public void OnPointerEnter(PointerEventData eventData) {
            // The flag is updated before invoking, so handlers already see the new state. Invoke
            // has no null check, so both delegates need at least one subscriber.
            isHovering = true;
            onHoverBegin.Invoke(eventData);
        }

        public void OnPointerExit(PointerEventData eventData) {
            isHovering = false;
            onHoverEnd.Invoke(eventData);
        }
    }
}
