/*
 * Central ticker: keeps one list of ITimer and ticks each entry every frame while a game is
 * running or the menu is shown. A BehaviorTimer is also placed in a TimerContainer, either on the
 * given owner object or on this controller's own object, so it follows that object's lifecycle.
 * Other ITimers are only added to or removed from the list.
 */
using System.Collections.Generic;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.Timers
{
    public class TimerController : MonoBehaviour
    {
        private List<ITimer> timers;

        private TimerContainer thisContainer;
        
        private void Awake()
        {
            Debug.Log("TimerController awake");
            
            timers = new List<ITimer>();
            // This container receives BehaviorTimers registered without an owner object.
            thisContainer = Utilities.FindOrCreateComponent<TimerContainer>(this.gameObject);
        }

        public void RegisterTimer(BehaviorTimer t, GameObject owningObject = null)
        {
            TimerContainer container = owningObject != null ? Utilities.FindOrCreateComponent<TimerContainer>(owningObject) : thisContainer;
            
            container.AddTimer(t);
            timers.Add(t);
        }

        public void UnregisterTimer(BehaviorTimer t, GameObject owningObject = null)
        {
            TimerContainer container = owningObject != null ? Utilities.FindOrCreateComponent<TimerContainer>(owningObject) : thisContainer;
            
            // The timer is removed from the ticking list only if that container holds it; the
            // container's own list is not changed here.
            if (container.HasTimer(t))
            {
                timers.Remove(t);
            }
            
            
            // Destroys only the TimerContainer component, not its GameObject, once the container
            // holds no timers.
            if(container.timerCount == 0 && container) Destroy(container);
        }

        public void RegisterTimer(ITimer timer)
        {
            timers.Add(timer);
        }
        
        public void UnregisterTimer(ITimer timer)
        {
            timers.Remove(timer);
        }
        
        private void Update()
        {
            // Outside gameplay, timers tick only in the menu state; any other non-game state
            // freezes them.
            if (Engine.GameInProgress == false && Engine.GameState != GameState.menu)
                return;
            
            
            for (var t = 0; t < timers.Count; t++)
            {
                timers[t].Tick();
            }
        }
        
        public void CleanupAndReset()
        {
            // Replaces the list, dropping every registration at once, while TimerContainers keep
            // their own lists.
            this.timers = new List<ITimer>();
        }
    }
}
