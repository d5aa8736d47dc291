/*
 * Controls a room's scripted event: a chamber lever, argon box pressurization, and a box whose
 * opening releases a flock. Three flags persist under SAVE_KEY, and on enable the door, lever,
 * flock and box state are restored from them, waiting for the game to start if needed.
 * OnChunkLoaded wires the box, lever and animator-exit events. Opening the argon box starts
 * _InitialDragonSequence, timed by sequenceTimer: it plays the release cue, runs the box animation
 * until "OpenUp" exits, grows the flock to 34, saves, opens the door at 56 s and stops the music
 * at 75 s. Each cue gets a _WaitForSongToFinish, and leaving the room stops it.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using GALRANIA.Audio;
using GALRANIA.Dynamics;
using GALRANIA.Interactables;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.WorldGen;


[System.Serializable]
public class SCP1762SaveData
{
	public bool chamberDoorOpened;
	public bool argonBoxOpened;
	public bool flockSpawned;
}

public class SCP1762 : SimpleStreamableObject
{
	[SerializeField] GameObject _flock;
	[SerializeField] FlockController _flockController;
	[SerializeField] string musicCuesID;
	[SerializeField] MusicCueData _doorOpenMusic, _pressurizeMusic, _releaseMusic;
	[SerializeField] SoundEventData _boxOpenSound, _flockSound;
	[SerializeField] ArgonBox _argonBox;
	[SerializeField] DoorLever _chamberLever;
	[SerializeField] Door _chamberDoor;
	[SerializeField] Animator _boxAnimator;
	[SerializeField] ParticleSystem _smoke;
	[SerializeField] SECTR_Member _smokeMember;
	int currentAmount;
	Transform _flockTransform;
	/// <summary>
	/// Seconds counted by _UpdateSequenceTimer; the door opens at 75 - 19 = 56 s.
	/// </summary>
	float sequenceLength = 75f;
	bool isOpen;
	/// <summary>
	/// True from SpawnSCP1762 until the animator leaves "OpenUp"; it keeps _OpenBox looping and
	/// blocks a second start.
	/// </summary>
	bool isOpening;
	bool playSmokeParticles;
	float sequenceTimer;
	/// <summary>
	/// Handle of the latest song wait; each new cue kills it first, so only one wait can stop the
	/// cue.
	/// </summary>
	CoroutineHandle waitForSongRoutine;
	SCP1762SaveData saveData;
	const string SAVE_KEY = "scp1762data";
	/// <summary>
	/// OnPlayerRoomChange ignores room changes until saveData exists.
	/// </summary>
	bool isLoaded;
	RoomPrefab parentRoom;

	public override void OnStreamableEnable(IStreamableParent parent)
	{
		_flockTransform = _flock.transform;
		if (GameServices.gameSaver.cachedFile.KeyExists(SAVE_KEY))
		{
			// Loading needs a running game; otherwise a coroutine checks each frame until one
			// starts.
			if(Engine.GameInProgress)
				LoadFromSave();
			else
				Timing.RunCoroutine(_WaitForGameStart());
		}
		else
		{
			saveData = new SCP1762SaveData();
			isLoaded = true;
		}
		Messenger.AddListener<ILocation>(GameEvents.PlayerExitedLocation, OnPlayerRoomChange);
		parentRoom = (parent as PrecombineLoader).thisRoom;
	}

	void OnPlayerRoomChange(ILocation playerRoom)
	{
		// When the player leaves this room, a pending song wait is killed and its cue stopped at
		// once.
		if (isLoaded && playerRoom.locationName == parentRoom.locationName)
			if (waitForSongRoutine.IsRunning)
			{
				waitForSongRoutine.IsRunning = false;
				GameServices.musicController.StopCue(musicCuesID);
			}
	}

	IEnumerator<float> _WaitForGameStart()
	{
		while (!Engine.GameInProgress)
			yield return float.NegativeInfinity;
		LoadFromSave();
	}

	void LoadFromSave()
	{
		saveData = GameServices.gameSaver.cachedFile.Load<SCP1762SaveData>(SAVE_KEY);
		//Load state
		if (saveData.chamberDoorOpened)
		{
			if (_argonBox.currentState != ArgonBoxState.Pressurized && _argonBox.currentState != ArgonBoxState.Unlocked) //Dont do this if the user has gotten the dialogue or unlocked the argon box
				_chamberDoor.InstantOpenViaScript();
			_chamberLever.SetStateViaScript(LeverState.open);
			_chamberLever.DisableInteraction();
		}

		if (saveData.flockSpawned)
		{
			// A reloaded flock starts at 3 birds, not the full 34, with the box snapped to its
			// "Open" state.
			SpawnFlock(3);
			_boxAnimator.Play("Open");
			PlaySmokeParticles();
		}
		else if (saveData.argonBoxOpened)
			OnArgonBoxOpened();
		isLoaded = true;
	}

	IEnumerator<float> _InitialDragonSequence()
	{	
		// These marks are measured on sequenceTimer, which starts before _OpenBox, so the box
		// animation counts toward them.
		float timeUntilFirstDragons = 7.85f;
		float timeUntilDragonSwarm = 21.4f;
		float timeUntilDoorOpens = sequenceLength - 19;
		yield return float.NegativeInfinity;

		GameServices.musicController.PlayCue(musicCuesID, _releaseMusic);
		waitForSongRoutine.IsRunning = false;

		// 75 matches sequenceLength, so this wait ends with the sequence.
		waitForSongRoutine = Timing.RunCoroutine(_WaitForSongToFinish(75));
		sequenceTimer = 0;
		Timing.RunCoroutine(_UpdateSequenceTimer());
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(_OpenBox()));

		while (sequenceTimer < timeUntilFirstDragons)
			yield return float.NegativeInfinity;
		UpdateDragonAmount(3);

		while (sequenceTimer < timeUntilDragonSwarm)
			yield return float.NegativeInfinity;
		// Adds one bird every 0.2 s from 3 to 34: 31 steps, about 6.2 s, finishing near 27.6 s.
		while (currentAmount < 34)
		{
			UpdateDragonAmount(currentAmount + 1);
			yield return Timing.WaitForSeconds(.2f);
		}
		saveData.flockSpawned = true;
		Save();

		while (sequenceTimer < timeUntilDoorOpens)
			yield return float.NegativeInfinity;
		_chamberDoor.OpenViaScript(false);
		Messenger.Broadcast(GameEvents.EventSequenceEnd);

		while (sequenceTimer < sequenceLength) //Give enough time for the music to finish
			yield return float.NegativeInfinity;
		GameServices.musicController.StopCue(musicCuesID);
	}

	IEnumerator<float> _OpenBox()
	{
		_boxAnimator.Play("OpenUp");
		_boxOpenSound.Play();
		float timer = 0;
		// Loops until HandleAnimatorStateExit clears isOpening; smoke starts once, after 0.6 s.
		while (isOpening)
		{
			timer += Time.deltaTime;
			if(timer > .6f && !playSmokeParticles)
				PlaySmokeParticles();
			yield return float.NegativeInfinity;
		}

		
		isOpen = true;

		// Spawned empty; the sequence adds birds afterwards.
		SpawnFlock();
		yield return Timing.WaitForSeconds(.5f); //Wait half a second for the dragons to spawn inside the box before starting anything

	}

	IEnumerator<float> _UpdateSequenceTimer()
	{
		while (sequenceTimer < sequenceLength)
		{
			sequenceTimer += Time.deltaTime;
			yield return float.NegativeInfinity;
		}
	}

	void PlaySmokeParticles()
	{
		_smoke.Play(true);
		playSmokeParticles = true;
		_smokeMember.ForceUpdate(true);
	}

	void SpawnFlock(int amount = 0)
	{
		_flock.SetActive(true);
		// Detached from its parent, so OnDestroy destroys it explicitly.
		_flockTransform.parent = null;
		UpdateDragonAmount(amount);
		_flockSound.Play();
	}

	void UpdateDragonAmount(int newAmount)
	{
		// Sets the controller's count and currentAmount together, so the growth loop reads back
		// what it wrote.
		_flockController._childAmount = currentAmount = newAmount;
	}

	public override void OnStreamableDisable()
	{
		_flock.SetActive(false);
		// Kills the song wait and stops the flock sound and room listener along with hiding the
		// flock.
		waitForSongRoutine.IsRunning = false;
		_flockSound.Stop(true);
		Messenger.RemoveListener<ILocation>(GameEvents.PlayerExitedLocation, OnPlayerRoomChange);
	}

	public override void OnChunkLoaded()
	{
		_argonBox.onPressurizationBegin += OnArgonBoxPressurization;
		_argonBox.onArgonBoxDoorOpen += OnArgonBoxOpened;
		_chamberLever.onLeverToggled += OnChamberDoorToggled;
		_boxAnimator.GetBehaviour<AnimatorNotifier>().onStateExit += HandleAnimatorStateExit;
	}

	void OnArgonBoxPressurization()
	{
		GameServices.musicController.PlayCue(musicCuesID, _pressurizeMusic);
		waitForSongRoutine.IsRunning = false;
		waitForSongRoutine = Timing.RunCoroutine(_WaitForSongToFinish(47));
		_chamberDoor.CloseViaScript(false);
		Messenger.Broadcast(GameEvents.EventSequenceBegin);
	}

	void OnArgonBoxOpened()
	{
		Debug.Log("Argon box door opened");
		// Saved before the sequence starts, so a reload mid-sequence replays it.
		saveData.argonBoxOpened = true;
		Save();
		waitForSongRoutine.IsRunning = false;
		SpawnSCP1762();
	}

	void SpawnSCP1762()
	{
		if (isOpening) //We already did this, don't bother. This can run in 1 instance but limit it to just in case
			return;
		Debug.Log("Opening box");
		isOpening = true;
		Timing.RunCoroutine(_InitialDragonSequence());
	}

	void OnChamberDoorToggled(LeverState newLeverState)
	{
		// Acts on the first open of the lever only; the flag and the disabled lever stop it
		// firing twice.
		if (!saveData.chamberDoorOpened && newLeverState == LeverState.open)
		{
			saveData.chamberDoorOpened = true;
			GameServices.musicController.PlayCue(musicCuesID, _doorOpenMusic);
			waitForSongRoutine.IsRunning = false;
			waitForSongRoutine = Timing.RunCoroutine(_WaitForSongToFinish(65));
			Save();

			_chamberLever.DisableInteraction();
		}
	}

	void HandleAnimatorStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Ending the "OpenUp" state is what lets _OpenBox finish and spawn the flock.
		if(stateInfo.IsName("OpenUp"))
			isOpening = false;
	}

	IEnumerator<float> _WaitForSongToFinish(float duration)
	{
		float time = 0;
		while (time < duration)
		{
			time += Time.deltaTime;
			yield return float.NegativeInfinity;
		}

		// If the argon box is opening or open, the cue is left for the sequence to stop.
		if (_argonBox.currentState == ArgonBoxState.Opening || _argonBox.currentState == ArgonBoxState.Open) //The box has opened with the flocks out
			yield break;
		GameServices.musicController.StopCue(musicCuesID);
	}

	public void Save()
	{
		GameServices.gameSaver.cachedFile.Save<SCP1762SaveData>(SAVE_KEY, saveData);
	}

	void OnDestroy()
	{
		Destroy(_flock);
	}
}
