// Stand-in for Unity's engine: Debug logging (to stderr) and Time (fixed 1/60 s frames of game time).
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        private sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        private static readonly Logger logger = new Logger();

        /// <summary>Setting logEnabled to false silences Log/LogWarning/LogError, as in Unity.</summary>
        public static ILogger unityLogger => logger;

        internal static void ResetLogger() => logger.logEnabled = true;

        public static void Log(object message) => Write("", message);

        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message)
        {
            EngineHost.RecordError(message?.ToString() ?? "Null");
            Write("Error: ", message);
        }

        private static void Write(string prefix, object message)
        {
            if (!logger.logEnabled) return;
            Console.Error.WriteLine(prefix + (message?.ToString() ?? "Null"));
        }

        /// <summary>Reports an exception caught by the engine (messages, coroutines); printed even when logging is off.</summary>
        internal static void ReportCaught(Exception exception)
        {
            EngineHost.RecordError(exception.ToString());
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public static class Time
    {
        internal const float FrameLength = 1f / 60f;

        /// <summary>Game time in seconds at the start of this frame (frames * 1/60).</summary>
        internal static double timeAsDouble => Engine.Frame / 60.0;

        public static float deltaTime => FrameLength;
    }
}
