/*
 * Marks a box volume as a footstep surface decal, with a surface name and an overlay flag. Each
 * time it streams in, it makes sure a BoxCollider exists, moves the object to the DecalTriggers
 * layer and sets the collider as a trigger. The volume is then found by overlap rather than by
 * blocking movement.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.Serialization;
using Sirenix.OdinInspector;
using GALRANIA.Messages;
using GALRANIA.Audio;
using MEC;
using GALRANIA.Streaming;
using FMODUnity;
using FMOD;
using GALRANIA.Utils;
namespace GALRANIA.Audio
{
    [AddComponentMenu("GALRANIA Audio/GALRANIA Footstep Surface Decal")]
    public class FootstepSurfaceDecal : SimpleStreamableObject
    {
        /// <summary>
        /// Unlike the other footstep components, this list allows a missing map and returns a
        /// single "null" entry in that case.
        /// </summary>
        List<string> nameList
        {
            get
            {
                List<string> stringList = new List<string>();
                if (mappedAudio != null)
                {
                    for (int i = 0; i < mappedAudio.audioMaterialMaps.Count; i++)
                    {
                        stringList.Add(mappedAudio.audioMaterialMaps[i].materialName);
                    }
                    return stringList;
                }
                else
                {
                    stringList.Add("null");
                    return stringList;
                }
            }
        }

        [SerializeField]
        MappedAudio mappedAudio;

        public string surface;

        public bool isOverlay;

        [SerializeField]
        BoxCollider decalCollider;
        /// <summary>
        /// Adds a collider only when none is assigned, so later enables reuse the same collider
        /// instead of adding more.
        /// </summary>
        void ResetComponent()
        {
            if (decalCollider == null)
            {
                decalCollider = gameObject.AddComponent<BoxCollider>();
            }
            gameObject.layer = LayerMask.NameToLayer("DecalTriggers");
            decalCollider.isTrigger = true;
        }
        public override void OnStreamableEnable(IStreamableParent parent)
        {
            ResetComponent();
        }
        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "CBComponents/FootstepDecal.png", true);
        }
    }
}
