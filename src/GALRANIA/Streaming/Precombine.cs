/*
 * Holds the serialized parts of an instantiated precombine and brings them up in a fixed order.
 * _InitializePrecombine first waits for _LoadParticleSystems to play every listed system, one per
 * frame, and refresh the particle bounds. It then waits for the lights to stream a few per frame,
 * and finally rotates the spawn walls to the parent's angle. The streamables, dependents and
 * key-needing components are exposed as arrays, and the loader calls OnFirstLoad on each
 * streamable. StreamProbes fits each reflection probe to the room's rotation, and a list of
 * recorded shadow settings lets all shadows be turned off and later restored.
 */
using System.Collections.Generic;
using MEC;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;
using GALRANIA.SaveLoad;
using System.Linq;

#pragma warning disable 649
#pragma warning disable 618

namespace GALRANIA.Streaming
{
    [ExecuteInEditMode]
    public class Precombine : SerializedMonoBehaviour
    {
        [SerializeField]
        private ParticleSystem[] _systemsToActivate;
        
        [SerializeField]
        private StreamedSECTR_Member[] _particleBounds;
        
        /// <summary>
        /// FormerlySerializedAs makes lights saved under the field name _lights load into this
        /// field.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_lights")]
        private StreamedLight[] _streamedLights;
        
        /// <summary>
        /// Interface-typed arrays are stored by Odin's serializer through SerializedMonoBehaviour,
        /// because Unity's own serializer does not handle them.
        /// </summary>
        [OdinSerialize]
        private IStreamableObject[] _streamables;

        [OdinSerialize]
        private IStreamableDependent[] _dependents; 
        
        [OdinSerialize]
        private INeedsDeterministicSaveKey[] _componentsNeedingKey; 
        
        [SerializeField]
        private StreamedProbe[] _streamedProbes;

        [SerializeField]
        private List<SpawnWall> _spawnWalls;

        [SerializeField]
        private List<MeshShadowSettingsData> _meshShadowSettings;

        public StreamedLight[] lights => _streamedLights;
        public IStreamableObject[] streamables => _streamables;
        public IStreamableDependent[] dependents => _dependents;
        public INeedsDeterministicSaveKey[] componentsNeedingKey => _componentsNeedingKey;
        public List<SpawnWall> spawnWalls => _spawnWalls;

        public bool isEnabled { get; private set; }
        public bool isEnabling { get; private set; }
        

        /// <summary>
        /// Entries whose renderer is gone are logged and dropped; i-- makes the loop revisit the
        /// index that the removal refilled.
        /// </summary>
        void DisableAllShadows()
        {
            for (int i = 0; i < _meshShadowSettings.Count; i++)
            {
                if (_meshShadowSettings[i].renderer == null)
                {
                    Debug.LogError("Removing mesh shadow setting as the renderer is null");
                    _meshShadowSettings.RemoveAt(i--);
                    continue;
                }
                _meshShadowSettings[i].renderer.shadowCastingMode = ShadowCastingMode.Off;
            }
        }

        /// <summary>
        /// Restores each renderer to the mode captured by GatherRenderers, pruning dead entries the
        /// same way.
        /// </summary>
        void ReapplyShadowSettings()
        {
            for (int i = 0; i < _meshShadowSettings.Count; i++)
            {
                if (_meshShadowSettings[i].renderer == null)
                {
                    Debug.LogError("Removing mesh shadow setting as the renderer is null");
                    _meshShadowSettings.RemoveAt(i--);
                    continue;
                }
                _meshShadowSettings[i].renderer.shadowCastingMode = _meshShadowSettings[i].shadowCastingMode;
            }
        }

        /// <summary>
        /// Records each child MeshRenderer's current shadow mode only once. Renderers already in
        /// the list are skipped, so a later call keeps the first recorded mode rather than the Off
        /// set by DisableAllShadows.
        /// </summary>
        void GatherRenderers()
        {
            MeshRenderer[] renderers = transform.GetComponentsInChildren<MeshRenderer>();
            if (_meshShadowSettings == null)
                _meshShadowSettings = new List<MeshShadowSettingsData>(renderers.Length);

            for (int i = 0; i < renderers.Length; i++)
            {
                if (_meshShadowSettings.FirstOrDefault(x => x.renderer == renderers[i]) == null)
                {
                    // Renderers carrying any hide flag are logged and not recorded.
                    if(renderers[i].hideFlags == HideFlags.None)
                        _meshShadowSettings.Add(new MeshShadowSettingsData(renderers[i], renderers[i].shadowCastingMode));
                    else
                        Debug.LogError("Not adding renderer since it has hide flags");
                }
            }
        }


        #region Init
        /// <summary>
        /// Requires a non-null parent, whose parentAngle is read after the lights have streamed.
        /// Each stage is awaited with WaitUntilDone, so the spawn walls rotate only after all
        /// particles and lights are up.
        /// </summary>
        public IEnumerator<float> _InitializePrecombine(IStreamableParent parent)
        {
            // We MUST wait for the particle systems to load.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(_LoadParticleSystems()));

            // Just stream the lights in.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(_StreamLightsAsync(2)));
            InitializeSpawnWalls(parent.parentAngle);
        }

        /// <summary>
        /// Turns off every streamed light through its own Disable; particles and probes are left as
        /// they are.
        /// </summary>
        public void Cleanup()
        {
            for (int i = 0; i < _streamedLights.Length; i++)
            {
                _streamedLights[i].Disable();
            }
        }

        IEnumerator<float> _LoadParticleSystems()
        {
            // Waits one frame before starting any system.
            yield return float.NegativeInfinity;

            for (int i = 0; i < _systemsToActivate.Length; i++)
            {
                // Play(true) also starts child particle systems; starting one system per frame
                // spreads the cost.
                _systemsToActivate[i].Play(true);
                yield return float.NegativeInfinity;
            }
            //Recalculates particle bounds after they're loaded.
            for (int i = 0; i < _particleBounds.Length; i++)
            {
                _particleBounds[i].ForceUpdate();
            }
        }

        /// <summary>
        /// amountPerFrame must be above zero, because it is the divisor in the modulo below.
        /// </summary>
        IEnumerator<float> _StreamLightsAsync(int amountPerFrame = 2)
        {
            //Enables the lights
            for (int i = 0; i < _streamedLights.Length; i++)
            {
                if (_streamedLights[i] == null)
                {
                    Debug.LogWarning("Error, null streamed light on " + name);
                    continue;
                }

                // Lights whose GameObject is inactive are not streamed, but they still count
                // toward the per-frame tally.
                if (_streamedLights[i].gameObject.activeSelf)
                    _streamedLights[i].Stream();


                // Yields after indices 0, amountPerFrame, 2*amountPerFrame and so on; with 2, the
                // frames stream lights {0}, {1,2}, {3,4}. A null entry skips this check for its
                // index.
                if (i % amountPerFrame == 0)
                    yield return float.NegativeInfinity;
            }
        }

        /// <summary>
        /// Called by the loader with the room's position and rotation; each probe is enabled, and
        /// its box and baked texture are set for the angle.
        /// </summary>
        public void StreamProbes(Vector3 parentPos, RotateAngle parentAngle)
        {
            for (int i = 0; i < _streamedProbes.Length; i++)
            {
                _streamedProbes[i].StreamAndPlace(parentPos, parentAngle);
            }
        }

        /// <summary>
        /// Rotates each spawn wall to match the parent room's rotation.
        /// </summary>
        void InitializeSpawnWalls(RotateAngle parentAngle)
        {
            for (int i = 0; i < _spawnWalls.Count; i++)
            {
                _spawnWalls[i].RotateOnRotateAngle(parentAngle);
            }
        }

        void StartParticles()
        {
            Timing.RunCoroutine(_LoadParticleSystems());
        }



        #endregion

        #region NOT USED

        public void Enable()
        {
        }

        public void Disable()
        {
        }

        public void Cancel()
        {
        }


        #endregion
    }
}
