// Stand-in for the engine (UnityEngine): the log, written to the console.
namespace UnityEngine
{
    public static class Debug
    {
        public static void LogError(object message) => System.Console.Error.WriteLine("Error: " + message);
        public static void LogException(System.Exception exception) => System.Console.Error.WriteLine("Exception: " + exception);
    }
}
