using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
using GALRANIA;

#endif

#pragma warning disable 649

namespace GALRANIA.Streaming
{
    [Serializable]
    public class MappedAsset
    {

        [SerializeField]
        private string _assetGUID;

        [SerializeField]
        private string _assetPath;

        [SerializeField]
        private string _assetBundleName;

        [SerializeField]
        private string _assetLabel;

        [SerializeField]
        private string _type;

        [SerializeField]
        private bool _assetHasBeenSerialized;

        public string assetGUID => _assetGUID;
        public string assetPath => _assetPath;
        public string assetBundleName => _assetBundleName;
        public string assetLabel => _assetLabel;
        public Type type => Type.GetType(_type);
    }
}
