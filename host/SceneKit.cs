using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Backgammon.Host
{
    /// <summary>
    /// Small helpers that compose scenes in code the way the Unity editor composes them from
    /// scene files: objects, components, serialized fields (private ones through reflection),
    /// and persistent listeners on UnityEvents.
    /// </summary>
    public static class SceneKit
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A new GameObject, optionally under a parent.</summary>
        public static GameObject Obj(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>A new GameObject at a local position.</summary>
        public static GameObject Obj(string name, Transform parent, Vector3 localPosition)
        {
            var go = Obj(name, parent);
            go.transform.localPosition = localPosition;
            return go;
        }

        static SceneKit()
        {
            // The host names the game's classes as a scene file does, so the game's assembly is
            // loaded here rather than through a compile-time reference.
            Assembly.Load("Backgammon");
        }

        /// <summary>Finds a type of the game or of the stand-ins by full or simple name.</summary>
        public static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(name, false);
                if (t != null) return t;
            }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.Name == name);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>Adds a component (the engine gives its serialized fields their default values).</summary>
        public static T Add<T>(GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        /// <summary>Adds a component by type name; null (with a note on stderr) when the type is not in the build.</summary>
        public static Component Add(GameObject go, string typeName)
        {
            var t = FindType(typeName);
            if (t == null || !typeof(Component).IsAssignableFrom(t))
            {
                Console.Error.WriteLine("[host] no component type in the build: " + typeName);
                return null;
            }
            return go.AddComponent(t);
        }

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>Sets a field (serialized private ones included) or a settable property.</summary>
        public static void Set(object target, string name, object value)
        {
            if (target == null) return;
            var f = Field(target.GetType(), name);
            if (f != null)
            {
                f.SetValue(target, Convert(value, f.FieldType));
                return;
            }
            var p = target.GetType().GetProperty(name, Fields);
            if (p != null && p.CanWrite)
            {
                p.SetValue(target, Convert(value, p.PropertyType));
                return;
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        /// <summary>Reads a field or property (private ones included).</summary>
        public static object Get(object target, string name)
        {
            if (target == null) return null;
            var f = Field(target.GetType(), name);
            if (f != null) return f.GetValue(target);
            var p = target.GetType().GetProperty(name, Fields);
            if (p != null) return p.GetValue(target);
            throw new MissingMemberException(target.GetType().Name, name);
        }

        static object Convert(object value, Type to)
        {
            if (value == null) return null;
            if (to.IsInstanceOfType(value)) return value;
            if (to.IsArray && value is IEnumerable seq)
            {
                var items = seq.Cast<object>().ToList();
                var arr = Array.CreateInstance(to.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(Convert(items[i], to.GetElementType()), i);
                return arr;
            }
            if (to.IsGenericType && to.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable seq2)
            {
                var list = (IList)Activator.CreateInstance(to);
                foreach (var o in seq2) list.Add(Convert(o, to.GetGenericArguments()[0]));
                return list;
            }
            if (to.IsEnum) return value is string s ? Enum.Parse(to, s) : Enum.ToObject(to, value);
            if (value is Component comp && to == typeof(GameObject)) return comp.gameObject;
            if (value is GameObject go && typeof(Component).IsAssignableFrom(to)) return go.GetComponent(to);
            return System.Convert.ChangeType(value, to);
        }

        /// <summary>Calls a method by name (private ones included), as a persistent call would.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(Fields | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == method && Fits(x.GetParameters(), args));
                if (m != null) return m.Invoke(target, args);
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
            {
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }

        /// <summary>The UnityEvent held in a field, created if the field is still null.</summary>
        public static UnityEventBase Event(object target, string name)
        {
            var ev = Get(target, name) as UnityEventBase;
            if (ev == null)
            {
                var f = Field(target.GetType(), name);
                ev = (UnityEventBase)Activator.CreateInstance(f.FieldType);
                f.SetValue(target, ev);
            }
            return ev;
        }

        /// <summary>A persistent listener on an event without arguments.</summary>
        public static void On(object target, string eventName, UnityAction action)
        {
            ((UnityEvent)Event(target, eventName)).AddListener(action);
        }

        /// <summary>A persistent listener on an event with one argument.</summary>
        public static void On<T>(object target, string eventName, UnityAction<T> action)
        {
            ((UnityEvent<T>)Event(target, eventName)).AddListener(action);
        }

        /// <summary>
        /// A persistent call, as the inspector wires it: the method by name on the target, given
        /// the event's arguments when it takes them.
        /// </summary>
        public static void Wire(object source, string eventName, UnityEngine.Object target, string method)
        {
            Event(source, eventName).AddPersistentListener(target, method);
        }

        /// <summary>A persistent call with a fixed argument.</summary>
        public static void Wire(object source, string eventName, UnityEngine.Object target, string method, object argument)
        {
            Event(source, eventName).AddPersistentListener(target, method, argument);
        }
    
        /// <summary>
        /// Gives a legacy Animation a clip of the given length whose events call their method by
        /// name on the object when play time passes them; optionally the default clip.
        /// </summary>
        public static AnimationClip Clip(Animation animation, string name, float length, bool isDefault, params (float time, string method)[] events)
        {
            var clip = new AnimationClip { name = name, length = length };
            foreach (var (time, method) in events)
            {
                clip.AddEvent(new AnimationEvent { time = time, functionName = method });
            }
            animation.AddClip(clip, name);
            if (isDefault)
            {
                animation.clip = clip;
            }
            return clip;
        }

        /// <summary>
        /// Gives an Animator a state of the given length; when its method is given, an event at the
        /// end of the state's clip calls it on the animator's object. Returns the state's clip.
        /// </summary>
        public static AnimationClip State(Animator animator, string state, float length, string method)
        {
            if (animator.runtimeAnimatorController == null)
            {
                animator.runtimeAnimatorController = new RuntimeAnimatorController { name = animator.gameObject.name };
                animator.runtimeAnimatorController.AddState("Idle", 0f);
            }
            var clip = new AnimationClip { name = state, length = length };
            if (method != null)
            {
                clip.AddEvent(new AnimationEvent { time = length, functionName = method });
            }
            animator.runtimeAnimatorController.AddState(clip);
            return clip;
        }
    }
}
