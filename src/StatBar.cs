/*
 * Base for UI bars whose fill comes from a subclass. GetPercentage returns a maximum and a current
 * value, and a MEC coroutine writes their ratio to the slider every 0.01 seconds. Updating starts
 * when the player presses start, which Awake subscribes to, or on enable during a running game.
 * ShowBar and HideBar fade the child graphics with DOTween under a per-object id, and they start
 * or stop the update routine.
 */
using System.Collections;
using System.Collections.Generic;
using GALRANIA;
using GALRANIA.Messages;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public abstract class StatBar : MonoBehaviour
{

	[SerializeField] private Slider statBarSlider;





	/// <summary>
	/// x is the maximum and y the current value; SetBarState writes y / x, so (5, 2) gives a slider
	/// value of 0.4.
	/// </summary>
	protected abstract Vector2 GetPercentage();

	protected virtual void Awake()
	{
		Messenger.AddListener(LoadEvents.PlayerPressedStart, OnPlayerPressStart);
	}

	void OnPlayerPressStart()
	{
		percent = 1;
		StartUpdate();
	}


	[SerializeField] Graphic[] _childrenGraphics;

	//the max value of the bar.
	private float maxTime = 0;

	// the current value of the bar.
	private float timeLeft = 0;

	private float percent = 1;

	CoroutineHandle updateRoutine;

	/// <summary>
	/// Putting the object's name in the id lets DOTween.Kill stop only this bar's fades, leaving
	/// bars with other names untouched.
	/// </summary>
	string tweenId
	{ get { return string.Format("statBarFade_{0}", name); } }

	protected virtual void OnEnable()
	{
		if (Engine.GameInProgress)
		{
			SetBarState(GetPercentage());
			StartUpdate();
		}
	}

	void StartUpdate()
	{
		// Stops the routine started by an earlier call, so that repeated calls leave only one
		// update loop running.
		updateRoutine.IsRunning = false;
		updateRoutine = Timing.RunCoroutine(_UpdateBar());
	}

	IEnumerator<float> _UpdateBar()
	{
		while (true)
		{
			yield return Timing.WaitForSeconds(0.01f);

			SetBarState(GetPercentage());
		}
	}

	private void SetBarState(Vector2 percentStruct)
	{
		float maxValue = percentStruct.x;
		float curValue = percentStruct.y;
		statBarSlider.value = (curValue / maxValue);
	}


	public void ShowBar(float fadeTime = 0.5f)
	{
		// Killing first stops an unfinished HideBar fade, whose OnComplete would otherwise disable
		// graphics that are being shown.
		DOTween.Kill(tweenId);

		if (fadeTime == 0)
		{
			ToggleAllElements(true);
			for (int i = 0; i < _childrenGraphics.Length; i++)
			{
				var opaqueColor = _childrenGraphics[i].color;
				opaqueColor.a = 1f;
				_childrenGraphics[i].color = opaqueColor;
			}
			StartUpdate();
			return;
		}

		for (int i = 0; i < _childrenGraphics.Length; i++)
		{
			_childrenGraphics[i].enabled = true;


			// Each graphic is set fully transparent, then tweens to its own colour at alpha 1 over
			// fadeTime.
			var tempColor = _childrenGraphics[i].color;
			tempColor.a = 1f;
			var alphaColor = _childrenGraphics[i].color;
			alphaColor.a = 0;
			_childrenGraphics[i].color = alphaColor;

			_childrenGraphics[i]
				.DOColor(tempColor, fadeTime)
				.SetId(tweenId);
		}

		StartUpdate();
    }

	public void HideBar(float fadeTime = 0.5f)
	{
		DOTween.Kill(tweenId);

		if (fadeTime == 0)
		{
			ToggleAllElements(false);
			updateRoutine.IsRunning = false;
			return;
		}

		for (int i = 0; i < _childrenGraphics.Length; i++)
		{
			Color clearColor = _childrenGraphics[i].color;
			clearColor.a = 0f;

			Graphic tempGraph = _childrenGraphics[i];
			_childrenGraphics[i]
				.DOColor(clearColor, fadeTime)
				.OnComplete(() =>
				{
					// Graphics are disabled only when the fade finishes, and a tween killed before
					// then leaves them enabled.
					tempGraph.enabled = false;
				})
				.SetId(tweenId);
		}


		// Updates stop at once, while the fade-out still runs.
		updateRoutine.IsRunning = false;
	}

	void ToggleAllElements(bool isEnabled)
	{
		for (int i = 0; i < _childrenGraphics.Length; i++)
		{
			_childrenGraphics[i].enabled = isEnabled;
		}
	}

	void TweenAllElements(float time)
	{


	}
}
