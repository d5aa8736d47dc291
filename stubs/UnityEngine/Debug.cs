// Stand-in for Unity's Debug (UnityEngine): messages go to standard output with their level and the context object's name; line drawing is inert.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This is always true here, while Unity gives true only in the editor or a development
        /// build.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message, Object context = null)
        {
            Write("", message, context);
        }

        public static void LogWarning(object message, Object context = null)
        {
            Write("Warning: ", message, context);
        }

        public static void LogError(object message, Object context = null)
        {
            Write("Error: ", message, context);
        }

        public static void LogException(Exception exception, Object context = null)
        {
            Write("Exception: ", exception, context);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }

        private static void Write(string level, object message, Object context)
        {
            string text = level + (message == null ? "Null" : message.ToString());
            if (!ReferenceEquals(context, null))
            {
                text += " (" + context.name + ")";
            }
            Console.Out.WriteLine(text);
        }
    }
}
