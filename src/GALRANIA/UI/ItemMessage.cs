/*
 * Animates a single pick-up notice when it is enabled. It shifts 150 units right, slides to x =
 * 140, fades its icon and text in, holds, fades out and then destroys its own object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace GALRANIA.UI
{
    public class ItemMessage : MonoBehaviour
    {
        public Image icon;
        public TMPro.TMP_Text textField;
        [SerializeField]
        private Color textColor;

        // How long to display the message
        [Tooltip("How long to display the message")]
        [SerializeField]
        private float displayTime = 3f;

        private Sequence itemMessageSequence;

        [SerializeField]
        private RectTransform itemMessageTransform;

        private void OnEnable()
        {
            var newPos = itemMessageTransform.anchoredPosition;
            newPos.x += 150;
            itemMessageTransform.anchoredPosition = newPos;

            icon.color = Color.clear;
            textField.color = Color.clear;
            // Both colors are cleared first, so the fade-in starts from transparent.
            itemMessageSequence = DoMessageFadeSequence();
        }

        private Sequence DoMessageFadeSequence()
        {
            var sequence = DOTween.Sequence();

            Canvas.ForceUpdateCanvases();

            sequence.Append(DOTween.To(() => icon.color, x => icon.color = x, Color.white, 1));
            sequence.Join(DOTween.To(() => textField.color, x => textField.color = x, textColor, 1));
            // This slide is not part of the sequence; it runs alongside the fade-in over half a
            // second.
            itemMessageTransform.DOAnchorPosX(140, 0.5f);
            // The fade-out starts after displayTime, so with the default 3 the object lasts about
            // five seconds.
            sequence.Append(DOTween.To(() => textField.color, x => textField.color = x, Color.clear, 1).SetDelay(displayTime));
            sequence.Join(DOTween.To(() => icon.color, x => icon.color = x, Color.clear, 1)
                .OnComplete(() => 
                {
                    Destroy(gameObject);
                }));

            return sequence;
        }
    }
}
