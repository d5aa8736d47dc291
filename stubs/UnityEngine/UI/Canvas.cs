// Stand-in for Unity's Canvas (UnityEngine) and the UI layout components (UnityEngine.UI): values are kept, layout is not computed.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        public static void ForceUpdateCanvases()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class LayoutElement : EventSystems.UIBehaviour
    {
        public float minHeight { get; set; } = -1f;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
