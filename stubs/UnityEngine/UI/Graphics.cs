// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic with its color and cross-fade target, Image and Text; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        // The color a cross-fade is heading to; Unity tints the canvas renderer with it, over and above color.
        private Color _crossFadeColor = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            if (!useAlpha)
            {
                targetColor.a = _crossFadeColor.a;
            }
            _crossFadeColor = targetColor;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        public bool preserveAspect { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }
}
