// Part of the stand-in for Unity's UnityEngine: Debug writes to the console and to the log callback.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_lock = new object();

        /// <summary>Host setting.</summary>
        public static bool isDebugBuild { get; set; } = true;

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        /// <summary>
        /// Does nothing; in Unity it pauses the editor.
        /// </summary>
        public static void Break()
        {
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_lock)
            {
                Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
                // Passes an empty stack trace, where Unity hands the log callback the call stack.
                Application.Logged(text, "", type);
            }
        }
    }
}
