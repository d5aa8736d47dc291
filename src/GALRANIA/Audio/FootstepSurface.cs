/*
 * Stores a footstep surface name and the MappedAudio it comes from on an object, set either in the
 * inspector or through SetSurface, and draws an editor icon.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.Serialization;
using Sirenix.OdinInspector;
using GALRANIA.Messages;
using GALRANIA.Audio;
using MEC;
using GALRANIA.Utils;
using GALRANIA.UI;
using FMODUnity;
using FMOD;
namespace GALRANIA.Audio
{
    [AddComponentMenu("GALRANIA Audio/GALRANIA Footstep Surface")]
    public class FootstepSurface : MonoBehaviour
    {
        /// <summary>
        /// Material names listed in the mapped audio, rebuilt on every read; mappedAudio must be
        /// set first.
        /// </summary>
        List<string> nameList
        {
            get
            {
                List<string> stringList = new List<string>();
                for (int i = 0; i < mappedAudio.audioMaterialMaps.Count; i++)
                {
                    stringList.Add(mappedAudio.audioMaterialMaps[i].materialName);
                }
                return stringList;
            }
        }

        [SerializeField]
        MappedAudio mappedAudio;
        public string surface;
        /// <summary>
        /// Called by FootstepSurfaceGenerator when it adds this component to child colliders on
        /// first load.
        /// </summary>
        public void SetSurface(MappedAudio mappedAudio, string surface)
        {
            this.mappedAudio = mappedAudio;
            this.surface = surface;
        }

        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "CBComponents/FootstepSurface.png", true);
        }
    }
}
