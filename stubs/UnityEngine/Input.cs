// Stand-in for UnityEngine.Input (touches, mouse buttons, keys), Touch, TouchPhase, KeyCode.
// Nothing is read from a device: the host feeds input, which takes effect at the start of the next
// frame (Engine.Step):
//   Input.SimulateTouch(Vector2 screenPos)  a tap: touch 0 Began next frame, Ended the frame after
//                                           (the mouse button 0 / "Fire1" goes down and up likewise)
//   Input.BeginTouch(pos) / MoveTouch(pos) / EndTouch(pos)   a drag, one step per call
//   Input.SimulateKey(KeyCode)              GetKeyDown true for one frame (Escape = Android back)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }

    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly List<List<Action>> s_Script = new List<List<Action>>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static bool s_MouseDown, s_MouseUp, s_MouseHeld;
        static Vector3 s_MousePosition;

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => s_Touches.Count;
        public static Touch[] touches => s_Touches.ToArray();
        public static Touch GetTouch(int index) => s_Touches[index];
        public static Vector3 mousePosition => s_MousePosition;

        /// <summary>"Fire1" is the primary mouse button/touch.</summary>
        public static bool GetButtonDown(string name) => name == "Fire1" && s_MouseDown;
        /// <summary>
        /// Only "Fire1" is known to both calls: any other name gives false here, while Unity throws
        /// for a button that is not set up in its input settings.
        /// </summary>
        public static bool GetButtonUp(string name) => name == "Fire1" && s_MouseUp;
        /// <summary>
        /// Only keys queued by SimulateKey are reported, so a simulated tap never makes
        /// GetKeyDown(KeyCode.Mouse0) true here, as pressing the mouse button would in Unity.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        // ---- host --------------------------------------------------------------------------

        public static void SimulateTouch(Vector2 screenPos)
        {
            At(0, () => Begin(screenPos));
            At(1, () => End(screenPos));
        }
        public static void BeginTouch(Vector2 screenPos) => At(0, () => Begin(screenPos));
        public static void MoveTouch(Vector2 screenPos) => At(0, () => Move(screenPos));
        public static void EndTouch(Vector2 screenPos) => At(0, () => End(screenPos));
        public static void SimulateKey(KeyCode key) => At(0, () => s_KeysDown.Add(key));

        /// <summary>Queues an input change for the frame after the last one already queued + offset.</summary>
        static void At(int offset, Action a)
        {
            int start = offset == 0 ? s_Script.Count : s_Script.Count - 1 + offset;
            if (offset == 0 && s_Script.Count > 0 && s_Script[s_Script.Count - 1].Count == 0) start = s_Script.Count - 1;
            while (s_Script.Count <= start) s_Script.Add(new List<Action>());
            s_Script[start].Add(a);
        }

        static void Begin(Vector2 p)
        {
            s_Touches.RemoveAll(t => t.fingerId == 0);
            s_Touches.Add(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began });
            s_MousePosition = p; s_MouseDown = true; s_MouseHeld = true;
        }
        static void Move(Vector2 p)
        {
            for (int i = 0; i < s_Touches.Count; i++)
                if (s_Touches[i].fingerId == 0)
                {
                    var t = s_Touches[i];
                    t.position = p; t.phase = TouchPhase.Moved;
                    s_Touches[i] = t;
                }
            s_MousePosition = p;
        }
        static void End(Vector2 p)
        {
            bool had = false;
            for (int i = 0; i < s_Touches.Count; i++)
                if (s_Touches[i].fingerId == 0)
                {
                    var t = s_Touches[i];
                    t.position = p; t.phase = TouchPhase.Ended;
                    s_Touches[i] = t; had = true;
                }
            if (!had) s_Touches.Add(new Touch { fingerId = 0, position = p, phase = TouchPhase.Ended });
            s_MousePosition = p; s_MouseUp = true; s_MouseHeld = false;
        }

        internal static void NextFrame()
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                var t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                s_Touches[i] = t;
            }
            s_KeysDown.Clear();
            s_MouseDown = s_MouseUp = false;
            if (s_Script.Count > 0)
            {
                var acts = s_Script[0];
                s_Script.RemoveAt(0);
                foreach (var a in acts) a();
            }
        }

        internal static void ResetAll()
        {
            s_Touches.Clear(); s_Script.Clear(); s_KeysDown.Clear();
            s_MouseDown = s_MouseUp = s_MouseHeld = false;
        }
    }
}
