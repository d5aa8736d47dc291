/*
 * Gives each collider under this object a FootstepSurface with the configured surface name and
 * audio map, once, on the streaming system's first load. Colliders that already have a
 * FootstepSurface keep it, so surfaces set by hand on child objects are not overwritten.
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
using GALRANIA.Streaming;
using FMODUnity;
namespace GALRANIA.Audio
{
    public class FootstepSurfaceGenerator : SimpleStreamableObject
    {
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

        [SerializeField]
        string _surface;
        public override void OnFirstLoad(IStreamableParent parent)
        {
            // GetComponentsInChildren includes this object's own colliders and, by default, leaves
            // out inactive children.
            Collider[] childColliders = GetComponentsInChildren<Collider>();
            for (int i = 0; i < childColliders.Length; i++)
            {
                if (childColliders[i].GetComponent<FootstepSurface>() == null)
                {
                    childColliders[i].gameObject.AddComponent<FootstepSurface>().SetSurface(mappedAudio, _surface);
                }
            }
        }
    }
}
