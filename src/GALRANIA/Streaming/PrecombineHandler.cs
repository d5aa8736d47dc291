/*
 * Streams one precombine's contents in and out. Enable starts a coroutine that activates the root
 * object and waits a frame. It then reads the streamable, dependent and key-needing components
 * from the Precombine and injects the parent's deterministic save key. It enables the streamables
 * and, a frame later, notifies the dependents. Finally it waits for the precombine's own
 * initialization before marking the handler enabled and raising onPrecombineEnabled. Disable and
 * Cancel stop both coroutine handles and deactivate the root; only Disable notifies streamables,
 * resets currentState and raises onPrecombineDisabled.
 */
using GALRANIA.SaveLoad;
using GALRANIA.Utils;
using JetBrains.Annotations;
using MEC;
using System;
using System.Collections.Generic;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace GALRANIA.Streaming
{
    /// <summary>
    /// A plain serializable class rather than a component; it is built through its constructor with
    /// the precombine object, the root to toggle and the owning parent.
    /// </summary>
    [System.Serializable]
    public class PrecombineHandler
    {
        #region Public Fields

        #endregion

        #region Private Fields

        /// <summary>
        /// Replaced by the precombine's own array one frame after activation starts.
        /// </summary>
        private IStreamableObject[] streamableObjects = new IStreamableObject[50];
		private IStreamableDependent[] dependents;
        
        private INeedsDeterministicSaveKey[] componentsNeedingKey;

        /// <summary>
        /// Handle to the precombine initialization coroutine, kept so Disable and Cancel can stop
        /// it.
        /// </summary>
        private CoroutineHandle lightsRoutine;

        /// <summary>
        /// Handle to the activation coroutine, stopped by Disable and Cancel.
        /// </summary>
        private CoroutineHandle activateRoutine;

        private Transform precombineRoot;

        /// <summary>
        /// Supplies the save key and is passed to each streamable and to the precombine's
        /// initialization.
        /// </summary>
        private IStreamableParent parent;
        #endregion

        #region Properties

        /// <summary>
        /// Returns the Precombine component's transform, not precombineRoot.
        /// </summary>
        public Transform transform { get { return precombine.transform; } }

        /// <summary>
        /// True from the start of activation until it completes or Cancel runs.
        /// </summary>
        public bool isStreaming { get; private set; }
        /// <summary>
        /// Set only after the precombine's initialization has finished; cleared by Disable.
        /// </summary>
        public bool isFullyLoaded { get; private set; }

        /// <summary>
        /// Moves from disabled to enabling to enabled during activation, and back to disabled in
        /// Disable.
        /// </summary>
        public LoadedPrecombineState currentState { get; private set; }

        public Precombine precombine { get; private set; }

        public PrecombineEnabledEvent onPrecombineEnabled;
        public PrecombineDisabledEvent onPrecombineDisabled;
        #endregion

        #region MonoBehaviour's

        /// <summary>
        /// Only resolves the Precombine component and stores references; nothing is activated until
        /// Enable.
        /// </summary>
        public PrecombineHandler(GameObject precombineObjectRef, Transform precombineRoot, IStreamableParent parent)
        {
            precombine = precombineObjectRef.GetComponent<Precombine>();
            this.precombineRoot = precombineRoot;
            this.parent = parent;
        }
        #endregion

        #region Methods

        public void Enable()
        {
            // Enabling is accepted only from the disabled state, so a second Enable while enabling
            // or enabled just logs an error.
            if (currentState != LoadedPrecombineState.disabled)
            {
                Debug.LogError("Error, precombine is already enabled");
                return;
            }
            
            // The RealtimeUpdate segment lets activation advance independently of Time.timeScale.
            activateRoutine = Timing.RunCoroutine(_ActivatePrecombine(), Segment.RealtimeUpdate);
        }

        private IEnumerator<float> _ActivatePrecombine()
        {
            isStreaming = true;
            currentState = LoadedPrecombineState.enabling;
            // The root is activated first so its components are enabled before their arrays are
            // read a frame later.
            precombineRoot.gameObject.SetActive(true);
            
            yield return Timing.WaitForOneFrame;

            // The handler's arrays are replaced here by references to the precombine's arrays.
            streamableObjects = precombine.streamables;
            dependents = precombine.dependents;
            componentsNeedingKey = precombine.componentsNeedingKey;
            
            EnableStreamables();
            yield return Timing.WaitForOneFrame;
            // Dependents are told the chunk loaded one frame after the streamables were enabled.
            EnableDependentStreamables();
            
            // Run under its own handle so Disable and Cancel can stop initialization separately
            // from activation.
            lightsRoutine = Timing.RunCoroutine(_AsyncInitializePrecombine(), Segment.RealtimeUpdate);
            
            yield return Timing.WaitUntilDone(lightsRoutine);

            isStreaming = false;
            isFullyLoaded = true;
            currentState = LoadedPrecombineState.enabled;
            onPrecombineEnabled?.Invoke(this);
        }

        private void EnableStreamables()
        {
            try
            {
                // Keys are injected into every key-needing component before any streamable is
                // enabled.
                for (int i = 0; i < componentsNeedingKey.Length; i++)
                {
                    componentsNeedingKey[i].InjectKey(parent.deterministicSaveKey);
                }
                
                for (int i = 0; i < streamableObjects.Length; ++i)
                {
                    streamableObjects[i].OnStreamableEnable(parent);
                }
            }
            catch (Exception e)
            {
                // Both loops share one try block, so an exception skips all remaining items; the
                // coroutine still continues.
                Debug.LogException(new StreamableException(string.Format("Streamable child of PrecombineHandler for {0} failed to initialize", precombine.name)));
                Debug.LogException(e);
            }
        }

        private void EnableDependentStreamables()
        {
	        try
	        {
		        // Same pattern as EnableStreamables: the first exception skips the remaining
		        // dependents and is logged twice.
		        for (int i = 0; i < dependents.Length; i++)
		        {
			        dependents[i].OnChunkLoaded();
		        }
	        }
	        catch (Exception e)
	        {
		        Debug.LogException(new StreamableException(string.Format("Streamable child of PrecombineHandler for {0} failed to initialize", precombine.name)));
		        Debug.LogException(e);
	        }
        }
        
        private IEnumerator<float> _AsyncInitializePrecombine()
        {
	        yield return Timing.WaitForOneFrame; // Wait for lights to initialize after activating them (scriptwide OnEnable, so technically the next frame)
            // Unity's null comparison also catches a destroyed Precombine, ending initialization
            // quietly.
            if (precombine == null) yield break; // Precombine was deleted while waiting

            yield return Timing.WaitUntilDone(Timing.RunCoroutine(precombine._InitializePrecombine(parent), Segment.RealtimeUpdate));
        }

        /// <summary>
        /// Not guarded by currentState; it notifies streamables, stops both coroutines, cleans up
        /// and deactivates the root.
        /// </summary>
        public void Disable()
        {
            try
            {
                for (var i = 0; i < streamableObjects.Length; i++)
                {
                    streamableObjects[i].OnStreamableDisable();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(new StreamableException(string.Format("Streamable child of PrecombineHandler for {0} failed to unload properly", precombine.name)));
                Debug.LogException(e);
            }
            // Clearing IsRunning stops the MEC coroutines, so a Disable during enabling halts
            // activation mid-way.
            activateRoutine.IsRunning = false;
            lightsRoutine.IsRunning = false;

            precombine.Cleanup();

            precombineRoot.gameObject.SetActive(false);
            isFullyLoaded = false;
            currentState = LoadedPrecombineState.disabled;
            onPrecombineDisabled?.Invoke(this);
         }

        /// <summary>
        /// Aborts activation like Disable, but without notifying streamables or raising the event.
        /// It clears only isStreaming, leaving currentState and isFullyLoaded as they are.
        /// </summary>
        public void Cancel()
        {
            activateRoutine.IsRunning = false;
            lightsRoutine.IsRunning = false;

            precombine.Cleanup();

            precombineRoot.gameObject.SetActive(false);
            isStreaming = false;
        }

		#endregion
	}
}
