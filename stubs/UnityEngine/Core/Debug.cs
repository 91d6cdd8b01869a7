// Stand-in for UnityEngine's Debug (the Unity engine can't be had here): logs to the console (warnings
// and errors to stderr) and raises Debug.Logged so tests can observe what was logged.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object gate = new object();

        /// <summary>Stand-in only: raised for every message (any thread).</summary>
        public static event Action<LogType, string> Logged;

        /// <summary>Stand-in only: plain Log messages go to the console unless INSPEC_LOG=quiet (or this is false).</summary>
        public static bool EchoLogs { get; set; } = Environment.GetEnvironmentVariable("INSPEC_LOG") != "quiet";

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message is Exception e ? e.ToString() : message?.ToString() ?? "Null";
            if (type != LogType.Log || EchoLogs)
            {
                lock (gate)
                {
                    if (type == LogType.Log) Console.Out.WriteLine(text);
                    else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ") + text);
                }
            }
            Logged?.Invoke(type, text);
        }
    }
}
