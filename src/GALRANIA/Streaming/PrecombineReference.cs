/*
 * An asset reference to a GameObject whose GUID is mirrored into serializedID on save and copied
 * back on load; an empty saved value leaves the existing GUID in place.
 */
using System;
using GALRANIA.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace GALRANIA.Streaming
{
    [System.Serializable]
    public class PrecombineReference : AssetReference<GameObject>, ISerializationCallbackReceiver
    {
        [SerializeField, HideInInspector]
        private string serializedID;
        
        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(serializedID))
            {
                _assetGUID = serializedID;
            }
        }

        public void OnBeforeSerialize()
        {
            serializedID = _assetGUID;
        }
    }
}
