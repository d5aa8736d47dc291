/*
 * Consumable effect whose outcome depends on the use count read from the state store under
 * "1176uses": under 3 gives a standard heal over time, exactly 3 gives a cursed heal that brings
 * on sickness, and 4 or more gives the instant-regret sequence. Each phase runs as an MEC
 * coroutine that adds camera filter components to the player camera and tweens them with DOTween.
 * A save blocker is held while sickness or regret runs. The heal counters and the active flag are
 * saved, and OnLoad restarts a heal coroutine from them.
 */
using System.Collections.Generic;
using GALRANIA.Items;
using UnityEngine;
using MEC;
using DG.Tweening;
using LlockhamIndustries.Decals;
using GALRANIA.Audio;
using GALRANIA.UI;
using GALRANIA.Utils;

public class SCP1176Effect : ComplexEffect, IComplexConsumable
{
	[SerializeField] private int _standardHealInterval;
	[SerializeField] private int _standardHealAmount;
	[SerializeField] private int _standardHealCount;
	[SerializeField] private int _standardHealthIncrease;
	[SerializeField] private int _cursedHealInterval;
	[SerializeField] private int _cursedHealAmount;
	[SerializeField] private int _cursedHealCount;
	[SerializeField] private int _cursedHealthIncrease;
	[SerializeField] private MusicCueData _activationCue;
	[SerializeField] private MusicCueData _healBumpCue;
	[SerializeField] private MusicCueData _cursedBumpCue;
	[SerializeField] private MusicCueData _sicknessBumpCue;
	[SerializeField] private MusicCueData _deactivationCue;
	[SerializeField] private MusicCueData _instantRegretCue;
	[SerializeField] private SoundEventData _firstHeal;
	[SerializeField] private SoundEventData _whispering;
	[SerializeField] private string _whisperingBumpParameter;
	[SerializeField] private string _whisperingCursedParameter;
	[SerializeField] private SoundEventData _vomitSound;
	[SerializeField] private SoundEventData _instantRegretSound;
	[SerializeField] private Printer vomitPrinterPrefab;
	[SerializeField] private AttackerData _attackerData;
	[SerializeField] private string vomitSaveBlocker;
	[SerializeField] private string regretSaveBlocker;
	[SerializeField] private HintMessageReference endHintMessage;

	/// <summary>
	/// Heal ticks still to run; _HealOverTime counts it down to zero.
	/// </summary>
	private int currentHealCount;
	/// <summary>
	/// Sickness stage, raised once per SicknessEffect call and kept in saves.
	/// </summary>
	private int sicknessCount;
	/// <summary>
	/// The handles let a new consume kill the coroutines started by the previous one.
	/// </summary>
	private CoroutineHandle healEffectHandle;
	private CoroutineHandle regretEffectHandle;
	private Printer vomitPrinter;

	private CameraFilterPack_TV_WideScreenCircle darkenCornersEffect;
	private CameraFilterPack_Blur_Movie blurEffect;
	private CameraFilterPack_Vision_Psycho auraEffect;

	private bool isActive;

	private int numberOfUses;

	public override void Initialize()
	{
		base.Initialize();
		vomitPrinter = GameObject.Instantiate(vomitPrinterPrefab, Engine.player.transform, false);
		// The printer is parented to the player and stays disabled except while vomiting.
		vomitPrinter.enabled = false;
	}

	public void OnConsume()
	{
		// Stops running coroutines first so that two heal or regret sequences never overlap.
		if (healEffectHandle != null)
			Timing.KillCoroutines(healEffectHandle);

		if (regretEffectHandle != null)
			Timing.KillCoroutines(regretEffectHandle);

		isActive = true;
		GameServices.stateStore.SetBool("1176active", isActive);
		numberOfUses = GameServices.stateStore.GetInt("1176uses").Get();
		GameServices.musicController.PlayCue("1176oneshots",_activationCue, null, true);
		// The cursed whisper parameter is 1 once the use count is above 2.
		GameServices.musicController.SetCueParameter("1176oneshots", _whisperingCursedParameter, numberOfUses > 2 ? 1 : 0);

		_firstHeal.Play();

		// With 0 to 2 uses the standard values apply, with exactly 3 the cursed ones, and from 4
		// on no heal runs, only the regret coroutine.
		if (numberOfUses < 3)
		{
			SetHealValues(_standardHealCount, _standardHealthIncrease, _standardHealInterval, _standardHealAmount);
		}
		else if (numberOfUses < 4)
		{
			SetHealValues(_cursedHealCount, _cursedHealthIncrease, _cursedHealInterval, _cursedHealAmount);
		}
		else
		{
			regretEffectHandle = Timing.RunCoroutine(_InstantRegretEffect());
		}
	}

	/// <summary>
	/// Raises max health by healthIncrease and heals at once by 5 less than that, so an increase of
	/// 20 heals 15. NerfHealth at the end of _HealOverTime takes the same increase back.
	/// </summary>
	private void SetHealValues(int healCount, int healthIncrease, int healInterval, int healAmount)
	{
		currentHealCount = healCount;
		Engine.player.BuffHealth(healthIncrease);
		Engine.player.Heal(healthIncrease-5);
		healEffectHandle = Timing.RunCoroutine(_HealOverTime(healInterval, healAmount, healthIncrease));
	}

	/// <summary>
	/// Fades the aura hole in over one second and waits a full interval before the first tick. Each
	/// tick plays a bump cue, heals, and pulses the aura up to 1.5 and back. Intervals come only
	/// between ticks, with no wait after the last one. Afterward the effect turns itself off,
	/// removes the health buff, shows the end hint, and fades out and destroys the aura over five
	/// seconds.
	/// </summary>
	private IEnumerator<float> _HealOverTime(int healInterval, int healAmount, int healthIncrease)
	{
		var playerCamera = Engine.player.PlayerCamera.gameObject;
		auraEffect = playerCamera.AddComponent<CameraFilterPack_Vision_Psycho>();
		var auraSmooth = 1.4f;
		auraEffect.HoleSize = 2;
		auraEffect.Color1 = 1.5f;
		auraEffect.HoleSmooth = 0;

		Tween auraTween = DOTween.To(() => auraEffect.HoleSmooth, x => auraEffect.HoleSmooth = x, auraSmooth, 1);

		_whispering.Play(Engine.player.gameObject);
		// Above 2 and below 4 means exactly 3 uses, the cursed case.
		_whispering.SetParameter(_whisperingCursedParameter, numberOfUses > 2  && numberOfUses < 4 ? 1 : 0);
		
		yield return Timing.WaitForSeconds(healInterval);

		while (currentHealCount > 0)
		{
			// bump...
			GameServices.musicController.PlayCue("1176oneshots", numberOfUses < 4 && numberOfUses > 2 ? _cursedBumpCue : _healBumpCue, null, true);
			_whispering.SetParameter(_whisperingBumpParameter,1);

			// heal
			Engine.player.Heal(healAmount);

			// auraystuff...
			auraTween = DOTween.To(() => auraEffect.HoleSmooth, x => auraEffect.HoleSmooth = x, 1.5f, .6f).OnComplete(() =>
			{
				auraTween = DOTween.To(() => auraEffect.HoleSmooth, x => auraEffect.HoleSmooth = x, auraSmooth, .8f);
			});

			// sickness... progression
			if (numberOfUses > 2 && currentHealCount < 6)
			{
				SicknessEffect();
			}

			currentHealCount--;

			if (currentHealCount > 0) yield return Timing.WaitForSeconds(healInterval);
		}

		isActive = false;
		GameServices.stateStore.SetBool("1176active", isActive);

		GameServices.musicController.PlayCue("1176oneshots", _deactivationCue, null, true);
		_whispering.Stop();

		Engine.player.NerfHealth(healthIncrease);

		var hintData = GameServices.assetCaches.databaseStore.hintMessageDatabase.GetMessage(endHintMessage);
		GameServices.ui.hud.hintDisplay.DisplayMessage(hintData);
		auraTween = DOTween.To(() => auraEffect.HoleSmooth, x => auraEffect.HoleSmooth = x, 0, 5);
		GameObject.Destroy(auraEffect, 5);
	}

	/// <summary>
	/// Stage 2 and any stage past 4 add no effect; they only advance the counter.
	/// </summary>
	private void SicknessEffect()
	{
		switch(sicknessCount)
		{
			case 0:
				Timing.RunCoroutine(_AddCameraDarkenCornerEffect(0.4f, 3, .7f, 60, 20, 40));
				break;
			case 1:
				GameServices.ui.hud.messageDisplay.DisplayMessage(new GameInfoMessage("Not feeling too good...", "scp1176effectWarning"));
				Timing.RunCoroutine(_AddCameraBlurEffect(150, 0, 500, 0, .75f, 3));
				break;
			case 3:
				Timing.RunCoroutine(_AddCameraDarkenCornerEffect(0.4f, 3, .6f, 60, 10, 40));
				GameServices.ui.hud.messageDisplay.DisplayMessage(new GameInfoMessage("Feels like I'm going to be sick...", "scp1176effectWarning"));
				break;
			case 4:
				Timing.RunCoroutine(_AddCameraBlurEffect(150, 0, 500, 0, 2, 5));
				Timing.RunCoroutine(_SicknessRoutine(2, 3, 3, 5, 1));
				break;
		}

		sicknessCount++;
	}

	/// <summary>
	/// Tweens the vignette size from initial to final, holds it, tweens it back, then removes the
	/// component. The first stage's values (3 to 0.7 over 20 s, wait 60 + 20 = 80 s, back over 40
	/// s) remove it after 120 s. The hold is measured from the start, since the wait includes the
	/// first tween.
	/// </summary>
	private IEnumerator<float> _AddCameraDarkenCornerEffect(float smooth, float initialSize, float finalSize, float delay, float initialTween, float finalTween)
	{
		var playerCamera = Engine.player.PlayerCamera.gameObject;
		var cornersEffect = playerCamera.AddComponent<CameraFilterPack_TV_WideScreenCircle>();
		darkenCornersEffect = cornersEffect;

		cornersEffect.Smooth = smooth;
		cornersEffect.Size = initialSize;

		DOTween.To(() => cornersEffect.Size, x => cornersEffect.Size = x, finalSize, initialTween);

		yield return Timing.WaitForSeconds(delay + initialTween);

		DOTween.To(() => cornersEffect.Size, x => cornersEffect.Size = x, initialSize, finalTween);

		yield return Timing.WaitForSeconds(finalTween);

		GameObject.Destroy(cornersEffect);
	}

	/// <summary>
	/// Same shape as the corner effect, but it tweens the blur radius from initialRadius up to
	/// finalRadius and back.
	/// </summary>
	private IEnumerator<float> _AddCameraBlurEffect(float factor, float initialRadius, float finalRadius, float delay, float initialTween, float finalTween)
	{
		var playerCamera = Engine.player.PlayerCamera.gameObject;
		blurEffect = playerCamera.AddComponent<CameraFilterPack_Blur_Movie>();

		blurEffect.Radius = initialRadius;
		blurEffect.Factor = factor;

		DOTween.To(() => blurEffect.Radius, x => blurEffect.Radius = x, finalRadius, initialTween);

		yield return Timing.WaitForSeconds(delay + initialTween);

		DOTween.To(() => blurEffect.Radius, x => blurEffect.Radius = x, initialRadius, finalTween);

		yield return Timing.WaitForSeconds(finalTween);

		GameObject.Destroy(blurEffect);
	}

	/// <summary>
	/// Halves walk and sprint speed through multiply modifiers, then runs the vomit cycles, and
	/// removes the same modifier instances and the save blocker at the end.
	/// </summary>
	private IEnumerator<float> _SicknessRoutine(int sicknessIterationCount, float sicknessIterationDelay, int sicknessInterationDelayRandomness, int attackInterval, int attackDamage)
	{
		GameServices.gameSaver.AddSaveBlockingEventToList(vomitSaveBlocker);
		GameServices.musicController.PlayCue("1176oneshotsSick", _sicknessBumpCue, null, true);

		FloatModifier sprintdModifier = new FloatModifier(1, ModifierType.multiply);
		FloatModifier walkModifier = new FloatModifier(1, ModifierType.multiply);

		Engine.player.playerStats.AddStatModifier("WalkSpeed", walkModifier);
		Engine.player.playerStats.AddStatModifier("SprintSpeed", sprintdModifier);

		walkModifier.amount = 0.5f;
		sprintdModifier.amount = 0.5f;
		
		while (sicknessIterationCount > 0)
		{
			_vomitSound.Play(Engine.player.gameObject);

			yield return Timing.WaitForSeconds(0.75f);

			vomitPrinter.enabled = true;

			// The integer Range excludes its upper bound, so a randomness of 3 yields 1 or 2,
			// scaled to 0.25 or 0.5. With an iteration delay of 2, the pause between cycles is 0.5
			// or 1 second.
			var randomInt = Random.Range(1, sicknessInterationDelayRandomness)*.25f;

			// Runs attackInterval + 1 times because the bound is inclusive: 5 gives six hits 0.25
			// s apart. Hits are skipped once health is 1 or less.
			for (int i = 0; i <= attackInterval; i++)
			{
				if (Engine.player.health > 1)
					Engine.player.Attack(attackDamage, _attackerData);

				yield return Timing.WaitForSeconds(0.25f);
			}

			vomitPrinter.enabled = false;
			
			yield return Timing.WaitForSeconds(sicknessIterationDelay*randomInt);

			sicknessIterationCount--;
		}

		Engine.player.playerStats.RemoveStatModifier("WalkSpeed", walkModifier);
		Engine.player.playerStats.RemoveStatModifier("SprintSpeed", sprintdModifier);
		GameServices.gameSaver.RemoveSaveBlockingEventFromList(vomitSaveBlocker);
	}

	/// <summary>
	/// Grants 15 max health and a heal of 10 for five seconds, then takes them back, adds blur and
	/// waits for three sickness cycles to finish. Only then are the active flag and the regret save
	/// blocker cleared.
	/// </summary>
	private IEnumerator<float> _InstantRegretEffect()
	{
		GameServices.gameSaver.AddSaveBlockingEventToList(regretSaveBlocker);
		Engine.player.BuffHealth(15);
		Engine.player.Heal(10);

		_instantRegretSound.Play(Engine.player.gameObject);

		GameServices.musicController.PlayCue("1176oneshotsRegret", _instantRegretCue, null, true);

		yield return Timing.WaitForSeconds(5);

		Engine.player.Heal(-1);
		Engine.player.NerfHealth(15);
		Timing.RunCoroutine(_AddCameraBlurEffect(150, 0, 500, 0, 1, 8));

		yield return Timing.WaitUntilDone(_SicknessRoutine(3, 4, 3, 5, 1));

		isActive = false;
		GameServices.stateStore.SetBool("1176active", isActive);
		GameServices.gameSaver.RemoveSaveBlockingEventFromList(regretSaveBlocker);
	}

	/// <summary>
	/// Restores the counters and the active flag, then restarts _HealOverTime with the saved
	/// remaining tick count, since SetHealValues is not called here. Only the standard and cursed
	/// paths are resumed; with 4 or more uses nothing restarts.
	/// </summary>
	public override void OnLoad(ComplexEffectData data)
	{
		SCP1176EffectData SCP1176data = data as SCP1176EffectData;
		currentHealCount = SCP1176data.currentHealCount;
		sicknessCount = SCP1176data.sicknessCount;
		isActive = SCP1176data.isActive;
		numberOfUses = GameServices.stateStore.GetInt("1176uses").Get();

		if (isActive)
		{
			if (numberOfUses < 3)
			{
				healEffectHandle = Timing.RunCoroutine(_HealOverTime(_standardHealInterval, _standardHealAmount, _standardHealthIncrease));
			}
			else if (numberOfUses < 4)
			{
				healEffectHandle = Timing.RunCoroutine(_HealOverTime(_cursedHealInterval, _cursedHealAmount, _cursedHealthIncrease));
			}
		}
	}

	public override ComplexEffectData OnSave()
	{
		return GetSaveData();
	}

	/// <summary>
	/// Records the effect ID, the runtime type's full name and the three state fields; OnSave
	/// passes this on.
	/// </summary>
	protected override ComplexEffectData GetSaveData()
	{
		return new SCP1176EffectData
		{
			id = ID,
			typeName = this.GetType().FullName,
			currentHealCount = currentHealCount,
			sicknessCount = sicknessCount,
			isActive = isActive
		};
	}

	/// <summary>
	/// Saved form of the counters and the active flag.
	/// </summary>
	public class SCP1176EffectData : ComplexEffectData
	{
		public int currentHealCount;
		public int sicknessCount;
		public bool isActive;
	}
}
