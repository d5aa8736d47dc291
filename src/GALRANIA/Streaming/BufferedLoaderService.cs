/*
 * Throttles asynchronous loads on a MEC coroutine that wakes every _checkBufferTick seconds. On
 * each tick, if items wait in actionsToLoad and loadingActions holds fewer than
 * _maxSimultaneousActions, the free slots' worth of items move into buffer. LoadItemsInBuffer then
 * calls Load on each and empties buffer. After that, entries in loadingActions that report
 * isLoaded are dropped. Start launches the loop, Stop ends it through its MEC handle, and
 * isRunning reads that same handle.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Streaming
{
    [System.Serializable]
    public class BufferedLoaderService
    {
        [SerializeField]
        private float _checkBufferTick = 0.5f;

        [SerializeField]
        private int _maxSimultaneousActions = 2;

        /// <summary>
        /// Prepared but not yet loaded
        /// </summary>
        List<IAsyncLoadable> actionsToLoad;

        List<IAsyncLoadable> loadingActions;

        /// <summary>
        /// Currently loading buffered items
        /// </summary>
        List<IAsyncLoadable> buffer;

        CoroutineHandle bufferRoutine;

        public bool isRunning => bufferRoutine.IsRunning;

        public void Start()
        {
            bufferRoutine = Timing.RunCoroutine(_HandleStreamBuffer());
        }

        public void Stop()
        {
            bufferRoutine.IsRunning = false;
        }

        public void LoadActions(IList<IAsyncLoadable> actions)
        {
        }

        IEnumerator<float> _HandleStreamBuffer()
        {
            while (true)
            {
                if (actionsToLoad.Count > 0)
                {
                    if (loadingActions.Count < _maxSimultaneousActions)
                    {
                        // Free slots are the limit minus the in-flight count; with a limit of 2
                        // and 1 in flight, at most one item moves, and fewer if the queue is
                        // shorter.
                        AddItemsToBuffer(_maxSimultaneousActions - loadingActions.Count);
                        LoadItemsInBuffer();
                    }
                }
                if (loadingActions.Count > 0)
                {
                    // Walks backwards so RemoveAt does not shift the entries still to be checked.
                    for (int i = loadingActions.Count - 1; i >= 0; i--)
                    {
                        if (loadingActions[i].isLoaded)
                            loadingActions.RemoveAt(i);
                    }
                }

                yield return Timing.WaitForSeconds(_checkBufferTick);
            }
        }

        void AddItemsToBuffer(int maxCount)
        {
            // Caps the move at the queue length; the moved items are removed from the front, so
            // the queue keeps its order.
            int count = Mathf.Min(maxCount, actionsToLoad.Count);
            for (int i = 0; i < count; i++)
            {
                buffer.Add(actionsToLoad[i]);
            }
            actionsToLoad.RemoveRange(0, count);


        }

        void LoadItemsInBuffer()
        {
            for (int i = 0; i < buffer.Count; i++)
            {
                buffer[i].Load();
            }
            buffer.Clear();
        }
    }

}
