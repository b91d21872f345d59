// Stand-in for UnityEngine.Debug (Unity engine): log lines written to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is true only in the editor or a development build.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogException(Exception exception) => Write("Exception: ", exception);

        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));

        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));

        private static void Write(string prefix, object message)
        {
            Console.WriteLine(prefix + (message ?? "Null"));
        }
    }
}
