/*
 * Sweeps a line of decal printers outward from this object toward a target, as a timed wave. On
 * Awake, InstantiatePrinters places the printers as disabled children at even steps along the
 * forward axis, and OnDrawGizmos marks the same spots in the editor. FireAt starts the _Fire
 * coroutine unless a wave is already running. _Fire turns the cannon to face the target and waits
 * _waveDelay. It then turns each printer on for two frames, in order from the cannon outward, and
 * pauses between printers.
 */
using LlockhamIndustries.Decals;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.AI
{
    public class SCP106Cannon : MonoBehaviour
    {
        [SerializeField, Tooltip("The corrosion wave's range")] private float _waveLength;
        [SerializeField, Tooltip("How many printers to have")] private int _numberOfPrinters;
        [SerializeField, Tooltip("The prefab to use to generate the corrosion")] private GameObject _printerPrefab;
        [SerializeField, Tooltip("The delay between the cannon firing and the wave beginning")] private float _waveDelay;
        [SerializeField, Tooltip("How long it takes for the wave to complete")] private float _waveDuration;

        public bool isFiring { get; private set; }

        private List<Printer> _printers;

        private void Awake()
        {
            InstantiatePrinters();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            var end = transform.position + (transform.forward * _waveLength);
            Gizmos.DrawLine(transform.position, end);
            // Uses the same spacing as InstantiatePrinters, so each short downward line marks
            // where a printer sits.
            var fragmentLength = _waveLength / _numberOfPrinters;
            for (int i = _numberOfPrinters; i >= 0; i--)
            {
                var pos = transform.position + (transform.forward * fragmentLength * i);
                var end2 = pos;
                end2.y -= 1.5f;
                Gizmos.DrawLine(pos, end2);
            }
        }

        private void InstantiatePrinters()
        {
            _printers = new List<Printer>();
            var fragmentLength = _waveLength / _numberOfPrinters;
            // Counts down from _numberOfPrinters to zero, so it makes one more printer than the
            // field holds, at distances from _waveLength down to 0. With _waveLength 10 and 5
            // printers the step is 2, and printers go at 10, 8, 6, 4, 2 and 0; list index 0 is the
            // farthest.
            for (int i = _numberOfPrinters; i >= 0; i--)
            {
                var pos = transform.position + (transform.forward * fragmentLength * i);
                // The printers are parented to the cannon, so when _Fire rotates the cannon the
                // whole line swings toward the target with it.
                var printer = Instantiate(_printerPrefab, pos, Quaternion.identity, transform).GetComponent<Printer>();
                printer.enabled = false;
                _printers.Add(printer);
            }
        }

        public void FireAt(Transform target)
        {
            // Calls made while a wave is running are ignored.
            if (isFiring) return;
            MEC.Timing.RunCoroutine(_Fire(target));
        }

        private void LookAtTarget(Transform target)
        {
            transform.rotation = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
        }

        private IEnumerator<float> _Fire(Transform target)
        {
            isFiring = true;
            transform.rotation = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
            yield return MEC.Timing.WaitForSeconds(_waveDelay);

            var timePerPrinter = _waveDuration / _numberOfPrinters;
            // Walks the list backwards, so the wave starts at the printer on the cannon and ends
            // at the one _waveLength away.
            for (int i = _printers.Count - 1; i >= 0; i--)
            {
                _printers[i].enabled = true;
                // Each MEC yield of negative infinity waits a single frame, so the printer stays
                // enabled for two frames before it is turned off.
                yield return float.NegativeInfinity;
                yield return float.NegativeInfinity;
                _printers[i].enabled = false;
                yield return MEC.Timing.WaitForSeconds(timePerPrinter);
            }
            isFiring = false;
        }
    }
}
