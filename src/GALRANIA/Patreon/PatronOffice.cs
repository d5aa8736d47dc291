using System;
using UnityEngine;
using GALRANIA.Streaming;
using Sirenix.OdinInspector;
using GALRANIA.Inventory;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace GALRANIA.Patreon
{
    [Serializable]
    public class PatronOffice
    {
        [SerializeField]
        private string _officeName;
        
        [SerializeField,HideInInspector]
        private string officeId;

        [SerializeField]
        private OfficeType _officeType;

        [SerializeField]
        private PatronReference _patron;

        [SerializeField]
        private GameObjectReference _prefabReference;

        [SerializeField]
        private bool _allowOfficeToSpawn;

        [SerializeField]
        private bool _isLoreFriendly;

        [SerializeField]
        private bool _spawnOnlyForPatron;

        [SerializeField][Tooltip("The nameplates will be set up in the office itself")]
        private bool _manualNameplate;

        [SerializeField]
        private string _officeLabel;

        [SerializeField]
        private string _nameplateName;

        [SerializeField]
        private string _nameplateRank;

        [SerializeField]
        private SerializedID _id;

        public OfficeType officeType { get { return _officeType; } }
        public PatronReference patron { get { return _patron; } }
        public GameObjectReference prefabReference { get { return _prefabReference; } }
        public bool allowOfficeToSpawn { get { return _allowOfficeToSpawn; } }
        public bool isLoreFriendly { get { return _isLoreFriendly; } }
        public bool spawnOnlyForPatron { get { return _spawnOnlyForPatron;  } }
        public bool manualNameplate { get { return _manualNameplate; } }
        public string officeLabel { get { return _officeLabel; } }
        public string nameplateName { get { return _nameplateName; } }
        public string nameplateRank { get { return _nameplateRank; } }
        public string id { get { return _id.id; } }
    }
}
