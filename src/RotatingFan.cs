/*
 * FanBlade stores one blade's spin. Each frame it turns the blade around a local axis, normal or
 * reversed, by currentRPM times deltaTime degrees. RotatingFan runs one coroutine per enable that
 * spins every blade each frame, then speeds it up or slows it down depending on whether the fan is
 * powered. ActivateFan and DeactivateFan only change that power flag and the sound, so speed ramps
 * gradually unless prewarmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using MEC;
using UnityEngine;

[Serializable]
public class FanBlade
{
	public Transform blade;
	public FanDirection direction;
	public RotationAxis axis;
	/// <summary>
	/// Used as degrees per second: at 360 a blade makes one full turn each second.
	/// </summary>
	public float maxRPM = 360;
	/// <summary>
	/// Example: at 72 per second, a blade at rest reaches 360 after 5 seconds.
	/// </summary>
	public float acceleration = 72;
	private float currentRPM;

	public void Spin()
	{
		switch (axis)
		{
			case RotationAxis.x:
				SpinX();
				break;
			case RotationAxis.y:
				SpinY();
				break;
			case RotationAxis.z:
				SpinZ();
				break;
		}
	}

	void SpinX()
	{
		if (direction == FanDirection.normal)
			blade.Rotate(Vector3.right * Time.deltaTime * currentRPM);
		else
			blade.Rotate(Vector3.left * Time.deltaTime * currentRPM);
	}

	void SpinY()
	{
		blade.Rotate((direction == FanDirection.normal ? Vector3.up : Vector3.down) * Time.deltaTime * currentRPM);
	}

	void SpinZ()
	{
		blade.Rotate((direction == FanDirection.normal ? Vector3.forward : Vector3.back) * Time.deltaTime * currentRPM);
	}

	public void Accelerate()
	{
		// The limit is checked before adding, so the rate can pass maxRPM by one frame's
		// increment.
		if (currentRPM >= maxRPM) return;
		currentRPM += Time.deltaTime * acceleration;
	}

	public void Decelerate()
	{
		currentRPM -= Time.deltaTime * acceleration;
		// Clamped at zero so a slowing blade never turns backwards.
		if (currentRPM < 0)
			currentRPM = 0;
	}

	public void Prewarm()
	{
		// Jumps straight to full speed, skipping the ramp.
		currentRPM = maxRPM;
	}
}

public class RotatingFan : SimpleStreamableObject
{
	[SerializeField] private bool _playOnLoad;
	[SerializeField] private bool playSound;
	[SerializeField] private SoundEventData fanSound;

    [SerializeField, Range(0, 1)]
    private float volumePercentage = 1;

    [SerializeField] private string runningParamName;



	public List<FanBlade> blades;
	protected bool powerFan = false;
	public bool fanIsActive => powerFan;
	protected CoroutineHandle spinRoutine;

	protected IEnumerator<float> _SpinFan()
	{
		while (true)
		{
			for (int i = 0; i < blades.Count; i++)
			{
				blades[i].Spin();

				if (powerFan)
					blades[i].Accelerate();
				else
					blades[i].Decelerate();
			}

			yield return Timing.WaitForOneFrame;
		}
	}

	public override void OnStreamableEnable(IStreamableParent parent)
	{
		// Sound starts here only if the fan is already powered, as when it is re-enabled while
		// running.
		if (powerFan && playSound)
			PlayFanSound();

		// Each frame spins blades at their current rate before changing it, so a speed change
		// shows on the next frame.
		spinRoutine = Timing.RunCoroutine(_SpinFan());

		// Play-on-load fans start at full speed, and their sound gets a running parameter of 1.
		if (_playOnLoad)
			ActivateFan(true);
	}

	public override void OnStreamableDisable()
	{
		if (playSound)
			StopFanSound();

		// Stopping the coroutine freezes the blades; currentRPM and powerFan keep their values for
		// the next enable.
		Timing.KillCoroutines(spinRoutine);
	}

	public void ActivateFan(bool prewarm = false)
	{
		powerFan = true;

		if (playSound)
			PlayFanSound(prewarm);

		if (prewarm)
		{
			for (int i = 0; i < blades.Count; i++)
			{
				blades[i].Prewarm();
			}
		}
	}

	public void DeactivateFan()
	{
		powerFan = false;

		if (playSound)
			StopFanSound();
	}

	protected void StopFanSound()
	{
		fanSound.Stop();
	}

	void PlayFanSound(bool activeWhenStarting = false)
	{
		// The parameter is stored before Play: 1 for a prewarmed start and 0 otherwise. The volume
		// is applied after Play.
		if (activeWhenStarting)
		{
			fanSound.StoreParameter(runningParamName, 1);
		}
		else
		{
            fanSound.StoreParameter(runningParamName, 0);
        }
        fanSound.Play();
        fanSound.SetVolume(volumePercentage);
	}
}
