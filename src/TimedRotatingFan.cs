/*
 * A single fan that powers itself on a cycle. When the off timer finishes, the fan activates and
 * starts the active timer. When that finishes, it deactivates and restarts the off timer. Unlike
 * the group controller, it does not wait for its chunk to load.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using GALRANIA.Timers;
using MEC;
using UnityEngine;

public class TimedRotatingFan : RotatingFan
{
	public VariableBehaviorTimer fanTimer;
	public VariableBehaviorTimer fanActiveTimer;

	public override void OnStreamableEnable(IStreamableParent parent)
	{
		// The base enable runs first, starting the spin coroutine and any play-on-load activation,
		// before the timers are created.
		base.OnStreamableEnable(parent);
		fanTimer = new VariableBehaviorTimer("Fan Off Timer", 30, 30, 60, this.gameObject, true);
		fanActiveTimer = new VariableBehaviorTimer("Fan Active Trigger", 30, 20, 40, this.gameObject, true);
		fanActiveTimer.Stop();
	}

	private void Update()
	{
		if (Engine.GameInProgress)
		{
			if (!powerFan)
			{
				if (fanTimer.Done())
				{
					Debug.Log("Activating fan");
					ActivateFan();
					fanTimer.StopAndReset();
					fanActiveTimer.Start();
				}
			}
			else
			{
				if (fanActiveTimer.Done())
				{
					Debug.Log("Deactivating fan");
					DeactivateFan();
					fanActiveTimer.StopAndReset();
					fanTimer.Start();
				}
			}
		}
	}
}
