// Stand-in for Llockham Industries' Dynamic Decals (LlockhamIndustries.Decals): Printer keeps its print frequency, ProjectionRenderer is a bare component and the decal system's Reset is inert; nothing is printed. The package's enums are src's own (Combined.cs).
using UnityEngine;

namespace LlockhamIndustries.Decals
{
    public class Printer : MonoBehaviour
    {
        public float frequencyTime;
    }

    public class ProjectionRenderer : MonoBehaviour
    {
    }

    public class DynamicDecals
    {
        public static DynamicDecals System { get; } = new DynamicDecals();

        public void Reset()
        {
        }
    }
}
