/*
 * Plays FMOD Studio music through named slots: MusicController maps string IDs to MusicCueData
 * objects, and PlayCue either fills a new slot or swaps the cue already in it. Each MusicCueData
 * owns one EventInstance. Play creates it from the event path, gives it the stored parameters and
 * attaches it to a GameObject, and a per-instance coroutine releases it once playback ends.
 * LateUpdate drops slots whose instance has stopped on its own. Game messages drive the flow:
 * Awake registers listeners and starts the menu cue, load completion fades that cue out, pause
 * holds flagged cues, unpause resumes them, and objective completion plays the objective cue.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.Serialization;
using MEC;

namespace GALRANIA.Audio
{
    [AddComponentMenu("CB Audio/Controllers/CB Music Controller")]
    
    public class MusicController : MonoBehaviour
    {
        public MusicCueData menuMusicEvent;
        public MusicCueData objectiveStandardEvent;

        private EventInstance menuMusic;

        private CoroutineHandle removeHandle;
        /// <summary>
        /// Live cues by slot ID, one cue per ID. Replacing or removing an entry always stops the
        /// cue it held first.
        /// </summary>
        Dictionary<string, MusicCueData> playingMusic = new Dictionary<string, MusicCueData>();

        Dictionary<string, MusicCueData> m0globalCues = new Dictionary<string, MusicCueData>();
        Dictionary<string, MusicCueData> m1accentCues = new Dictionary<string, MusicCueData>();
        Dictionary<string, MusicCueData> m2overlayCues = new Dictionary<string, MusicCueData>();
        Dictionary<string, MusicCueData> m3ambientCues = new Dictionary<string, MusicCueData>();
        Dictionary<string, MusicCueData> m4areaCues = new Dictionary<string, MusicCueData>();
        Dictionary<string, MusicCueData> m5eventCues = new Dictionary<string, MusicCueData>();

        void Awake()
        {
            Initialize();
        }

 

        /// <summary>
        /// Prunes slots whose cue has ended by itself. IsPaused only reports true while the
        /// instance is playing, so the test comes down to !IsPlaying().
        /// </summary>
        void LateUpdate()
        {
            // IDs are gathered first because StopCue removes entries from playingMusic, and
            // removing an entry inside the foreach would throw InvalidOperationException.
            List<string> removeIDs = new List<string>();
            foreach (var data in playingMusic)
            {
                if (!data.Value.IsPaused() && !data.Value.IsPlaying())
                    removeIDs.Add(data.Key);
            }
            // Immediate stop: the instance is already stopped, so this clears the cue's stored
            // parameters and drops the slot.
            foreach (var remove in removeIDs)
                StopCue(remove, false);
        }

        private void Initialize()
        {

            AddMessageListeners();
            StartMenuMusic();
        }

        private void AddMessageListeners()
        {
            Messages.Messenger.AddListener(Messages.LoadEvents.GameLoadBegin, OnLoadBegin);
            Messages.Messenger.AddListener(Messages.LoadEvents.GameLoadComplete, OnLoadComplete);
            Messages.Messenger.AddListener(Messages.GameEvents.GamePaused, OnPause);
            Messages.Messenger.AddListener(Messages.GameEvents.GameUnpaused, OnUnpause);
            Messages.Messenger.AddListener<string>(Messages.QuestEvents.ObjectiveCompleted, OnObjectiveComplete);
        }

        /// <summary>
        /// Stops every slot at once, then registers the message listeners again and restarts the
        /// menu cue under "menuCue". The dictionary is empty by then, so PlayCue adds a fresh slot
        /// instead of exchanging.
        /// </summary>
        public void CleanupAndReset()
        {
            StopAllCues();
            AddMessageListeners();
            StartMenuMusic();
        }

        /// <summary>
        /// Clears only after the loop, because entries cannot be removed while the dictionary is
        /// being enumerated. Stop also clears each cue's stored parameters.
        /// </summary>
        public void StopAllCues()
        {
            foreach (var pair in playingMusic)
                pair.Value.Stop(false);
            playingMusic.Clear();
        }

        /// <summary>
        /// An empty ID or a null cue is ignored. An ID already in use goes to ExchangeCue.
        /// linkOverride and overrideSerializedGameObject are passed through to MusicCueData.Play,
        /// which picks the attach object.
        /// </summary>
        public void PlayCue(string id, MusicCueData cue, GameObject linkOverride = null, bool overrideSerializedGameObject = true)
        {
            if (string.IsNullOrEmpty(id) || cue == null) return;

            if (playingMusic.ContainsKey(id))
            {
                ExchangeCue(id, cue, linkOverride, overrideSerializedGameObject);
                return;
            }

            playingMusic.Add(id, cue);
            cue.Play(linkOverride, overrideSerializedGameObject);
        }

        /// <summary>
        /// Writes each extra parameter into the cue's stored list so Play applies it at start. Play
        /// clears stored parameters afterwards by default, so these values affect only this start.
        /// additionalStartParameters must not be null, since the loop reads it directly.
        /// </summary>
        public void PlayCue(string id, MusicCueData cue, List<ParamRef> additionalStartParameters, GameObject linkOverride = null, bool overrideSerializedGameObject = true)
        {
            if (string.IsNullOrEmpty(id) || cue == null) return;

            if (playingMusic.ContainsKey(id))
            {
                ExchangeCue(id, cue, additionalStartParameters, linkOverride, overrideSerializedGameObject);
                return;
            }

            playingMusic.Add(id, cue);
            foreach(var param in additionalStartParameters)
                cue.StoreParameter(param.Name, param.Value, true);
            cue.Play(linkOverride, overrideSerializedGameObject);
        }

        /// <summary>
        /// With allowfadeout true the event runs its own fade. The slot is removed at once either
        /// way, so IsCuePlaying is false even during the fade.
        /// </summary>
        public void StopCue(string id, bool allowfadeout = true)
        {
            if (string.IsNullOrEmpty(id)) return;

            if (playingMusic.ContainsKey(id))
            {
                playingMusic[id].Stop(allowfadeout);
                playingMusic.Remove(id);
            }
        }

        /// <summary>
        /// A running, unpaused cue gets the value both stored and applied. A paused cue gets it
        /// applied to the live instance only, without storing it. A stopped cue gets nothing,
        /// because SetParameter checks IsPlaying. Example: a paused cue given ("intensity", 0.8)
        /// changes now, but 0.8 is not in its stored list for a later Play.
        /// </summary>
        public void SetCueParameter(string id, string param, float value, bool ignoreseekspeed = false)
        {
            if (string.IsNullOrEmpty(id)) return;

            if (playingMusic.ContainsKey(id))
            {
                MusicCueData data = playingMusic[id];
                if (data.IsPlaying() && !data.IsPaused())
                {
                    data.StoreParameter(param, value, true, ignoreseekspeed);
                }
                else
                    data.SetParameter(param, value, ignoreseekspeed);
            }
        }

        /// <summary>
        /// Sets an FMOD Studio global parameter on the whole system, independent of any slot.
        /// </summary>
        public void SetGlobalParameter(string param, float value, bool ignoreseekspeed = false)
        {
            RuntimeManager.StudioSystem.setParameterByName(param, value, ignoreseekspeed);
        }

        /// <summary>
        /// Calls FMOD triggerCue so a running event can move past its sustain point. Does nothing
        /// if the slot is absent or its cue is not playing.
        /// </summary>
        public void TriggerCueKeyoff(string id)
        {
            if (string.IsNullOrEmpty(id)) return;

            if (playingMusic.ContainsKey(id))
                playingMusic[id].TriggerCue();
        }

        /// <summary>
        /// Stops the old cue with a fade, which also clears its stored parameters, then puts the
        /// new cue in the same slot and plays it. If the same MusicCueData is passed again, it is
        /// stopped and restarted.
        /// </summary>
        private void ExchangeCue(string id, MusicCueData cue, GameObject linkOverride = null, bool overrideSerializedGameObject = true)
        {
            if (string.IsNullOrEmpty(id)) return;

            if (playingMusic.ContainsKey(id))
            {
                playingMusic[id].Stop();
                playingMusic[id] = cue;
                cue.Play(linkOverride, overrideSerializedGameObject);
            }
        }

        /// <summary>
        /// The extra parameters are stored after the old cue stops. This order matters when both
        /// are the same object, because Stop clears the stored list and would otherwise wipe the
        /// new values.
        /// </summary>
        private void ExchangeCue(string id, MusicCueData cue, List<ParamRef> additionalStartParameters, GameObject linkOverride = null, bool overrideSerializedGameObject = true)
        {
            if (string.IsNullOrEmpty(id)) return;

            if (playingMusic.ContainsKey(id))
            {
                playingMusic[id].Stop();
                playingMusic[id] = cue;
                foreach (var param in additionalStartParameters)
                    cue.StoreParameter(param.Name, param.Value, true);
                cue.Play(linkOverride, overrideSerializedGameObject);
            }
        }

        /// <summary>
        /// Reports slot membership only, not FMOD playback state. A cue that ended by itself still
        /// counts until the next LateUpdate prunes it.
        /// </summary>
        public bool IsCuePlaying(string id)
        {
            if (string.IsNullOrEmpty(id)) return false;

            if (playingMusic.ContainsKey(id))
                return true;
            return false;
        }

        void OnLoadBegin()
        {

        }

        void OnLoadComplete()
        {
            // "menuCue" is the ID StartMenuMusic uses, so this fades the menu music out after a
            // load.
            StopCue("menuCue");
        }

        void OnGameStart()
        {

        }

        /// <summary>
        /// Pauses only cues whose FMOD event has a user property named pauseCue; the property's
        /// value is not read. Other cues keep playing through the game pause. CueDescription looks
        /// the event up on every access, and an unknown path gives a handle whose query is not OK,
        /// so that cue keeps playing.
        /// </summary>
        void OnPause()
        {
            FMOD.Studio.USER_PROPERTY prop;
            foreach (var pair in playingMusic)
            {
                if(pair.Value.CueDescription.getUserProperty("pauseCue", out prop) == FMOD.RESULT.OK)
                    pair.Value.Pause();
            }
        }

        /// <summary>
        /// Unpauses every slot, including cues that were never paused. Unpause only acts on playing
        /// instances.
        /// </summary>
        void OnUnpause()
        {
            foreach (var pair in playingMusic)
            {
                pair.Value.Unpause();
            }
        }

        private void StartMenuMusic()
        {
            PlayCue("menuCue", menuMusicEvent);
        }

        /// <summary>
        /// objectiveName is not used. Every completion plays objectiveStandardEvent in the single
        /// "objectiveCue" slot, so a completion while that cue runs stops it with a fade and starts
        /// it again.
        /// </summary>
        void OnObjectiveComplete(string objectiveName)
        {
            PlayCue("objectiveCue", objectiveStandardEvent);
        }
    }

    /// <summary>
    /// Pairs a serialized FMOD event setup with the handle of its latest instance. Play retires the
    /// previous instance before creating a new one, so only one instance is tracked at a time.
    /// </summary>
    [System.Serializable]
    public class MusicCueData
    {
        /// <summary>
        /// Empty makes Play warn and return. A path that names no known event makes both Play and
        /// PreloadSamples warn and return.
        /// </summary>
        [SerializeField]
        [EventRef]
        string cuePath = "";
        [SerializeField]
        MusicCueType cueType;
        public string CuePath { get { return cuePath; } }

        public MusicCueType CueType { get { return cueType; } }

        //the parameters associated with the event
        [SerializeField]
        List<ParamRef> cueParameters = new List<ParamRef>();
        List<ParamRef> CueParameters { get { return cueParameters; } }

        //GameObject that the cue is associated with.
        public GameObject gameObjectLink;

        //tags to associcate with the cue
        [SerializeField]
        List<string> cueTags = new List<string>();

        [SerializeField]
        bool performCallbacks;
        public List<string> CueTags { get { return cueTags; } }

        public bool PerformingCallbacks { get { return performCallbacks; } }

        /// <summary>
        /// May refer to an instance that was released or cleared, so callers go through IsPlaying,
        /// which checks isValid first.
        /// </summary>
        private EventInstance cueInstance;
        public EventInstance CueInstance { get { return cueInstance; } }

        private EventDescription cueDescription;
        /// <summary>
        /// Looks the event up again on every access and caches it in cueDescription. An unknown
        /// path logs a warning and returns a default EventDescription that refers to no event.
        /// </summary>
        public EventDescription CueDescription
        {
            get
            {
                try
                {
                    cueDescription = RuntimeManager.GetEventDescription(cuePath);
                    return cueDescription;
                }
                catch (EventNotFoundException)
                {
                    Debug.LogWarning("[FMOD-SCP] Cue not found: " + cuePath + ". Lookup failed");
                    return new EventDescription();
                }
            }
        }

        /// <summary>
        /// Play kills this coroutine before creating a new instance. ExecuteWhenFinished reads the
        /// cueInstance field, so an old watcher would otherwise also wait on, and then release, the
        /// new instance.
        /// </summary>
        private CoroutineHandle completedHandle;

        /// <summary>
        /// Applies to the live instance only, even a paused one. Nothing is stored, so the value is
        /// not reapplied by the next Play.
        /// </summary>
        public void SetParameter(string name, float val, bool ignoreseek = false)
        {
            if (IsPlaying())
                cueInstance.setParameterByName(name, val, ignoreseek);
        }

        /// <summary>
        /// Inserts or updates the name in the stored list; names are matched case-sensitively. With
        /// set true it also applies the value live. Example: with [("a",0)] stored, ("a",1) updates
        /// index 0 and ("b",2) appends. When a name is duplicated, only its first entry is updated.
        /// </summary>
        public void StoreParameter(string name, float val, bool set = true, bool ignoreseek = false)
        {
            //see if the parameter already exists
            if (CheckParameterListForExisting(name) == -1)
            {
                //if it doesn't create a new one
                ParamRef param = new ParamRef();
                param.Name = name;
                param.Value = val;
                cueParameters.Add(param);
            }
            else
            {
                //if it does set the value
                cueParameters[CheckParameterListForExisting(name)].Value = val;
            }

            if(set)
                SetParameter(name, val, ignoreseek);
        }

        /// <summary>
        /// Removes only the first entry with that name; a missing name is ignored.
        /// </summary>
        public void RemoveStoredParam(string name)
        {
            if (CheckParameterListForExisting(name) != -1)
            {
                cueParameters.RemoveAt(CheckParameterListForExisting(name));
            }
        }

        public void ClearAllStoredParams()
        {
            cueParameters.Clear();
        }

        /// <summary>
        /// Linear search that returns the index of the first name match, or -1.
        /// </summary>
        int CheckParameterListForExisting(string name)
        {
            for(int i = 0; i < cueParameters.Count; i++)
            {
                if (cueParameters[i].Name == name)
                    return i;
            }
            return -1;
        }

        public void TriggerCue()
        {
            if (IsPlaying())
                cueInstance.triggerCue();
        }

        /// <summary>
        /// Order of steps: check the path, resolve the description, apply the instance-count guard,
        /// retire the previous instance, pick the attach object, create and place the new instance,
        /// apply stored parameters, start it and start its watcher. Stored parameters, including
        /// ones set in the inspector, are cleared at the end unless clearStoredParams is false.
        /// </summary>
        public void Play(GameObject playCueAt = null, bool overrideSerializedGameObject = true, bool clearStoredParams = true)
        {
            if (string.IsNullOrEmpty(cuePath))
            {
                UnityEngine.Debug.LogWarning("[FMOD-SCP] Cue path is null or empty!");
                return;
            }
            try
            {
                cueDescription = RuntimeManager.GetEventDescription(cuePath);
            }
            catch (EventNotFoundException)
            {
                Debug.LogWarning("[FMOD-SCP] Cue not found: " + cuePath + ". Lookup failed");
                return;
            }

            int count;
            cueDescription.getInstanceCount(out count);
            // Instance-count guard. Above 500 instances of this event, Play logs, releases them
            // all, enters spam mode and refuses to play. In spam mode each call is refused while
            // more than 10 instances remain. Example: a count of 501 triggers the release; a later
            // count of 12 returns; a count of 4 logs, leaves spam mode and plays.
            if (instanceSpam)
            {
                if (count > 10)
                {
                    return;
                }
                else
                {
                    UnityEngine.Debug.LogError("[FMOD-SCP] Event Instance Spam for " + cuePath + "has been released. Current count: " + count);
                    instanceSpam = false;
                }
            }
            else
            {
                if (count > 500)
                {
                    Debug.LogException(new System.Exception("[FMOD-SCP] Event Instance Spam detected for " + cuePath + "! Check related code. Current count: " + count));
                    instanceSpam = true;
                    cueDescription.releaseAllInstances();
                    return;
                }
            }
            
            bool isOneshot;
            cueDescription.isOneshot(out isOneshot);

            // A one-shot is released and its handle cleared, so it plays out untracked. Any other
            // event is stopped, with no fade if the game is paused or streaming and with a fade
            // otherwise. clearStoredParams is false here so the stored values carry over to the
            // new instance.
            if (Engine.GameState == GameState.paused || Engine.GameState == GameState.streaming)
            {
                if (isOneshot)
                {
                    cueInstance.release();
                    cueInstance.clearHandle();
                }
                else
                {
                    Stop(false, false);
                }
            }
            else
            {
                if (isOneshot)
                {
                    cueInstance.release();
                    cueInstance.clearHandle();
                }
                else
                {
                    Stop(true, false);
                }
            }

            // With no argument, gameObjectLink is used if it is set. An argument wins unless
            // overrideSerializedGameObject is false and gameObjectLink is set. Example: Play(x,
            // false) with gameObjectLink y attaches to y, while Play(x) attaches to x.
            if (playCueAt == null)
            {
                if (gameObjectLink != null)
                {
                    playCueAt = gameObjectLink;
                }
                else
                    playCueAt = null;
            }
            else
            {
                if (gameObjectLink != null && !overrideSerializedGameObject)
                    playCueAt = gameObjectLink;
            }
            
            Timing.KillCoroutines(completedHandle);
            cueInstance = RuntimeManager.CreateInstance(RuntimeManager.PathToGUID(cuePath));
            
            // Position and attachment are set before start, so the event begins at the object's
            // place. A Rigidbody is preferred; otherwise the Rigidbody2D overload is used, even
            // with a null body.
            if (playCueAt != null)
            {
                Rigidbody rb = playCueAt.GetComponent<Rigidbody>();
                Rigidbody2D rb2d = playCueAt.GetComponent<Rigidbody2D>();
                if (rb)
                {
                    cueInstance.set3DAttributes(RuntimeUtils.To3DAttributes(playCueAt, rb));
                    RuntimeManager.AttachInstanceToGameObject(cueInstance, playCueAt.transform, rb);
                }
                else
                {
                    cueInstance.set3DAttributes(RuntimeUtils.To3DAttributes(playCueAt, rb2d));
                    RuntimeManager.AttachInstanceToGameObject(cueInstance, playCueAt.transform, rb2d);
                }
            }

            foreach (ParamRef param in cueParameters)
            {
                // ignoreseekspeed true makes each stored value take effect at once instead of
                // seeking toward it.
                cueInstance.setParameterByName(param.Name, param.Value, true);
            }


            cueInstance.start();
            // The watcher starts after start so that IsPlaying sees a live instance. One-shots are
            // released right away; FMOD frees a released instance once it stops.
            completedHandle = Timing.RunCoroutine(ExecuteWhenFinished());

            if (isOneshot)
                cueInstance.release();

            if (clearStoredParams)
                ClearAllStoredParams();
        }

        /// <summary>
        /// Acts only while the instance is not STOPPED. The handle is not cleared here, so during a
        /// fade IsPlaying stays true, because the state is STOPPING.
        /// </summary>
        public void Stop(bool allowFadeout = true, bool clearStoredParams = true)
        {

            if (IsPlaying() && allowFadeout != false)
            {
                cueInstance.stop(STOP_MODE.ALLOWFADEOUT);
                cueInstance.release();
            }
            else if (IsPlaying() && !allowFadeout)
            {
                cueInstance.stop(STOP_MODE.IMMEDIATE);
                cueInstance.release();

            }

            if (clearStoredParams)
                ClearAllStoredParams();
        }

        public void Pause()
        {
            if (IsPlaying())
                cueInstance.setPaused(true);
        }

        public void Unpause()
        {
            if (IsPlaying())
                cueInstance.setPaused(false);
        }

        /// <summary>
        /// False whenever the instance is stopped or missing, even if it was paused before it
        /// stopped.
        /// </summary>
        public bool IsPaused()
        {
            if (IsPlaying())
            {
                bool paused;
                cueInstance.getPaused(out paused);
                if (paused)
                    return true;
            }
            return false;
        }

        //Checks if an instance of the cue exists, and if that instance is currently playing.
        public bool IsPlaying()
        {
            PLAYBACK_STATE state;
            if (cueInstance.isValid())
            {
                cueInstance.getPlaybackState(out state);
                // STARTING, SUSTAINING and STOPPING, which covers a fade in progress, all count as
                // playing.
                if (state != PLAYBACK_STATE.STOPPED)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Polls once per frame through MEC until the instance stops. It then releases the instance
        /// and clears the handle, so isValid turns false.
        /// </summary>
        IEnumerator<float> ExecuteWhenFinished()
        {
            while (IsPlaying())
            {
                yield return Timing.WaitForOneFrame;
            }
            if (cueInstance.isValid())
            {
                cueInstance.release();
                cueInstance.clearHandle();
            }
        }

        /// <summary>
        /// Spam mode for the guard in Play. It is kept per MusicCueData, while the count it checks
        /// covers the whole event description.
        /// </summary>
        private bool instanceSpam = false;

        #region preloading and unloading
        /// <summary>
        /// Resolves the event, then loads its sample data in a coroutine. An empty path returns
        /// silently.
        /// </summary>
        public void PreloadSamples()
        {
            if (string.IsNullOrEmpty(cuePath)) return;

            try
            {
                cueDescription = RuntimeManager.GetEventDescription(cuePath);
            }
            catch (EventNotFoundException)
            {
                Debug.LogWarning("[FMOD-SCP] Cue not found: " + cuePath + ". Lookup failed");
                return;
            }

            Timing.RunCoroutine(CoroutineLoad());
        }

        /// <summary>
        /// Requests the load and runs one Studio update so FMOD processes the request. It then
        /// polls each frame until the state leaves LOADING; a load error also ends the wait.
        /// </summary>
        IEnumerator<float> CoroutineLoad()
        {
            cueDescription.loadSampleData();
            RuntimeManager.StudioSystem.update();
            LOADING_STATE state;
            cueDescription.getSampleLoadingState(out state);
            while (state == LOADING_STATE.LOADING)
            {
                yield return Timing.WaitForOneFrame;
                cueDescription.getSampleLoadingState(out state);
            }
        }

        /// <summary>
        /// Uses the description cached by the last lookup in Play, PreloadSamples or the
        /// CueDescription getter, then updates Studio so the unload is processed.
        /// </summary>
        void UnloadSamples()
        {
            cueDescription.unloadSampleData();
            RuntimeManager.StudioSystem.update();
        }
        #endregion
    }
}
