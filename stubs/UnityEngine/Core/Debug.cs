// Stand-in for the Unity engine's Debug: each log call prints one line to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write("Log", message, null); }
        public static void Log(object message, Object context) { Write("Log", message, context); }
        public static void LogWarning(object message) { Write("Warning", message, null); }
        public static void LogWarning(object message, Object context) { Write("Warning", message, context); }
        public static void LogError(object message) { Write("Error", message, null); }
        public static void LogError(object message, Object context) { Write("Error", message, context); }

        /// <summary>
        /// Both DrawLine overloads have empty bodies and draw nothing in this stub, unlike Unity,
        /// which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        private static void Write(string level, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            string where = ReferenceEquals(context, null) ? "" : " [" + SafeName(context) + "]";
            Console.Out.WriteLine("[" + level + "] " + text + where);
        }

        private static string SafeName(Object context)
        {
            try
            {
                return context.name;
            }
            catch (Exception)
            {
                return context.GetType().Name;
            }
        }
    }
}
