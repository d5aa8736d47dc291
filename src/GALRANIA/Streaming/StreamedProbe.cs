/*
 * Enables a ReflectionProbe when its room streams in and adapts the probe to the room's rotation.
 * StreamAndPlace enables the probe and rotates its box for the given RotateAngle through
 * Utilities.RotateAndPlaceBounds. For a probe in custom mode, it also swaps in the baked texture
 * stored for that angle. The box comes from the serialized default-rotation values once
 * _probeDataHasSerialized is set, and otherwise from the probe's current center and size.
 * RotateInEditor applies the same box rotation without enabling the probe or changing its texture.
 */
using System;
using GALRANIA;
using GALRANIA.Utils;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

#pragma warning disable 618

namespace GALRANIA.Streaming
{   
    /// <summary>
    /// One baked reflection texture per supported rotation, looked up by GetTextureForRotateAngle.
    /// </summary>
    [Serializable]
    public class StreamedProbeTextures
    {
        public Texture deg0;
        public Texture deg90;
        public Texture deg180;
        public Texture deg270;
    }


    [RequireComponent(typeof(ReflectionProbe))]
    [DisallowMultipleComponent]
    public class StreamedProbe : MonoBehaviour
    {
        /// <summary>
        /// Custom mode means the probe renders customBakedTexture, the only case in which the
        /// per-angle textures are swapped in.
        /// </summary>
        private bool _probeTextureIsBaked => _probe.mode == ReflectionProbeMode.Custom;

        [SerializeField]
        private ReflectionProbe _probe;

        [SerializeField]
        private StreamedProbeTextures _textures;

        [SerializeField]
        private Vector3 _centerAtDefaultRotation;

        [SerializeField]
        private Vector3 _sizeAtDefaultRotation;

        /// <summary>
        /// When set, the default-rotation center and size above are the source box; otherwise the
        /// probe's live box is used.
        /// </summary>
        [SerializeField]
        private bool _probeDataHasSerialized;

        private void Reset()
        {
            _probe = GetComponent<ReflectionProbe>();
        }

        /// <summary>
        /// Keeps the probe off until Stream or StreamAndPlace enables it.
        /// </summary>
        public void PrepareForStreaming()
        {
            _probe.enabled = false;
        }

        public void Stream()
        {
            if(_probe == null)
            {
                Debug.LogError("StreamedProbe: Probe is null");
                return;
            }

            _probe.enabled = true;
        }

        public void StreamAndPlace(Vector3 parentPos, RotateAngle rotateAngle)
        {
            Stream();

            // The probe's center and size are overwritten below, so reading the live box would
            // start from the result of any earlier placement instead of the default rotation.
            var bounds = new Bounds(_probeDataHasSerialized ? _centerAtDefaultRotation : _probe.center, _probeDataHasSerialized ? _sizeAtDefaultRotation : _probe.size);

            // Vector3.zero is passed as the placement position; the result is written back as the
            // probe's center and size, which are relative to the probe.
            var placedBounds = Utilities.RotateAndPlaceBounds(Vector3.zero, rotateAngle, bounds);
            _probe.size = placedBounds.size;
            _probe.center = placedBounds.center;


            if (_probeTextureIsBaked)
            {
                var tex = GetTextureForRotateAngle(rotateAngle);
                // If no texture is stored for the angle, the current custom texture stays in
                // place.
                if (tex != null)
                    _probe.customBakedTexture = tex;
            }

        }

        /// <summary>
        /// Specifically used for editor helper methods in ProbeEditor
        /// </summary>
        public void RotateInEditor(RotateAngle rotateAngle)
        {
            var bounds = new Bounds(_probeDataHasSerialized ? _centerAtDefaultRotation : _probe.center, _probeDataHasSerialized ? _sizeAtDefaultRotation : _probe.size);
            var placedBounds = Utilities.RotateAndPlaceBounds(Vector3.zero, rotateAngle, bounds);
            _probe.size = placedBounds.size;
            _probe.center = placedBounds.center;
        }


        /// <summary>
        /// Returns null for any value other than the four handled angles.
        /// </summary>
        public Texture GetTextureForRotateAngle(RotateAngle angle)
        {
            switch (angle)
            {
                case RotateAngle.deg0:
                    return _textures.deg0;

                case RotateAngle.deg90:
                    return _textures.deg90;

                case RotateAngle.deg180:
                    return _textures.deg180;

                case RotateAngle.deg270:
                    return _textures.deg270;

                default:
                    return null;
            }
        }

        public void Bake()
        {
            
        }
    }
}
