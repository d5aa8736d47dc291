/*
 * Runs a MEC coroutine that checks Engine.GameInProgress once per frame and invokes the callback
 * once, as soon as that flag is true.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace GALRANIA.Streaming
{
    public class GameLoadCallback
    {
        public void WaitForGameLoad(System.Action onComplete)
        {
            Timing.RunCoroutine(_WaitForGameLoad(onComplete));
        }

        private IEnumerator<float> _WaitForGameLoad(System.Action callback)
        {
            while (!Engine.GameInProgress)
            {
                yield return float.NegativeInfinity;
            }
            callback();
        }
    }
}
