// Stand-in for the HighlightingSystem package (HighlightingSystem): Highlighter's constant highlight calls and the renderer are inert; nothing is drawn.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public void ConstantParams(Color color)
        {
        }

        public void ConstantOn(float time)
        {
        }

        public void ConstantOff(float time)
        {
        }
    }

    public class HighlightingRenderer : MonoBehaviour
    {
    }
}
