// Stand-in for UnityEngine's animation: AnimationClip, AnimationEvent, Animation (legacy),
// Animator, RuntimeAnimatorController, AnimatorStateInfo, AnimatorClipInfo, StateMachineBehaviour.
// Nothing moves; clips are lengths with events, and the events call their method by name on the
// animated GameObject (SendMessage) when play time passes them, as Unity's animation events do.
//
// Host wiring:
//   var clip = new AnimationClip { name = "Anim_In", length = 0.5f };
//   clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "OnShown" });
//   animation.AddClip(clip, clip.name);  animation.clip = clip;      // legacy Animation
// A prefab view lists an Animation's clips as "clips": [{"$ref":"Animations/..."}] (see Resources.cs).
//
//   var ctrl = new RuntimeAnimatorController { name = "Tutorial" };   // an asset, shared by copies
//   ctrl.AddState("Idle", 0f);                       // first state added is the default one
//   ctrl.AddState(clip);                             // a state named after (and playing) a clip
//   ctrl.AddTransition("Idle", "Step1", "next");     // on trigger (or bool/int parameter) "next"
//   ctrl.AddTransition("Step1", "Idle");             // no parameter: when Step1's clip ends
//   ctrl.AddTransition("*", "Idle", "reset");        // "*" = from any state
//   ctrl.AddBehaviour("Step1", new MyStateMachineBehaviour());
//   clip.AddActivation("Steps/Step1", true);         // entering the clip's state shows that child
//   animator.runtimeAnimatorController = ctrl;
// An Animator enters its default state when enabled; Play(state) jumps; triggers wait until a
// transition consumes them (ResetTrigger clears). Int/bool conditions hold while the value equals.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Clips here are only lengths with events and activations. A legacy Animation or an Animator
    /// advances its own play time in each Update and fires, through AnimationClip.FireEvents, the
    /// events whose times fall in that step. Entering a state first applies the clip's activations
    /// and then fires the events at its start time. An Animator moves between a controller's states
    /// when a parameter transition holds or, for a transition without a parameter, when the clip's
    /// time reaches its length.
    /// </summary>
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        /// <summary>
        /// Unity's AnimationClip.length is read-only and comes from the clip's keys; in this stub
        /// the host sets it, and it starts at 1.
        /// </summary>
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }
        public void AddEvent(AnimationEvent e) => m_Events.Add(e);

        readonly List<(string path, bool active)> m_Activations = new List<(string, bool)>();
        /// <summary>Host: when the clip starts it sets the object at path (relative to the animated
        /// object, "" = itself) active or inactive, like a clip animating GameObject.m_IsActive.</summary>
        public void AddActivation(string path, bool active) => m_Activations.Add((path, active));

        internal void ApplyActivations(GameObject target)
        {
            foreach (var (path, active) in m_Activations)
            {
                var t = string.IsNullOrEmpty(path) ? target.transform : target.transform.Find(path);
                if (t == null) Debug.LogWarning("AnimationClip " + name + ": no object '" + path + "' under " + target.name);
                else t.gameObject.SetActive(active);
            }
        }

        /// <summary>Sends the events in (from, to] to the object; an event at 0 fires when from is negative.</summary>
        internal void FireEvents(GameObject target, float from, float to)
        {
            foreach (var e in m_Events.OrderBy(x => x.time))
            {
                if (!(e.time > from && e.time <= to)) continue;
                if (target == null || !target.activeInHierarchy) return;
                // Unity picks the argument by the receiving method's parameter type; this stub
                // sends the first non-default of object, string, int and float. An int or float
                // parameter of 0 therefore arrives as null.
                object arg = e.objectReferenceParameter != null ? e.objectReferenceParameter
                    : e.stringParameter != null ? e.stringParameter
                    : e.intParameter != 0 ? e.intParameter
                    : e.floatParameter != 0 ? (object)e.floatParameter : null;
                if (!target.Deliver(e.functionName, arg))
                    Debug.LogError("'" + target.name + "' AnimationEvent '" + e.functionName + "' on animation '" + name + "' has no receiver! Are you missing a component?");
            }
        }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public AnimationClip clip { get; }
        public string name { get; }
        public float length => clip.length;
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>Legacy animation: plays one clip at a time (and a queue), firing its events.</summary>
    public sealed class Animation : Behaviour, IEnumerable<AnimationState>
    {
        internal List<AnimationClip> m_Clips = new List<AnimationClip>();
        internal List<string> m_Names = new List<string>();
        [NonSerialized] List<AnimationState> m_States = new List<AnimationState>();
        [NonSerialized] AnimationState m_Playing;
        [NonSerialized] Queue<string> m_Queue = new Queue<string>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public void AddClip(AnimationClip c, string newName)
        {
            RemoveClip(newName);
            m_Clips.Add(c); m_Names.Add(newName);
            if (clip == null) clip = c;
        }
        public void RemoveClip(string clipName)
        {
            int i = m_Names.IndexOf(clipName);
            if (i >= 0) { m_Names.RemoveAt(i); m_Clips.RemoveAt(i); }
            m_States.RemoveAll(s => s.name == clipName);
        }
        /// <summary>The clips it holds, each under its name (Unity's serialized clip list, as prefab
        /// views set it); the default clip stays as it is.</summary>
        public AnimationClip[] clips
        {
            get => m_Clips.ToArray();
            set { var keep = clip; foreach (var c in value ?? new AnimationClip[0]) AddClip(c, c.name); clip = keep; }
        }
        public AnimationClip GetClip(string clipName) { int i = m_Names.IndexOf(clipName); return i >= 0 ? m_Clips[i] : null; }
        public AnimationState this[string stateName]
        {
            get
            {
                var s = m_States.FirstOrDefault(x => x.name == stateName);
                if (s != null) return s;
                var c = GetClip(stateName);
                if (c == null) return null;
                s = new AnimationState(c, stateName);
                m_States.Add(s);
                return s;
            }
        }

        public bool isPlaying => m_Playing != null;
        public bool IsPlaying(string stateName) => m_Playing != null && m_Playing.name == stateName;

        public bool Play() => clip != null && Play(StateFor(clip).name);
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            m_Queue.Clear();
            Begin(s);
            return true;
        }
        public AnimationState PlayQueued(string animation) => PlayQueued(animation, QueueMode.CompleteOthers);
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            var s = this[animation];
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || m_Playing == null) Begin(s);
            else m_Queue.Enqueue(animation);
            return s;
        }
        public void Stop() { m_Playing = null; m_Queue.Clear(); }
        public void Stop(string stateName) { if (IsPlaying(stateName)) m_Playing = null; }

        AnimationState StateFor(AnimationClip c)
        {
            int i = m_Clips.IndexOf(c);
            if (i < 0) { AddClip(c, c.name); i = m_Clips.IndexOf(c); }
            return this[m_Names[i]];
        }

        void Begin(AnimationState s)
        {
            m_Playing = s;
            s.time = 0;
            s.enabled = true;
            s.clip.ApplyActivations(gameObject);
            s.clip.FireEvents(gameObject, -1, 0);
        }

        void OnEnable() { if (playAutomatically && clip != null && m_Playing == null) Play(); }

        void Update()
        {
            var s = m_Playing;
            if (s == null) return;
            float from = s.time;
            s.time += Time.deltaTime * s.speed;
            s.clip.FireEvents(gameObject, from, Math.Min(s.time, s.length));
            if (!ReferenceEquals(m_Playing, s) || s.time < s.length) return;
            var wrap = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode != WrapMode.Default ? wrapMode : s.clip.wrapMode;
            if (wrap == WrapMode.Loop && m_Queue.Count == 0) { s.time -= s.length; return; }
            if (wrap == WrapMode.ClampForever && m_Queue.Count == 0) { s.time = s.length; return; }
            s.enabled = false;
            m_Playing = null;
            if (m_Queue.Count > 0) { var next = this[m_Queue.Dequeue()]; if (next != null) Begin(next); }
        }

        public IEnumerator<AnimationState> GetEnumerator() => m_Names.Select(n => this[n]).ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>States (clips), transitions and state behaviours of an Animator; an asset shared by copies.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal class State { public string name; public AnimationClip clip; public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); }
        internal class Transition { public string from, to, parameter; public float value; }
        internal readonly List<State> m_States = new List<State>();
        internal readonly List<Transition> m_Transitions = new List<Transition>();

        public string defaultState { get; set; }

        public void AddState(string stateName, float length, params AnimationEvent[] events)
        {
            var clip = new AnimationClip { name = stateName, length = length };
            foreach (var e in events) clip.AddEvent(e);
            AddState(clip, stateName);
        }
        public void AddState(AnimationClip clip, string stateName = null)
        {
            stateName = stateName ?? clip.name;
            m_States.RemoveAll(s => s.name == stateName);
            m_States.Add(new State { name = stateName, clip = clip });
            if (defaultState == null) defaultState = stateName;
        }
        public void AddTransition(string from, string to, string parameter = null, float value = 1f)
            => m_Transitions.Add(new Transition { from = from, to = to, parameter = parameter, value = value });
        public void AddBehaviour(string stateName, StateMachineBehaviour behaviour)
            => m_States.First(s => s.name == stateName).behaviours.Add(behaviour);
        internal State Find(string n) => m_States.FirstOrDefault(s => s.name == n || Animator.StringToHash(s.name) == Animator.StringToHash(n));
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float speed { get; internal set; }
        public bool IsName(string name) => name == m_Name || name == "Base Layer." + m_Name;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        /// <summary>
        /// Only OnStateEnter exists and is called; Unity's other state callbacks, such as
        /// OnStateUpdate and OnStateExit, are absent here.
        /// </summary>
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        [NonSerialized] RuntimeAnimatorController.State m_State;
        [NonSerialized] float m_Time;
        [NonSerialized] HashSet<string> m_Triggers = new HashSet<string>();
        [NonSerialized] Dictionary<string, float> m_Values = new Dictionary<string, float>();

        /// <summary>
        /// This formula is not Unity's hash, so the numbers it gives differ from what Unity's
        /// StringToHash returns for the same name.
        /// </summary>
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name ?? "") h = h * 31 + c; return h; } }

        /// <summary>Name of the current state (host and tests).</summary>
        public string CurrentStateName => m_State?.name;

        /// <summary>
        /// In Unity a trigger or parameter change takes effect at the Animator's next update. In
        /// this stub each setter runs Evaluate, so matching transitions are taken before the call
        /// returns.
        /// </summary>
        public void SetTrigger(string name) { m_Triggers.Add(name); Evaluate(); }
        public void ResetTrigger(string name) => m_Triggers.Remove(name);
        public void SetBool(string name, bool value) { m_Values[name] = value ? 1 : 0; Evaluate(); }
        public bool GetBool(string name) => m_Values.TryGetValue(name, out var v) && v != 0;
        public void SetInteger(string name, int value) { m_Values[name] = value; Evaluate(); }
        public int GetInteger(string name) => m_Values.TryGetValue(name, out var v) ? (int)v : 0;
        public void SetFloat(string name, float value) { m_Values[name] = value; Evaluate(); }
        public float GetFloat(string name) => m_Values.TryGetValue(name, out var v) ? v : 0f;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        /// <summary>
        /// The layer argument is ignored. The state is entered at once, with its start events and
        /// OnStateEnter, where Unity switches states at the Animator's next update.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var s = runtimeAnimatorController?.Find(stateName);
            if (s == null) { Debug.LogWarning("Animator.Play: state '" + stateName + "' not found on " + name); return; }
            Enter(s, normalizedTime);
        }

        /// <summary>
        /// The stub has one layer, so layerIndex is ignored and the single current state is
        /// reported.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info();
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            m_State?.clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = m_State.clip } };

        AnimatorStateInfo Info()
        {
            float len = m_State?.clip?.length ?? 0f;
            return new AnimatorStateInfo { m_Name = m_State?.name, length = len, normalizedTime = len > 0 ? m_Time / len : 1f, speed = speed };
        }

        void EnterDefault()
        {
            var c = runtimeAnimatorController;
            if (c?.defaultState != null) { var s = c.Find(c.defaultState); if (s != null) Enter(s, 0); }
        }

        void Enter(RuntimeAnimatorController.State s, float normalizedTime)
        {
            m_State = s;
            m_Time = normalizedTime * (s.clip?.length ?? 0);
            s.clip?.ApplyActivations(gameObject);
            s.clip?.FireEvents(gameObject, m_Time > 0 ? m_Time : -1, m_Time);
            foreach (var b in s.behaviours.ToArray()) SafeCall(() => b.OnStateEnter(this, Info(), 0));
        }

        static void SafeCall(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        void Evaluate()
        {
            var c = runtimeAnimatorController;
            if (c == null || !isActiveAndEnabled) return;
            for (int guard = 0; guard < 8; guard++)
            {
                var t = c.m_Transitions.FirstOrDefault(x => (x.from == "*" || x.from == m_State?.name) && x.parameter != null && Holds(x) && x.to != m_State?.name);
                if (t == null) return;
                m_Triggers.Remove(t.parameter);
                Enter(c.Find(t.to), 0);
            }
        }

        bool Holds(RuntimeAnimatorController.Transition t)
        {
            if (m_Triggers.Contains(t.parameter)) return true;
            return m_Values.TryGetValue(t.parameter, out var v) && v == t.value;
        }

        void OnEnable()
        {
            m_State = null;
            EnterDefault();
            Evaluate();
        }

        void Update()
        {
            Advance(Time.deltaTime);
        }

        void Advance(float dt)
        {
            var s = m_State;
            if (s == null || runtimeAnimatorController == null) { EnterDefault(); return; }
            float from = m_Time;
            m_Time += dt * speed;
            float len = s.clip?.length ?? 0;
            s.clip?.FireEvents(gameObject, from, Math.Min(m_Time, len));
            if (!ReferenceEquals(m_State, s)) return;
            if (m_Time >= len)
            {
                var t = runtimeAnimatorController.m_Transitions.FirstOrDefault(x => x.from == s.name && x.parameter == null);
                if (t != null) Enter(runtimeAnimatorController.Find(t.to), 0);
            }
            Evaluate();
        }
    }
}
