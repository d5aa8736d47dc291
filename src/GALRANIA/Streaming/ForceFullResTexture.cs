/*
 * Each time the object is enabled as a streamable, asks texture streaming for mip level 0, the
 * full-resolution mip, of the main texture on every material of the listed renderers.
 */
using GALRANIA.Utils;
using UnityEngine;

#pragma warning disable 618

namespace GALRANIA.Streaming
{
    public class ForceFullResTexture : SimpleStreamableObject
    {
        [SerializeField]
        private Renderer[] _renderers;

        int mipMapLevel => 0;

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            UpdateMips();
        }

        void UpdateMips()
        {
            for (int i = 0; i < _renderers.Length; i++)
            {
                // Renderer.materials returns per-renderer material instances; main textures that
                // are not Texture2D fail the cast and are skipped.
                foreach (var mat in _renderers[i].materials)
                {
                    var tex = mat.mainTexture as Texture2D;
                    if (tex != null)
                        tex.requestedMipmapLevel = mipMapLevel;
                }
            }
        }


    }
}
