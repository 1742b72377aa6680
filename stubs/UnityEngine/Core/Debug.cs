// Stand-in for UnityEngine.Debug (Unity engine): prints to standard output at once.
using System;

namespace UnityEngine
{
    /// <summary>Logging; each line is marked with its kind.</summary>
    public static class Debug
    {
        static void Print(string mark, object message)
        {
            Console.Out.WriteLine(mark + (message == null ? "Null" : message.ToString()));
            Console.Out.Flush();
        }

        public static void Log(object message)
        {
            Print("[log] ", message);
        }

        public static void LogWarning(object message)
        {
            Print("[warning] ", message);
        }

        public static void LogError(object message)
        {
            Print("[error] ", message);
        }

        public static void LogException(Exception exception)
        {
            Print("[exception] ", exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            Print("[exception] ", exception);
        }
    }
}
