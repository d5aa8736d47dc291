/*
 * Wraps one FMOD Studio event so components can play, stop and steer it from serialized settings.
 * Play looks the event up by path, guards against runaway instance counts and stops or releases
 * the previous instance. It then creates a new instance attached to a game object, applies the
 * stored parameters, and starts a per-frame coroutine that releases the handle and runs an
 * optional callback when playback ends. Only one instance handle is kept, so the setters act on
 * the latest instance and do nothing while it is not playing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FMODUnity;
using MEC;
using UnityEngine;

namespace GALRANIA.Audio
{
	[Serializable]
	public class SoundEventData
	{
		[SerializeField]
		[EventRef]
		private string eventPath;

		[SerializeField]
		private GameObject playbackObject;

		[SerializeField]
		private bool overrideParameters;

		[SerializeField]
		private bool useOcclusion;

		[SerializeField]
		private OcclusionSourceData occlusionSourceData;

		/// <summary>
		/// Added to the playback object when occlusion applies; the previous one is destroyed on
		/// each new play.
		/// </summary>
		private OcclusionSource occlusionSource;

		[SerializeField]
		private bool performCallbacks;

		private FMOD.Studio.EventInstance eventInstance;

		private FMOD.Studio.EventDescription eventDescription;

		/// <summary>
		/// Set once the instance count passes 500; while it is set, Play refuses until the count
		/// falls to 10 or below.
		/// </summary>
		private bool instanceSpam;

		private CoroutineHandle completedHandle;

		private FMODEventTimelineInfo timelineInfo;

		private GCHandle timelineHandle;

		private FMOD.Studio.EVENT_CALLBACK callback;

		/// <summary>
		/// Name and value pairs applied to every instance Play creates; they persist between plays,
		/// with one entry per name.
		/// </summary>
		[SerializeField]
		private List<ParamRef> eventParameters = new List<ParamRef>();

		public string EventPath
		{
			get
			{
				return eventPath;
			}
		}

		public GameObject PlaybackObject
		{
			get
			{
				return playbackObject;
			}
		}

		public bool UsingOcclusion
		{
			get
			{
				return useOcclusion;
			}
		}

		public bool PerformingCallbacks
		{
			get
			{
				return performCallbacks;
			}
		}

		public FMOD.Studio.EventInstance EventInstance
		{
			get
			{
				return eventInstance;
			}
		}

		/// <summary>
		/// Looks the description up again on every read. A missing event logs a warning and yields
		/// a default description.
		/// </summary>
		public FMOD.Studio.EventDescription EventDescription
		{
			get
			{
				try
				{
					eventDescription = RuntimeManager.GetEventDescription(eventPath);
					return eventDescription;
				}
				catch (EventNotFoundException)
				{
					Debug.LogWarning("[FMOD-SCP] Event not found: " + eventPath + ". Lookup failed");
					return default(FMOD.Studio.EventDescription);
				}
			}
		}

		public void SetParameter(string name, float val, bool ignoreseek = false)
		{
			if (IsPlaying())
			{
				eventInstance.setParameterByName(name, val, ignoreseek);
			}
		}

		/// <summary>
		/// Updates the entry with the same name or appends a new one. When set is true, it also
		/// pushes the value to the live instance if one is playing.
		/// </summary>
		public void StoreParameter(string name, float val, bool set = true, bool ignoreseek = false)
		{
			if (CheckParameterListForExisting(name) == -1)
			{
				ParamRef item = new ParamRef
				{
					Name = name,
					Value = val
				};
				eventParameters.Add(item);
			}
			else
			{
				eventParameters[CheckParameterListForExisting(name)].Value = val;
			}
			if (set)
			{
				SetParameter(name, val, ignoreseek);
			}
		}

		public void RemoveStoredParam(string name)
		{
			if (CheckParameterListForExisting(name) != -1)
			{
				eventParameters.RemoveAt(CheckParameterListForExisting(name));
			}
		}

		public void ClearAllStoredParams()
		{
			eventParameters.Clear();
		}

		/// <summary>
		/// Linear search by exact name; returns the first index, or -1 when the name is absent.
		/// </summary>
		private int CheckParameterListForExisting(string name)
		{
			for (int i = 0; i < eventParameters.Count; i++)
			{
				if (eventParameters[i].Name == name)
				{
					return i;
				}
			}
			return -1;
		}

		public void SetVolume(float vol)
		{
			if (IsPlaying())
			{
				eventInstance.setVolume(vol);
			}
		}

		/// <summary>
		/// FMOD 3d properties
		/// </summary>
		public void SetMinDistance(float distance)
		{
			if (IsPlaying())
			{
				eventInstance.setProperty(FMOD.Studio.EVENT_PROPERTY.MINIMUM_DISTANCE, distance);
			}
		}

		public void SetMaxDistance(float distance)
		{
			if (IsPlaying())
			{
				eventInstance.setProperty(FMOD.Studio.EVENT_PROPERTY.MAXIMUM_DISTANCE, distance);
			}
		}

		public void TriggerCue()
		{
			if (IsPlaying())
			{
				eventInstance.triggerCue();
			}
		}

		public void Play(GameObject playSoundAt = null, bool overrideSerializedGameObject = true, Action completedAction = null)
		{
			if (string.IsNullOrEmpty(eventPath))
			{
				Debug.LogWarning("[FMOD-SCP] Event path is null or empty!");
				return;
			}
			try
			{
				eventDescription = RuntimeManager.GetEventDescription(eventPath);
			}
			catch (EventNotFoundException)
			{
				Debug.LogWarning("[FMOD-SCP] Event not found: " + eventPath + ". Lookup failed");
				return;
			}
			int num;
			eventDescription.getInstanceCount(out num);
			// Example: at 501 instances, all are released, the flag is set and this call returns.
			// Later calls return while the count exceeds 10, and the first call at 10 or fewer
			// logs, clears the flag and plays.
			if (instanceSpam)
			{
				if (num > 10)
				{
					return;
				}
				Debug.LogError("[FMOD-SCP] Event Instance Spam for " + eventPath + "has been released. Current count: " + num);
				instanceSpam = false;
			}
			else if (num > 500)
			{
				Debug.LogException(new Exception("[FMOD-SCP] Event Instance Spam detected for " + eventPath + "! Check related code. Current count: " + num));
				instanceSpam = true;
				eventDescription.releaseAllInstances();
				return;
			}
			bool flag;
			eventDescription.isOneshot(out flag);
			FMOD.Studio.USER_PROPERTY user_PROPERTY;
			bool flag2 = eventDescription.getUserProperty("callbacks", out user_PROPERTY) == FMOD.RESULT.OK;
			FMOD.Studio.PARAMETER_DESCRIPTION parameter_DESCRIPTION;
            FMOD.RESULT parameterDescriptionByName = eventDescription.getParameterDescriptionByName(AudioController.occlusionParameter, out parameter_DESCRIPTION);
			FMOD.Studio.USER_PROPERTY user_PROPERTY2;
            FMOD.RESULT userProperty = eventDescription.getUserProperty("occlusion", out user_PROPERTY2);
            // Occlusion applies when the event has the occlusion parameter or an "occlusion" user
            // property.
            bool flag3 = parameterDescriptionByName == FMOD.RESULT.OK || userProperty == FMOD.RESULT.OK;
			// The previous instance is handled before its handle is overwritten. A one-shot is
			// released and left to finish on its own. Any other event is stopped, immediately when
			// paused or streaming and with fade-out otherwise.
			if (Engine.GameState == GameState.paused || Engine.GameState == GameState.streaming)
			{
				if (flag)
				{
					eventInstance.release();
					eventInstance.clearHandle();
				}
				else
				{
					Stop(false);
				}
			}
			else if (flag)
			{
				eventInstance.release();
				eventInstance.clearHandle();
			}
			else
			{
				Stop();
			}
			// With no argument, the sound plays at the serialized object, or else at the player. A
			// passed object wins unless a serialized one exists and overrideSerializedGameObject
			// is false.
			if (playSoundAt == null)
			{
				playSoundAt = ((playbackObject != null) ? playbackObject : Engine.player.gameObject);
			}
			else if (playbackObject != null && !overrideSerializedGameObject)
			{
				playSoundAt = playbackObject;
			}
			// Killing the old completion coroutine means its action never runs once the sound is
			// replaced.
			Timing.KillCoroutines(completedHandle);
			eventInstance = RuntimeManager.CreateInstance(RuntimeManager.PathToGUID(eventPath));
			if (playSoundAt != null)
			{
				Rigidbody component = playSoundAt.GetComponent<Rigidbody>();
				Rigidbody2D component2 = playSoundAt.GetComponent<Rigidbody2D>();
				// A 3D Rigidbody is preferred; otherwise the 2D overload is used, which receives
				// null when the object has neither.
				if ((bool)component)
				{
					eventInstance.set3DAttributes(playSoundAt.To3DAttributes(component));
					RuntimeManager.AttachInstanceToGameObject(eventInstance, playSoundAt.transform, component);
				}
				else
				{
					eventInstance.set3DAttributes(playSoundAt.To3DAttributes(component2));
					RuntimeManager.AttachInstanceToGameObject(eventInstance, playSoundAt.transform, component2);
				}
			}
			foreach (ParamRef eventParameter in eventParameters)
			{
				// ignoreseek is true, so stored values apply at once instead of moving at the
				// parameter's seek speed.
				eventInstance.setParameterByName(eventParameter.Name, eventParameter.Value, true);
			}
			if (performCallbacks && flag2)
			{
				createCallbackManager();
			}
			if (useOcclusion && flag3)
			{
				if (occlusionSource == null)
				{
					occlusionSource = playSoundAt.AddComponent<OcclusionSource>();
				}
				else
				{
					UnityEngine.Object.Destroy(occlusionSource);
					occlusionSource = playSoundAt.AddComponent<OcclusionSource>();
				}
				occlusionSource.soundData = this;
				occlusionSource.sourcePoints = occlusionSourceData;
			}
			eventInstance.start();
			completedHandle = Timing.RunCoroutine(ExecuteWhenFinished(completedAction));
			// A one-shot is released right after starting, so FMOD frees it when it ends and the
			// handle then stops being valid.
			if (flag)
			{
				eventInstance.release();
			}
		}

		/// <summary>
		/// Does nothing unless the instance is playing. Both branches stop, release and clear the
		/// handle, and differ only in fade-out versus immediate stop.
		/// </summary>
		public void Stop(bool allowFadeout = true)
		{
			FMOD.Studio.PLAYBACK_STATE playback_STATE;
			eventInstance.getPlaybackState(out playback_STATE);
			if (IsPlaying() & allowFadeout)
			{
				if (performCallbacks)
				{
					destroyCallbackManager();
				}
				eventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				eventInstance.release();
				eventInstance.clearHandle();
			}
			else if (IsPlaying() && !allowFadeout)
			{
				if (performCallbacks)
				{
					destroyCallbackManager();
				}
				eventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
				eventInstance.release();
				eventInstance.clearHandle();
			}
		}

		public void Pause()
		{
			if (IsPlaying())
			{
				eventInstance.setPaused(true);
			}
		}

		public void Unpause()
		{
			if (IsPlaying())
			{
				eventInstance.setPaused(false);
			}
		}

		public bool IsPaused()
		{
			if (IsPlaying())
			{
				bool flag;
				eventInstance.getPaused(out flag);
				if (flag)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An invalid handle or the STOPPED state counts as not playing; every other state,
		/// including starting and stopping, counts as playing.
		/// </summary>
		public bool IsPlaying()
		{
			FMOD.Studio.PLAYBACK_STATE playback_STATE;
			if (eventInstance.isValid())
			{
				eventInstance.getPlaybackState(out playback_STATE);
				if (playback_STATE != FMOD.Studio.PLAYBACK_STATE.STOPPED)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Polls once per frame through MEC's negative-infinity yield, so the action runs on the
		/// first frame after playback stops.
		/// </summary>
		private IEnumerator<float> ExecuteWhenFinished(Action executeAction = null)
		{
			while (IsPlaying())
			{
				yield return float.NegativeInfinity;
			}
			if (performCallbacks)
			{
				destroyCallbackManager();
			}
			if (eventInstance.isValid())
			{
				eventInstance.release();
				eventInstance.clearHandle();
			}
			executeAction?.Invoke();
		}

		public void PreloadSamples()
		{
			if (string.IsNullOrEmpty(eventPath))
			{
				return;
			}
			try
			{
				eventDescription = RuntimeManager.GetEventDescription(eventPath);
			}
			catch (EventNotFoundException)
			{
				Debug.LogWarning("[FMOD-SCP] Event not found: " + eventPath + ". Lookup failed");
				return;
			}
			Timing.RunCoroutine(_CoroutineLoad());
		}

		/// <summary>
		/// Updates the studio system so the loading state advances, then polls each frame until the
		/// state leaves LOADING.
		/// </summary>
		private IEnumerator<float> _CoroutineLoad()
		{
			eventDescription.loadSampleData();
			FMODUnity.RuntimeManager.StudioSystem.update();
			eventDescription.getSampleLoadingState(out var state);
			while (state == FMOD.Studio.LOADING_STATE.LOADING)
			{
				yield return float.NegativeInfinity;
				eventDescription.getSampleLoadingState(out state);
			}
		}

		private void UnloadSamples()
		{
			eventDescription.unloadSampleData();
			FMODUnity.RuntimeManager.StudioSystem.update();
		}

		private void createCallbackManager()
		{
		}

		private void destroyCallbackManager()
		{
		}
	}
}
