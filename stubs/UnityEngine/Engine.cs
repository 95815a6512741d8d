// Stand-in for Unity's player loop (host-facing; Unity has no such class): the host steps frames
// of simulated time. Also UnityEngine.Time.
//
// Host API:
//   Engine.FrameTime            seconds per frame (default 1/30)
//   Engine.Post(Action)         run on the loop at the start of the next frame (callbacks of the
//                               server and service stand-ins arrive this way)
//   Engine.Step()               one frame: Start of waiting behaviours, posted actions, scene
//                               loads, Start of behaviours new since, Update, coroutines, Invoke,
//                               LateUpdate, end of frame (WaitForEndOfFrame, then Destroy takes
//                               effect), then Start of behaviours made during the frame, so that
//                               what the host does between frames (a press) finds them started,
//                               as Unity input (handled in the Update phase) always does.
//   Engine.Run(seconds)         steps frames for that much simulated time
//   Engine.RunUntil(done, max)  steps until done() is true (checked before each frame) or max
//                               seconds passed; returns whether done became true
//   Engine.Compose(Action)      runs a builder with Awake/OnEnable held until it returns (scene
//                               builders run this way, so they can wire fields before Awake)
//   Engine.Reset()              destroys every object, clears scenes, posts, coroutines, invokes,
//                               time, input, loaded resources and PlayerPrefs cache (for tests)
//   Engine.SendApplicationPause(bool)  OnApplicationPause(bool) to every active behaviour
//   Engine.QuitRequested        true after Application.Quit (OnApplicationQuit was sent)
//   Engine.ExceptionCount       exceptions logged from game callbacks (they are logged, as Unity does)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1f / 30f;
        public static bool QuitRequested { get; internal set; }
        public static int ExceptionCount { get; internal set; }

        static readonly object s_Lock = new object();
        static List<Action> s_Posts = new List<Action>();
        static List<Coroutine> s_Coroutines = new List<Coroutine>();
        static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static List<Object> s_DestroyQueue = new List<Object>();
        static List<(Object obj, float time)> s_TimedDestroys = new List<(Object, float)>();
        static bool s_EndOfFrame;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        public static void Post(Action a)
        {
            if (a == null) return;
            lock (s_Lock) s_Posts.Add(a);
        }

        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.NextFrame();
            s_EndOfFrame = false;

            World.RunStarts();
            Action[] posts;
            lock (s_Lock) { posts = s_Posts.ToArray(); s_Posts.Clear(); }
            foreach (var a in posts) Guard(a);

            SceneManagement.SceneManager.ProcessFrame();
            World.RunStarts();
            Broadcast("Update");
            TickCoroutines();
            RunInvokes();
            Broadcast("LateUpdate");

            s_EndOfFrame = true;
            TickCoroutines();
            s_EndOfFrame = false;
            foreach (var d in s_TimedDestroys.Where(d => d.time <= Time.time).ToList())
            {
                s_TimedDestroys.Remove(d);
                Object.Destroy(d.obj);
            }
            FlushDestroys();
            // Behaviours made during this frame get their Start now rather than at the top of the
            // next one, so whatever the host does between frames (a press, a tap) finds them
            // started, as Unity input always does.
            World.RunStarts();
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end || QuitRequested) return done();
                Step();
            }
            return true;
        }

        public static void Reset()
        {
            World.Clear();
            lock (s_Lock) s_Posts.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_TimedDestroys.Clear();
            SceneManagement.SceneManager.ResetAll();
            Time.ResetAll();
            Input.ResetAll();
            Resources.ClearCache();
            PlayerPrefs.Forget();
            QuitRequested = false;
            ExceptionCount = 0;
        }

        /// <summary>Runs build with Awake/OnEnable held back until it returns (as scene loading does), so
        /// the builder can wire fields first. Nested calls wait for the outermost.</summary>
        public static void Compose(Action build) => World.Compose(build);

        public static void SendApplicationPause(bool paused) => SendToAll("OnApplicationPause", paused);

        internal static void Quit()
        {
            if (QuitRequested) return;
            SendToAll("OnApplicationQuit", null);
            QuitRequested = true;
        }

        static void SendToAll(string method, object arg)
        {
            foreach (var c in World.s_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_EnabledCalled || !(c is MonoBehaviour)) continue;
                var m = World.FindMethod(c.GetType(), method, arg == null ? 0 : 1);
                if (m != null) World.Invoke(c, m, arg == null ? null : new[] { arg });
            }
        }

        static void Broadcast(string method)
        {
            foreach (var c in World.s_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_Started || !c.m_EnabledCalled) continue;
                var m = World.FindMethod(c.GetType(), method, 0);
                if (m != null) World.Invoke(c, m, null);
            }
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- destroy ------------------------------------------------------------------------

        internal static void QueueDestroy(Object o) { s_DestroyQueue.Add(o); }
        internal static void ScheduleDestroy(Object o, float time) { s_TimedDestroys.Add((o, time)); }

        static void FlushDestroys()
        {
            int guard = 0;
            while (s_DestroyQueue.Count > 0 && guard++ < 100)
            {
                var batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in batch)
                {
                    o.m_DestroyQueued = false;
                    try { World.DestroyNow(o); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        // ---- coroutines -------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = name };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines)
                if (!c.m_Done && ReferenceEquals(c.m_Owner, owner) && which(c)) c.m_Done = true;
        }

        static int Stamp => Time.frameCount * 2 + (s_EndOfFrame ? 1 : 0);

        static void TickCoroutines()
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                var o = c.m_Owner;
                if (o.m_Destroyed || o.gameObject == null || !o.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
                if (Ready(c)) Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool Ready(Coroutine c)
        {
            var w = c.m_Wait;
            if (w is WaitForEndOfFrame) return s_EndOfFrame && Stamp > c.m_WaitFrame;
            if (s_EndOfFrame) return false;
            bool nextFrame = Time.frameCount * 2 > c.m_WaitFrame;
            switch (w)
            {
                case WaitForSeconds _: return nextFrame && Time.time >= c.m_ResumeTime;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return nextFrame && !cy.keepWaiting;
                default: return nextFrame;
            }
        }

        static void Advance(Coroutine c)
        {
            c.m_Wait = null;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (c.m_Done) return;
                if (!moved) { c.m_Stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is CustomYieldInstruction cy) { if (!cy.keepWaiting) continue; }
                else if (cur is IEnumerator e) { c.m_Stack.Push(e); continue; }
                else if (cur is Coroutine co && co.m_Done) continue;
                c.m_Wait = cur;
                c.m_WaitFrame = Stamp;
                if (cur is WaitForSeconds ws) c.m_ResumeTime = Time.time + ws.m_Seconds;
                return;
            }
        }

        // ---- invoke -------------------------------------------------------------------------

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + Math.Max(0, time), repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_Invokes.Any(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(i)) continue;
                if (i.owner.m_Destroyed) { s_Invokes.Remove(i); continue; }
                if (Time.time < i.time) continue;
                if (i.repeat > 0) i.time += i.repeat; else s_Invokes.Remove(i);
                var m = World.FindMethod(i.owner.GetType(), i.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                World.Invoke(i.owner, m, null);
            }
        }
    }

    /// <summary>Simulated time, advanced by Engine.Step.</summary>
    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0, value); }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * s_TimeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
        internal static void ResetAll()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0; s_TimeScale = 1;
        }
    }
}
