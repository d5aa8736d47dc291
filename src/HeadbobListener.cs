using UnityEngine;

/// <summary>
/// Relays first-person animation footstep events to callbacks set in Register.
/// </summary>
public class HeadbobListener : MonoBehaviour
{
	System.Action _OnLeftFoot;
	System.Action _OnRightFoot;

	public void Register(System.Action OnLeftFoot, System.Action OnRightFoot)
	{
		// Replaces rather than adds, so only the most recent registrant receives steps.
		_OnLeftFoot = OnLeftFoot;
		_OnRightFoot = OnRightFoot;
	}

	#region Messages

	// Called by the animation event only on the first person model being animated
	void OnLeftFoot()
	{
		if (_OnLeftFoot != null)
		{
			_OnLeftFoot();
		}
	}

	// Called by the animation event only on the first person model being animated
	void OnRightFoot()
	{
		if (_OnRightFoot != null)
		{
			_OnRightFoot();
		}
	}

	#endregion
}
