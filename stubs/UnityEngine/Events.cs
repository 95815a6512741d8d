// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0..T3>.
// Listeners added in code (AddListener) live at run time only; "persistent" listeners are the ones a
// scene or prefab wires (a target object and a method name, optionally with a fixed argument):
// they are copied by Instantiate with their target re-pointed, like Unity's inspector wiring.
// Host API: event.AddPersistentListener(target, "Method") (the method gets the event's arguments if
// it takes them, else none) and event.AddPersistentListener(target, "Method", argument).
// Invoke calls persistent listeners first, then run-time ones, in the order added.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>A listener wired in a scene or prefab: target, method name, optional fixed argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Runtime = new List<Delegate>();

        public void AddPersistentListener(Object target, string methodName)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        public void AddPersistentListener(Object target, string methodName, object argument)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });

        public void RemoveAllListeners() { Runtime.Clear(); }

        List<Delegate> Runtime => m_Runtime ?? (m_Runtime = new List<Delegate>());
        protected void AddDelegate(Delegate d) { if (d != null) Runtime.Add(d); }
        protected void RemoveDelegate(Delegate d)
        {
            int i = Runtime.FindLastIndex(x => x.Equals(d));
            if (i >= 0) Runtime.RemoveAt(i);
        }

        /// <summary>Persistent listeners; an exception propagates to the caller of Invoke, as in Unity.</summary>
        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in (m_PersistentCalls ?? new List<PersistentCall>()).ToArray())
            {
                if (call.target == null || string.IsNullOrEmpty(call.methodName)) continue;
                var m = FindPersistentMethod(call, args);
                if (m == null) { Debug.LogError("UnityEvent: no method " + call.methodName + " on " + call.target); continue; }
                object[] pass = m.GetParameters().Length == 0 ? null : call.hasArgument ? new[] { ConvertArg(call.argument, m.GetParameters()[0].ParameterType) } : args;
                m.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, pass, null);
            }
        }

        /// <summary>Run-time listeners in the order added (a copy, so listeners may change the list).</summary>
        protected Delegate[] RuntimeListeners() => Runtime.ToArray();

        static object ConvertArg(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(v));
            return Convert.ChangeType(v, t);
        }

        static MethodInfo FindPersistentMethod(PersistentCall call, object[] args)
        {
            var type = call.target.GetType();
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo fallback = null;
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != call.methodName) continue;
                    int n = m.GetParameters().Length;
                    if (call.hasArgument ? n == 1 : n == args.Length) return m;
                    if (n == 0) fallback = m;
                }
                var p = t.GetProperty(call.methodName, flags | BindingFlags.DeclaredOnly);
                if (p != null && p.SetMethod != null && (call.hasArgument || args.Length == 1)) return p.SetMethod;
            }
            return fallback;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction d in RuntimeListeners()) d();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> d in RuntimeListeners()) d(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (UnityAction<T0, T1> d in RuntimeListeners()) d(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent(arg0, arg1, arg2);
            foreach (UnityAction<T0, T1, T2> d in RuntimeListeners()) d(arg0, arg1, arg2);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            InvokePersistent(arg0, arg1, arg2, arg3);
            foreach (UnityAction<T0, T1, T2, T3> d in RuntimeListeners()) d(arg0, arg1, arg2, arg3);
        }
    }
}
