// Stand-in for Unity's editor drawing and profiler (UnityEngine.Gizmos, Profiling.Profiler): inert, they keep the values set on them; plus Unity namespaces the game imports without using.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Draw calls have empty bodies and draw nothing; Unity draws them in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawRay(Ray r)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawIcon(Vector3 center, string name, bool allowScaling = true)
        {
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>
        /// Only stored here; setting it starts no profiling.
        /// </summary>
        public static bool enabled { get; set; }

        public static bool enableBinaryLog { get; set; }

        public static string logFile { get; set; } = "";
    }
}

namespace UnityEngine.Assertions
{
}

namespace UnityEngine.Networking
{
}

namespace UnityEngine.Experimental.Rendering
{
}

namespace Unity.Collections
{
}

namespace Unity.Mathematics
{
}
