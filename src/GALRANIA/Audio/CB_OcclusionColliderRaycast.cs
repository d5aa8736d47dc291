/*
 * Works out how blocked a sound is from the player and stores that value on the sound as an
 * occlusion parameter. The player's ListenerRaycastManager supplies listener points, and each
 * OcclusionSource casts a ray from every listener point to its own origin and to its extra
 * OcclusionSourceRaycastPoint targets. A ray counts as blocked when it passes a collider that
 * carries OcclusionCollider. Each target scores blocked rays divided by listener points, plus the
 * target's weight for extra points, and the smallest score is stored on soundData. Sources
 * register with the audio controller in Start and on streaming enable, and on streaming disable or
 * destroy they unregister and kill their running pass.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MEC;
using GALRANIA.Streaming;

namespace GALRANIA.Audio
{
    [AddComponentMenu("CB Audio/Occlusion/CB Occlusion Listener Raycast Manager")]
    
    public class ListenerRaycastManager : MonoBehaviour
    {
        /// <summary>
        /// The number of these points is the denominator of every occlusion ratio.
        /// </summary>
        [SerializeField]
        ListenerRaycastPoint[] raycastPoints;
        public ListenerRaycastPoint[] RaycastPoints { get => raycastPoints; }
    }

    [AddComponentMenu("CB Audio/Occlusion/CB Occlusion Listener Raycast Point")]
    public class ListenerRaycastPoint : MonoBehaviour
    {
        [SerializeField]
        float weight;
        public float Weight { get => weight; }

        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "CBComponents/OcclusionSourcePoint.png", true);
        } 
    }

    /// <summary>
    /// A ray counts as blocked when any collider it hits has this component. The ray test does not
    /// read weight.
    /// </summary>
    [AddComponentMenu("CB Audio/Occlusion/CB Occlusion Collider")]

    public class OcclusionCollider : MonoBehaviour
    {
        [SerializeField]
        float weight;
        public float Weight { get => weight; }
    }

    /// <summary>
    /// Per-source settings: whether the sound's own position is a ray target, extra target points,
    /// and a distance cutoff that can be turned off.
    /// </summary>
    [Serializable]
    public class OcclusionSourceData
    {
        [SerializeField]
        bool originIsOccSource = true;
        public bool OriginIsOccSource { get => originIsOccSource; }
        [SerializeField]
        OcclusionSourceRaycastPoint[] raycastSources;
        public OcclusionSourceRaycastPoint[] RaycastSources { get => raycastSources; }

        [SerializeField]
        bool hasMaxDistance = true;
        public bool HasMaxDistance { get => hasMaxDistance; }
        [SerializeField]
        [Range(0.0f, 100.0f)]
        float maxDistance = 100.0f;
        public float MaxDistance { get => maxDistance; }
    }

    /// <summary>
    /// soundData and sourcePoints are hidden in the inspector. raycasts is taken from the player
    /// only in Start.
    /// </summary>
    [AddComponentMenu("CB Audio/Occlusion/CB Occlusion Source")]

    public class OcclusionSource : SimpleStreamableObject
    {
        [HideInInspector]
        public SoundEventData soundData;
        [HideInInspector]
        public OcclusionSourceData sourcePoints;
        ListenerRaycastManager raycasts;

        CoroutineHandle handle;
        public CoroutineHandle Handle { get => handle; }
        CoroutineHandle firstHandle;
        bool firstRun;
        public bool FirstRun { get => firstRun; }

        /// <summary>
        /// results holds one score per target and is reused across passes. hitArray records at most
        /// 32 hits per ray.
        /// </summary>
        List<float> results;
        RaycastHit[] hitArray;
        int occlusionLayerMask = 1048576;
        int hits;
        int counter;

        int totalRaycastHits;

        /// <summary>
        /// If no player exists yet, raycasts stays null, and _DoOcclusion then only waits a frame
        /// while in range.
        /// </summary>
        void Start()
        {
            results = new List<float>();
            hitArray = new RaycastHit[32];
            firstRun = true;
            if (Engine.player != null)
            {
                raycasts = Engine.player.raycastManager;
            }
            GameServices.audioController.RegisterOcclusionSource(this);
        }

        /// <summary>
        /// Resets firstRun to true and registers again; raycasts is not fetched again here.
        /// </summary>
        public override void OnStreamableEnable(IStreamableParent parent)
        {
            firstRun = true;
            GameServices.audioController.RegisterOcclusionSource(this);
        }

        public override void OnStreamableDisable()
        {
            Unregister();
        }

        void OnDestroy()
        {
            Unregister();
        }

        /// <summary>
        /// Also kills the pass recorded in handle, so an unfinished calculation cannot write to the
        /// sound after disable or destroy.
        /// </summary>
        void Unregister()
        {
            GameServices.audioController.UnregisterOcclusionSource(this);
            Timing.KillCoroutines(handle);

        }

        /// <summary>
        /// One occlusion pass, spread over several frames. The first yield records this coroutine's
        /// handle for Unregister. When in range, firstOccRun clears FirstRun and is passed as
        /// ignoreseek, so a first pass sets the value at once instead of seeking.
        /// </summary>
        public IEnumerator<float> _DoOcclusion(bool firstOccRun = false)
        {
            yield return Timing.GetMyHandle(x => handle = x);
            if (Engine.player != null)
            {
                float distance = (Engine.player.gameObject.transform.position - gameObject.transform.position).magnitude;
                // With the max distance option on, beyond MaxDistance the sound is set fully occluded (1).
                if (!sourcePoints.HasMaxDistance || distance <= sourcePoints.MaxDistance)
                {
                    if (firstOccRun)
                    {
                        firstRun = false;
                }
                if (raycasts != null && sourcePoints != null)
                {
                    
                    int maxhits = raycasts.RaycastPoints.Length;

                    // Reset for each pass, because these buffers are fields.
                    results.Clear();
                    hits = 0;
                    counter = 0;
                    //If we need the origin to be an occlusion source
                    if (sourcePoints.OriginIsOccSource)
                    {

                        foreach (var point in raycasts.RaycastPoints)
                        {
                            Vector3 direction = gameObject.transform.position - point.transform.position;
                            // Cleared before each cast: RaycastNonAlloc fills only the first
                            // entries, and the loop below scans all 32, so hits left from an
                            // earlier ray would otherwise count.
                            Array.Clear(hitArray, 0, hitArray.Length);
                            totalRaycastHits = Physics.RaycastNonAlloc(point.transform.position, direction / direction.magnitude, hitArray, direction.magnitude);

                            // Hits come in no set order. Any OcclusionCollider on the ray marks it
                            // blocked once, and then the scan stops.
                            foreach (var hit in hitArray)
                            {
                                if (hit.collider != null)
                                {
                                    if (hit.collider.GetComponent<OcclusionCollider>() != null)
                                    {
                                        Debug.DrawLine(point.transform.position, gameObject.transform.position, Color.red);
                                        hits++;
                                        break;
                                    }
                                    else
                                        Debug.DrawLine(point.transform.position, gameObject.transform.position, Color.green);
                                }
                            }

                            // Waits a frame after every fifth ray. Example: 12 listener points
                            // give waits after rays 5 and 10.
                            counter++;
                            if (counter % 5 == 0)
                            {
                                yield return Timing.WaitForOneFrame;
                            }
                        }

                        // Example: 1 blocked ray out of 4 listener points gives 0.25.
                        results.Add((float)hits / maxhits);
                    }

                    //Do Additionals
                    foreach (var point in sourcePoints.RaycastSources)
                    {
                        if (point == null)
                            continue;
                        hits = 0;
                        counter = 0;
                        foreach (var occPoint in raycasts.RaycastPoints)
                        {
                            Vector3 direction = point.transform.position - occPoint.transform.position;
                            Array.Clear(hitArray, 0, hitArray.Length);
                            totalRaycastHits = Physics.RaycastNonAlloc(occPoint.transform.position, direction / direction.magnitude, hitArray, direction.magnitude);

                            foreach (var hit in hitArray)
                            {
                                if (hit.collider != null)
                                {
                                    if (hit.collider.GetComponent<OcclusionCollider>() != null)
                                    {
                                        Debug.DrawLine(occPoint.transform.position, point.transform.position, Color.red);
                                        hits++;
                                        break;
                                    }
                                    else
                                        Debug.DrawLine(occPoint.transform.position, point.transform.position, Color.green);
                                }
                            }

                            counter++;
                            if (counter % 5 == 0)
                            {
                                yield return Timing.WaitForOneFrame;
                            }
                        }
                        // Adding the weight makes extra targets less likely to be chosen. Example:
                        // 2 of 4 rays blocked with weight 0.2 gives 0.7, which loses to an origin
                        // score of 0.25.
                        results.Add((float)hits / maxhits + point.Weight);
                    }

                    //now that we have all results by distance pick the lowest value, then pass it through in the event.
                    results.Sort();
                        // With no targets, meaning the origin is off and no extra points are set,
                        // the value is 1.
                        soundData.StoreParameter(AudioController.occlusionParameter, results.Count > 0 ? results[0] : 1.0f, true, firstOccRun);
                }
                else
                    yield return Timing.WaitForOneFrame;
                }
                else
                    soundData.StoreParameter(AudioController.occlusionParameter, 1f, true, firstOccRun);
        }
        }

        /// <summary>
        /// Uses the normal seek speed, so the value moves toward 1 rather than jumping.
        /// </summary>
        public void SetFullOccluded()
        {
            soundData.StoreParameter(AudioController.occlusionParameter, 1f, true, false);
        }

            /// <summary>
            /// True whenever the player is within MaxDistance, or the max distance option is off,
            /// whether the sound plays or not.
            /// </summary>
            public bool CanOcclude()
        {
            // Returns false when there is no player.
            if (Engine.player != null)
            {
                float distance = (Engine.player.gameObject.transform.position - gameObject.transform.position).magnitude;
                if (!sourcePoints.HasMaxDistance || distance <= sourcePoints.MaxDistance)
                {
                    if (soundData.IsPlaying())
                    {
                        soundData.IsPaused();
                        return true;
                    }
                    else
                        return true;
                }
                else
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Also true when there is no player; otherwise it is the opposite of the range test in
        /// CanOcclude.
        /// </summary>
        public bool IsTooFar()
        {
            if (Engine.player != null)
            {
                float distance = (Engine.player.gameObject.transform.position - gameObject.transform.position).magnitude;
                if (!sourcePoints.HasMaxDistance || distance <= sourcePoints.MaxDistance)
                    return false;
                else
                    return true;
            }
            else
                return true;
        }
    }

    /// <summary>
    /// Its weight, 0 to 1 in the inspector, is added to this point's blocked ratio in _DoOcclusion.
    /// </summary>
    [AddComponentMenu("CB Audio/Occlusion/CB Occlusion Source Raycast Point")]
    public class OcclusionSourceRaycastPoint : MonoBehaviour
    {
        [SerializeField]
        [Range(0.0f, 1.0f)]
        float weight;
        public float Weight { get => weight; }

        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "CBComponents/OcclusionSourcePoint.png", true);
        }
    }
}
