// Stand-in for UnityEngine.Input: the host's key command holds a key down for one frame; the pointer is where the
// host's last touch was.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

    public static class Input
    {
        static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) => _pressed.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _pressed.Contains(key);

        /// <summary>Presses and releases the key over one frame.</summary>
        public static void Press(KeyCode key)
        {
            _pressed.Add(key);
            StandIn.Engine.Step();
            _pressed.Remove(key);
        }
    }
}
