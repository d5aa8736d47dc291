/*
 * Fills a TMP text component from a TextAsset each time it is enabled, replacing every <bullet>
 * tag with the character of code 8226.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GALRANIA.UI.Components {
    
    public class TextMeshTextAsset : MonoBehaviour {

        [SerializeField] private TMP_Text _textComponent;

        [SerializeField] private TextAsset _textAsset;
        

        private void OnEnable() {
            _textComponent.SetText(_textAsset.text);
            // The replacement runs on the text after SetText has applied it, so it affects only
            // the displayed component, not the asset.
            _textComponent.text = _textComponent.text.Replace("<bullet>", Convert.ToChar(8226).ToString());
        }
    }
}
