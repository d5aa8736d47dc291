/*
 * Moves the interaction prompt to the given anchored position and fills in its icon, action text
 * and context text from the interaction data. The default icon is used unless the data sets
 * overrideIcon.
 */
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Interactables.Components;

namespace GALRANIA.UI
{
    public class InteractionIcon : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private Sprite _defaultIcon;

        [SerializeField]
        private TMPro.TMP_Text _interactText;

        [SerializeField]
        private TMPro.TMP_Text _contextText;

        [SerializeField]
        private RectTransform _thisTransform;

        public void Display(Vector2 pos, InteractionData data)
        {
            // The position is in the parent's anchored space.
            _thisTransform.anchoredPosition = pos;

            if (data.overrideIcon)
            {
                _image.sprite = data.icon;
            }
            else
            {
                _image.sprite = _defaultIcon;
            }

            _interactText.text = data.actionText;
            _contextText.text = data.contextText;
        }
    }
}
