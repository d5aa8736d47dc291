/*
 * Holds a serialized list of BetterTimers on a GameObject and sets each timer's duration once in
 * Awake. It registers the timers with the global timer controller while the object is enabled, so
 * they are ticked only during that time.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.Timers
{
    public class BetterTimerContainer : MonoBehaviour
    {
        [SerializeField] private List<BetterTimer> _timers;
        public List<BetterTimer> timers => _timers;

        private void Awake()
        {
            for (int i = 0; i < _timers.Count; i++)
            {
                _timers[i].Initialize();
            }
        }
        
        /// <summary>
        /// Registering on each enable and unregistering on each disable keeps the controller's list
        /// free of timers on inactive objects.
        /// </summary>
        private void OnEnable()
        {
            for (int i = 0; i < _timers.Count; i++)
            {
                GameServices.timerController.RegisterTimer(_timers[i]);
            }
        }
        
        private void OnDisable()
        {
            for (int i = 0; i < _timers.Count; i++)
            {
                GameServices.timerController.UnregisterTimer(_timers[i]);
            }
        }
    }
}
