// Stand-in for FMOD's Unity integration (FMODUnity): the runtime manager's event registry and attributes, with read-back for tests.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string path)
            : base("[FMOD] Event not found: " + path)
        {
        }
    }

    public class EventRefAttribute : Attribute
    {
    }

    public class ParamRefAttribute : Attribute
    {
    }

    [Serializable]
    public class ParamRef
    {
        public string Name;
        public float Value;
    }

    // There are no banks: every path under "event:/" or "snapshot:/" is a known event, any other path is not found.
    public static class RuntimeManager
    {
        // Read-back for tests: the instances created and not yet released.
        public static readonly List<EventInstance> liveInstances = new List<EventInstance>();
        internal static readonly Dictionary<string, float> busVolumes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, float> globalParameters = new Dictionary<string, float>();
        private static readonly Dictionary<GUID, string> paths = new Dictionary<GUID, string>();

        static RuntimeManager()
        {
            UnityPlayer.onReset += () =>
            {
                liveInstances.Clear();
                busVolumes.Clear();
                globalParameters.Clear();
            };
        }

        public static FMOD.Studio.System StudioSystem
        {
            // Each read gives a new default system here, unlike FMODUnity, which returns the one
            // Studio system it initialized.
            get { return new FMOD.Studio.System(); }
        }

        public static EventDescription GetEventDescription(string path)
        {
            if (path == null || !(path.StartsWith("event:/") || path.StartsWith("snapshot:/")))
            {
                throw new EventNotFoundException(path);
            }
            return new EventDescription { path = path };
        }

        public static GUID PathToGUID(string path)
        {
            GetEventDescription(path);
            byte[] hash;
            using (var md5 = MD5.Create())
            {
                // The GUID is an MD5 hash of the path, recorded so that CreateInstance can map it
                // back to the path; FMODUnity instead looks the path up in the loaded banks.
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(path));
            }
            var guid = new GUID
            {
                Data1 = BitConverter.ToInt32(hash, 0),
                Data2 = BitConverter.ToInt32(hash, 4),
                Data3 = BitConverter.ToInt32(hash, 8),
                Data4 = BitConverter.ToInt32(hash, 12)
            };
            paths[guid] = path;
            return guid;
        }

        public static EventInstance CreateInstance(GUID guid)
        {
            string path;
            if (!paths.TryGetValue(guid, out path))
            {
                throw new EventNotFoundException(guid.Data1.ToString("x8"));
            }
            var instance = new EventInstance { data = new EventInstance.Data { path = path } };
            liveInstances.Add(instance);
            return instance;
        }

        public static void PlayOneShot(string path, Vector3 position = new Vector3())
        {
            try
            {
                var instance = CreateInstance(PathToGUID(path));
                instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
                instance.start();
                instance.release();
            }
            catch (EventNotFoundException)
            {
                UnityEngine.Debug.LogWarning("[FMOD] Event not found: " + path);
            }
        }

        public static Bus GetBus(string path)
        {
            // Any path gives a bus here, unlike FMODUnity, which throws BusNotFoundException for a
            // bus the loaded banks do not hold.
            return new Bus { path = path };
        }

        /// <summary>
        /// Does nothing in this stub, unlike FMODUnity, which keeps the instance's 3D attributes
        /// following the transform while it plays.
        /// </summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidBody2D)
        {
            AttachInstanceToGameObject(instance, transform, (Rigidbody)null);
        }
    }

    public static class RuntimeUtils
    {
        private static VECTOR ToFMODVector(Vector3 v)
        {
            return new VECTOR { x = v.x, y = v.y, z = v.z };
        }

        internal static ATTRIBUTES_3D To3DAttributes(Vector3 position)
        {
            return new ATTRIBUTES_3D { position = ToFMODVector(position), forward = ToFMODVector(Vector3.forward), up = ToFMODVector(Vector3.up) };
        }

        public static ATTRIBUTES_3D To3DAttributes(this GameObject go, Rigidbody rigidbody = null)
        {
            var attributes = To3DAttributes(go.transform.position);
            attributes.forward = ToFMODVector(go.transform.forward);
            attributes.up = ToFMODVector(go.transform.up);
            if (rigidbody != null)
            {
                attributes.velocity = ToFMODVector(rigidbody.velocity);
            }
            return attributes;
        }

        public static ATTRIBUTES_3D To3DAttributes(this GameObject go, Rigidbody2D rigidbody)
        {
            // The 2D body's velocity is dropped here, unlike FMODUnity, which copies it into the
            // attributes.
            return To3DAttributes(go, (Rigidbody)null);
        }
    }
}
