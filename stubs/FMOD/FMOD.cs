// Stand-in for the FMOD Studio API (FMOD, FMOD.Studio): a state model with no sound; instances' playback and pause state and parameters, global parameters and bus volumes are kept and read back.
using System;
using System.Collections.Generic;
using FMODUnity;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
        ERR_EVENT_NOTFOUND
    }

    public struct GUID
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum LOADING_STATE
    {
        UNLOADING,
        LOADING,
        LOADED,
        ERROR
    }

    public enum EVENT_PROPERTY
    {
        MINIMUM_DISTANCE = 3,
        MAXIMUM_DISTANCE = 4
    }

    [Flags]
    public enum EVENT_CALLBACK_TYPE
    {
    }

    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr instance, IntPtr parameters);

    public struct USER_PROPERTY
    {
    }

    public struct PARAMETER_DESCRIPTION
    {
    }

    // There are no banks: a description knows its path only, and has no user properties or parameter descriptions.
    public struct EventDescription
    {
        internal string path;

        public bool isValid()
        {
            return path != null;
        }

        private RESULT Result()
        {
            return path != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getMinimumDistance(out float distance)
        {
            distance = 1f;
            return Result();
        }

        public RESULT getMaximumDistance(out float distance)
        {
            distance = 20f;
            return Result();
        }

        public RESULT getSoundSize(out float size)
        {
            size = 0f;
            return Result();
        }

        public RESULT getUserProperty(string name, out USER_PROPERTY property)
        {
            property = default(USER_PROPERTY);
            return path != null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = default(PARAMETER_DESCRIPTION);
            return path != null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getSampleLoadingState(out LOADING_STATE state)
        {
            state = path != null ? LOADING_STATE.LOADED : LOADING_STATE.ERROR;
            return Result();
        }

        public RESULT loadSampleData()
        {
            return Result();
        }

        public RESULT unloadSampleData()
        {
            return Result();
        }

        public RESULT isOneshot(out bool oneshot)
        {
            oneshot = false;
            return Result();
        }

        public RESULT getInstanceCount(out int count)
        {
            var p = path;
            count = RuntimeManager.liveInstances.FindAll(i => i.path == p).Count;
            return Result();
        }

        public RESULT releaseAllInstances()
        {
            var p = path;
            foreach (var instance in RuntimeManager.liveInstances.FindAll(i => i.path == p))
            {
                instance.stop(STOP_MODE.IMMEDIATE);
                instance.release();
            }
            return Result();
        }
    }

    // A handle to shared instance state: copies see the same instance, and release or clearHandle make it invalid.
    public struct EventInstance
    {
        internal class Data
        {
            public string path;
            public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
            public bool paused;
            public bool released;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        internal Data data;

        // Read-back for tests: the event path, or null for an invalid handle.
        public string path
        {
            get { return isValid() ? data.path : null; }
        }

        public bool isValid()
        {
            return data != null && !data.released;
        }

        private RESULT Set(Action<Data> change)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            change(data);
            return RESULT.OK;
        }

        public RESULT start()
        {
            return Set(d => d.state = PLAYBACK_STATE.PLAYING);
        }

        public RESULT stop(STOP_MODE mode)
        {
            return Set(d => d.state = PLAYBACK_STATE.STOPPED);
        }

        public RESULT release()
        {
            var released = data;
            var result = Set(d => d.released = true);
            RuntimeManager.liveInstances.RemoveAll(i => i.data == released);
            return result;
        }

        public void clearHandle()
        {
            data = null;
        }

        public RESULT setPaused(bool paused)
        {
            return Set(d => d.paused = paused);
        }

        public RESULT getPaused(out bool paused)
        {
            paused = isValid() && data.paused;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isValid() ? data.state : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            return Set(d => d.parameters[name] = value);
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            return Set(d => { });
        }

        public RESULT setProperty(EVENT_PROPERTY index, float value)
        {
            return Set(d => { });
        }

        public RESULT setVolume(float volume)
        {
            return Set(d => { });
        }

        public RESULT triggerCue()
        {
            return Set(d => { });
        }
    }

    // Events carry no routing without banks, so a bus stops every live instance.
    public struct Bus
    {
        internal string path;

        public RESULT getVolume(out float volume)
        {
            if (!RuntimeManager.busVolumes.TryGetValue(path, out volume))
            {
                volume = 1f;
            }
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            RuntimeManager.busVolumes[path] = volume;
            return RESULT.OK;
        }

        public RESULT stopAllEvents(STOP_MODE mode)
        {
            foreach (var instance in RuntimeManager.liveInstances.ToArray())
            {
                instance.stop(mode);
            }
            return RESULT.OK;
        }
    }

    public struct System
    {
        public RESULT update()
        {
            return RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            RuntimeManager.globalParameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            return RuntimeManager.globalParameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }
    }
}
