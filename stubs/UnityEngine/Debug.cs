// Stand-in for UnityEngine's Debug: log lines go to the console (and Application.logMessageReceived); drawing is a no-op.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool logToConsole = true;

        public static void Log(object message) { Write(message, LogType.Log); }
        /// <summary>
        /// The context argument is ignored here; Unity uses it to highlight that object in the
        /// editor's console.
        /// </summary>
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogException(Exception exception) { Write(exception, LogType.Exception); }
        public static void LogException(Exception exception, Object context) { Write(exception, LogType.Exception); }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            if (logToConsole)
            {
                string prefix = type == LogType.Log ? "" : type + ": ";
                Console.WriteLine(prefix + text);
            }
            Application.Log(text, message is Exception e ? e.StackTrace ?? "" : "", type);
        }
    }
}
