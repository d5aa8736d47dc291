/*
 * Opens a fixed URL when the sibling ClickDetector reports a click. The handler is attached only
 * while this component is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GALRANIA.UI.Components {
    [Serializable]
    public class LinkMap {
        public string id;
        public string link;
    }
    
    [RequireComponent(typeof(ClickDetector))]
    public class LinkOpener : MonoBehaviour {

        [SerializeField] private ClickDetector _clickDetector;

        [SerializeField] private string _url;
        
        private void OnEnable() {
            _clickDetector.onClickDetected += OnClick;
        }

        private void OnDisable() {
            _clickDetector.onClickDetected -= OnClick;
        }

        private void OnClick(PointerEventData eventData) {
            // _url is passed to Application.OpenURL as it stands, with no checks.
            Application.OpenURL(_url);
        }
    }
}
