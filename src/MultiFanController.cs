/*
 * Drives a group of fans in alternating phases. An off timer runs until done; then every fan is
 * activated and the active timer starts. When the active timer finishes, the fans are deactivated
 * and the off timer restarts. Nothing happens until the game is in progress and the chunk has
 * loaded.
 */
using System.Collections.Generic;
using GALRANIA.Streaming;
using GALRANIA.Timers;
using MEC;
using UnityEngine;

public class MultiFanController : SimpleStreamableObject
{
	[SerializeField] List<RotatingFan> fans;
	public VariableBehaviorTimer fanTimer;
	public VariableBehaviorTimer fanActiveTimer;
	private bool fansOnline = false;
	private bool fansHaveLoaded = false;

	public override void OnStreamableEnable(IStreamableParent parent)
	{
		// The active timer is stopped right after creation, so only the off timer counts at first.
		fanTimer = new VariableBehaviorTimer("Fan Off Timer", 30, 15, 55, this.gameObject, true);
		fanActiveTimer = new VariableBehaviorTimer("Fan Active Trigger", 30, 20, 45, this.gameObject, true);
		fanActiveTimer.Stop();
	}

	public override void OnChunkLoaded()
	{
		fansHaveLoaded = true;
	}

	private void Update()
	{
		if (Engine.GameInProgress && fansHaveLoaded)
		{
			if (!fansOnline)
			{
				if (fanTimer.Done())
				{
					fansOnline = true;
					Debug.Log("Activating fan");

					for (int i = 0; i < fans.Count; i++)
					{
						fans[i].ActivateFan();
					}

					// Each phase stops and resets its own timer before starting the other, keeping
					// just one timer counting.
					fanTimer.StopAndReset();
					fanActiveTimer.Start();
				}
			}
			else
			{
				if (fanActiveTimer.Done())
				{
					fansOnline = false;
					Debug.Log("Deactivating fan");

					for (int i = 0; i < fans.Count; i++)
					{
						fans[i].DeactivateFan();
					}

					fanActiveTimer.StopAndReset();
					fanTimer.Start();
				}
			}
		}
	}
}
