/*
 * Records one MeshRenderer together with a shadow casting mode so the mode can be restored later.
 * Precombine captures each child renderer's mode here, switches shadows off, and later writes the
 * stored mode back.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

#pragma warning disable 649
#pragma warning disable 618

namespace GALRANIA.Streaming
{
    [Serializable]
    public class MeshShadowSettingsData
    {
        [SerializeField]
        MeshRenderer _renderer;

        [SerializeField]
        ShadowCastingMode _shadowCastingMode;

        public MeshRenderer renderer => _renderer;

        public ShadowCastingMode shadowCastingMode => _shadowCastingMode;

        public MeshShadowSettingsData(MeshRenderer renderer, ShadowCastingMode shadowCastingMode)
        {
            _renderer = renderer;
            _shadowCastingMode = shadowCastingMode;
        }
    }

}
