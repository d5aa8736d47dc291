/*
 * A ScriptableObject asset that holds a click event, so several objects can share one configured
 * response and fire it with the invoking GameObject.
 */
using UnityEngine;

namespace GALRANIA.Entities.Callbacks {
    
    [CreateAssetMenu(menuName = "GALRANIA/EntityCallbacks/OnClick")]
    public class OnClickCallback : ScriptableObject {
        
        public OnClickEvent onClick;
        
        /// <summary>
        /// Passes the invoker straight to the event, and does nothing if no event is assigned.
        /// </summary>
        public void Invoke(GameObject invoker) {
            if (onClick != null) {
                onClick.Invoke(invoker);
            }
        }
        
    }
}
