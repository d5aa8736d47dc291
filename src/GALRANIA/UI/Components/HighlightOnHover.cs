/*
 * Fades a set of text and image elements between a base colour and a hover colour as HoverDetector
 * reports pointer enter and exit. A single DOTween tween animates currentColor and repaints every
 * element on each update.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GALRANIA.UI.Components {
    
    [RequireComponent(typeof(HoverDetector))]
    public class HighlightOnHover : MonoBehaviour {

        [SerializeField] private TMP_Text[] _textElements;
        
        [SerializeField] private Image[] _images;
        
        [SerializeField] private HoverDetector _detector;
        
        [SerializeField] private float _hoverTime = 0.25f;
        
        [SerializeField] private Color _hoverColor;
        
        [SerializeField] private Color _baseColor;

        private Tween hoverTween = null;

        private Color currentColor;
        
        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, which fills in the
        /// detector on the same object automatically.
        /// </summary>
        private void Reset() {
            _detector = GetComponent<HoverDetector>();
        }

        private void OnEnable() {
            _detector.onHoverBegin += OnHoverBegin;
            _detector.onHoverEnd += OnHoverEnd;
        }
        
        private void OnDisable() {
            _detector.onHoverBegin -= OnHoverBegin;
            _detector.onHoverEnd -= OnHoverEnd;
        }

        private void OnHoverBegin(PointerEventData eventData) {
            // If a fade is still running, it is killed and the new fade starts from the partly
            // blended currentColor, so reversing mid-fade continues smoothly. Otherwise the fade
            // starts from the base colour.
            if (hoverTween != null && hoverTween.IsPlaying()) {
                hoverTween.Kill();
            }
            else {
                currentColor = _baseColor;
            }

            hoverTween = DOTween.To(() => currentColor, x => currentColor = x, _hoverColor, _hoverTime)
                .OnUpdate(() => {
                    ColorAllElements(currentColor);
                });
        }

        private void OnHoverEnd(PointerEventData eventData) {
            // Mirrors OnHoverBegin: an interrupted fade continues from its current blend,
            // otherwise the fade starts from the hover colour.
            if (hoverTween != null && hoverTween.IsPlaying()) {
                hoverTween.Kill();
            }
            else {
                currentColor = _hoverColor;
            }

            hoverTween = DOTween.To(() => currentColor, x => currentColor = x, _baseColor, _hoverTime)
                .OnUpdate(() => {
                    ColorAllElements(currentColor);
                });
        }

        private void ColorAllElements(Color targetColor) {
            for (int i = 0; i < _textElements.Length; i++) {
                // Sets faceColor on TMP text instead of color.
                _textElements[i].faceColor = targetColor;
            }
            
            for (int i = 0; i < _images.Length; i++) {
                _images[i].color = targetColor;
            }
        }
        
    }
    
}
