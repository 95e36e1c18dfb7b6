// Stand-in for the engine (UnityEngine): keyboard and mouse state. Nobody types here: a test presses keys
// with Press/Release. A key pressed is down in the next EngineLoop.Step only, and held until released.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);

        /// <summary>Test hook: the key goes down (GetKeyDown true until the end of the next Step) and is held.</summary>
        public static void Press(KeyCode key)
        {
            if (s_held.Add(key)) s_down.Add(key);
        }

        /// <summary>Test hook: the key comes up (GetKeyUp true until the end of the next Step).</summary>
        public static void Release(KeyCode key)
        {
            if (s_held.Remove(key)) s_up.Add(key);
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
        }

        internal static void Reset()
        {
            s_held.Clear();
            EndFrame();
        }
    }
}

namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Locked
    }
}
