/*
 * Starts a NodeCanvas state machine one MEC frame after the object is enabled and stops it on
 * disable. It can optionally hide the listed renderers so the state machine decides when the
 * entity is shown.
 */
using System.Collections.Generic;
using MEC;
using NodeCanvas.StateMachines;
using UnityEngine;

namespace GALRANIA.AI {
    public class StandardFSMEntity : MonoBehaviour {

        [SerializeField] private FSMOwner _fsmOwner;
        private CoroutineHandle enableRoutine;
        [SerializeField, Tooltip("Let the FSM handle showing / animating the entity on start")]
        private bool _startWithRenderingDisabled;
        [SerializeField] private List<Renderer> _renderers;

        private void OnEnable() {
            enableRoutine = Timing.RunCoroutine(_AsyncEnable());

            if (_startWithRenderingDisabled) {
                for (int i = 0; i < _renderers.Count; i++) {
                    _renderers[i].enabled = false;
                }
            }
        }

        private IEnumerator<float> _AsyncEnable() {
            // In MEC, yielding negative infinity waits one frame, so the state machine starts
            // after all other components have been enabled.
            yield return float.NegativeInfinity;
            _fsmOwner.StartBehaviour();
        }

        private void OnDisable() {
            // This stops a start that is still pending, so a quick enable and disable never leaves
            // the state machine running.
            enableRoutine.IsRunning = false;
            _fsmOwner.StopBehaviour(true);
        }
    }
}
