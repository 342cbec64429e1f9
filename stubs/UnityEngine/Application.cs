/*
 * Stand-in for the Unity engine (not Unity itself): the application's paths and platform, the log
 * and its message event.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor,
        WindowsPlayer,
        OSXPlayer,
        LinuxPlayer,
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// The path here comes from the current working directory, unlike Unity, where it is fixed
        /// by the project or player location.
        /// </summary>
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        internal static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            logMessageReceived?.Invoke(text, new StackTrace(2, false).ToString(), type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Write(LogType.Log, message);
        public static void LogWarning(object message) => Application.Write(LogType.Warning, message);
        public static void LogError(object message) => Application.Write(LogType.Error, message);
    }
}
