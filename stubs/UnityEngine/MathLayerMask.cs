// Stand-in for Unity's layers (UnityEngine.LayerMask): a fixed table of Unity's built-in layers plus the names the game uses.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers at 0, 1, 2, 4, 5; the game's own layer names from slot 8 on.
        private static readonly string[] Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "178", "DecalTriggers", "EventTrigger", "IgnorePlayerCollisions", "InteractableObject",
            "InteractableObjectNoCollision", "NoClip", "Player", "PlayerArms", "Terrain", "Units",
        };

        private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
