// Stand-in for UnityEngine.Debug and ILogger (Unity engine): log lines to standard output, warnings and errors marked.
using System;

namespace UnityEngine
{
    /// <summary>The logger behind Debug; only logEnabled is kept.</summary>
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    /// <summary>Writes log lines to standard output; warnings start with "Warning: ", errors with "Error: ".</summary>
    public static class Debug
    {
        private sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        private static readonly Logger s_logger = new Logger();

        public static ILogger unityLogger => s_logger;

        public static void Log(object message) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogException(Exception exception) => Write("Error: ", exception);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        private static void Write(string mark, object message)
        {
            if (s_logger.logEnabled)
            {
                Console.WriteLine(mark + message);
            }
        }
    }
}
