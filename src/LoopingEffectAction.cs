/*
 * Start runs Loop as a coroutine hosted on the player's MonoBehaviour, calling OnUpdate once per
 * frame until Stop. Stop ends the coroutine only if one is tracked, and always calls OnStop.
 */
using System.Collections;
using UnityEngine;

public abstract class LoopingEffectAction : ScriptableObject, ILoopingAction
{
    public string friendlyName;

    private Coroutine loopRoutine;

    public abstract void OnUpdate();

    public IEnumerator Loop()
    {

        while (true)
        {
            OnUpdate();
            yield return null;
        }

    }

    protected virtual void OnStart() { }

    protected virtual void OnStop() { }

    public virtual void Initialize() { }

    public void Start()
    {
        // StartCoroutine runs Loop up to its first yield right away, so OnUpdate runs once before
        // OnStart.
        loopRoutine = Engine.player.StartCoroutine(Loop());

        OnStart();
    }

    public void Stop()
    {
        if (loopRoutine != null)
        {
            Engine.player.StopCoroutine(loopRoutine);
            loopRoutine = null;
        }
        OnStop();
    }

}
