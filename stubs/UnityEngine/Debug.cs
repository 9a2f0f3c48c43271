// Stand-in for UnityEngine's Debug: log lines go to standard output.
using System;

namespace UnityEngine
{
    /// <summary>Prints log lines; warnings and errors carry a prefix.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.WriteLine(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + Text(message));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Console.WriteLine("Error: " + string.Format(format, args));
        }

        /// <summary>Prints the exception with its stack, as an error.</summary>
        public static void LogException(Exception exception)
        {
            Console.WriteLine("Error: " + exception);
        }

        private static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
