using UnityEngine.EventSystems;
using UnityEngine;

namespace GALRANIA.UI.Components {
    /// <summary>
    /// Forwards pointer clicks on this UI element to the onClickDetected delegate. Invoke is called
    /// without a null check, so a subscriber must exist.
    /// </summary>
    public class ClickDetector : MonoBehaviour, IPointerClickHandler {

        public OnClickDetected onClickDetected;
        
        public void OnPointerClick(PointerEventData eventData) {
            onClickDetected.Invoke(eventData);
        }
    }
}
