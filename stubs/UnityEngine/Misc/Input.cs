// Stand-in for UnityEngine's Input (the Unity engine can't be had here). There is no keyboard or mouse:
// whoever plays the user (host, tests) sets the input with the stand-in-only members PressKey and
// SetMousePosition; no axis moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly object gate = new object();
        // A key pressed between frames is down during the frame that runs next (Time.frameCount
        // moves on at the end of each frame).
        static readonly Dictionary<KeyCode, int> pressedInFrame = new Dictionary<KeyCode, int>();

        static bool PressedNow(KeyCode key) => pressedInFrame.TryGetValue(key, out int f) && f == Time.frameCount;

        public static bool GetKeyDown(KeyCode key) { lock (gate) return PressedNow(key); }
        public static bool GetKey(KeyCode key) { lock (gate) return PressedNow(key); }
        public static float GetAxis(string axisName) => 0f;
        public static Vector3 mousePosition { get; private set; }

        // ---- stand-in only: playing the user

        /// <summary>A key press: GetKeyDown(key) (and GetKey(key)) is true for the next frame only.</summary>
        public static void PressKey(KeyCode key) { lock (gate) pressedInFrame[key] = Time.frameCount; }

        /// <summary>Moves the pointer, in screen pixels from the bottom-left corner.</summary>
        public static void SetMousePosition(Vector2 screenPosition) => mousePosition = screenPosition;
    }
}
