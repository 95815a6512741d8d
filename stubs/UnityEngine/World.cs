// Part of the UnityEngine stand-in (internal): the registry of live scene objects and components,
// the life-cycle calls made by reflection (Awake, OnEnable, Start, OnDisable, OnDestroy), activation
// down the tree, destruction, and Instantiate's deep clone (Cloner).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class World
    {
        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<Component> s_Components = new List<Component>();
        internal static List<Component> s_StartQueue = new List<Component>();
        /// <summary>Set while Resources builds a prefab: new objects are templates, not scene objects.</summary>
        internal static bool CreatingAsset;
        /// <summary>While above zero (a scene builder or Engine.Compose runs), Awake/OnEnable wait
        /// until the whole build is done, as Unity wakes a scene only after it is loaded.</summary>
        internal static int s_DeferDepth;
        internal static readonly List<GameObject> s_Deferred = new List<GameObject>();

        internal static void Compose(Action build)
        {
            s_DeferDepth++;
            try { build(); }
            finally
            {
                if (--s_DeferDepth == 0)
                {
                    var list = s_Deferred.ToArray();
                    s_Deferred.Clear();
                    foreach (var go in list)
                        if (!go.m_Destroyed && go.activeInHierarchy) ActivateTree(go);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            if (s_DeferDepth > 0) s_Deferred.Add(go);
        }
        internal static void RegisterComponent(Component c)
        {
            if (!c.m_GameObject.m_IsAsset && !(c is Transform)) s_Components.Add(c);
        }

        internal static void SetAssetFlag(GameObject go, bool asset)
        {
            foreach (var g in Subtree(go).ToList())
            {
                if (g.m_IsAsset == asset) continue;
                g.m_IsAsset = asset;
                if (!asset)
                {
                    s_Objects.Add(g);
                    foreach (var c in g.m_Components) if (!(c is Transform)) s_Components.Add(c);
                }
                else { s_Objects.Remove(g); s_Components.RemoveAll(c => c.m_GameObject == g); }
            }
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
        }
        internal static IEnumerable<GameObject> Roots() => AllObjects().Where(g => g.m_Transform.m_Parent == null);
        internal static int RootIndex(GameObject go)
        {
            int h = go.m_SceneHandle, i = 0;
            foreach (var r in Roots()) { if (ReferenceEquals(r, go)) return i; if (r.m_SceneHandle == h) i++; }
            return 0;
        }
        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                foreach (var g in Subtree(ch.gameObject)) yield return g;
        }

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                foreach (var go in AllObjects()) if (includeInactive || go.activeInHierarchy) yield return go;
                if (type == typeof(GameObject)) yield break;
            }
            foreach (var go in AllObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- reflection ---------------------------------------------------------------------

        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>A method by name anywhere up the class chain, any access, with the given parameter count (-1: 0 or 1).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            m = null;
            for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(All))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (paramCount >= 0 ? n == paramCount : n <= 1) { m = mi; if (paramCount >= 0 || n == 0) break; }
                }
            }
            s_Methods[key] = m;
            return m;
        }

        internal static MethodInfo FindMessageMethod(Type type, string name, object value)
        {
            if (value != null) return FindMethod(type, name, 1) ?? FindMethod(type, name, 0);
            return FindMethod(type, name, 0) ?? FindMethod(type, name, 1);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                if (args == null && m.GetParameters().Length == 1)
                {
                    var pt = m.GetParameters()[0].ParameterType;
                    args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
                }
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static object Call(Component c, string method)
        {
            var m = FindMethod(c.GetType(), method, 0);
            return m == null ? null : Invoke(c, m, null);
        }

        // ---- life cycle -------------------------------------------------------------------

        internal static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
            }
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (c is Behaviour b) { if (b.EnabledFlag) Enable(b); }
            else c.m_EnabledCalled = true;
        }

        internal static void Enable(Behaviour b)
        {
            if (b.m_EnabledCalled || b.m_Destroyed) return;
            b.m_EnabledCalled = true;
            Call(b, "OnEnable");
            if (!b.m_Started && !b.m_StartQueued) { b.m_StartQueued = true; s_StartQueue.Add(b); }
        }

        internal static void Disable(Component c, bool deactivating)
        {
            if (c.m_EnabledCalled)
            {
                c.m_EnabledCalled = false;
                if (c is Behaviour) Call(c, "OnDisable");
            }
            if (deactivating && c is MonoBehaviour mb) Engine.StopCoroutines(mb, x => true);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (s_DeferDepth > 0)
            {
                if (nowActive) s_Deferred.Add(go);
                else { DeactivateTree(go); }
                return;
            }
            if (nowActive) ActivateTree(go);
            else DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Activate(c);
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) ActivateTree(ch.gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) Disable(c, true);
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.gameObject.m_ActiveSelf) DeactivateTree(ch.gameObject);
        }

        internal static void RunStarts()
        {
            int guard = 0;
            while (s_StartQueue.Count > 0 && guard++ < 100)
            {
                var batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnabledCalled) continue;
                    c.m_Started = true;
                    var r = Call(c, "Start");
                    if (r is IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                        Engine.StartCoroutine(mb, e, "Start");
                }
            }
        }

        // ---- destruction ----------------------------------------------------------------------

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                var list = Subtree(go).ToList();
                if (go.activeInHierarchy) DeactivateTree(go);
                foreach (var g in list)
                {
                    foreach (var c in g.m_Components.ToArray()) KillComponent(c);
                    g.m_Destroyed = true;
                }
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                s_Objects.RemoveAll(x => x.m_Destroyed);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored here, whereas Unity also refuses but
                // logs an error telling the caller to destroy the GameObject instead.
                if (c is Transform) return;
                if (c.m_GameObject.activeInHierarchy) Disable(c, true);
                KillComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                o.m_Destroyed = true;
            }
        }

        static void KillComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c.m_Awoken && !(c is Transform)) Call(c, "OnDestroy");
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb) { Engine.StopCoroutines(mb, x => true); Engine.CancelInvokes(mb, null); }
            s_Components.Remove(c);
        }

        internal static void Clear()
        {
            foreach (var go in Roots().ToList()) { try { DestroyNow(go); } catch (Exception e) { Debug.LogException(e); } }
            s_Objects.Clear();
            s_Components.Clear();
            s_StartQueue.Clear();
            s_Deferred.Clear();
            s_DeferDepth = 0;
            CreatingAsset = false;
        }
    }

    /// <summary>Instantiate's copy: Unity's serialization rules (public or [SerializeField] fields,
    /// not [NonSerialized], not readonly; [Serializable] classes, arrays and lists deep-copied;
    /// references to objects inside the copied tree re-pointed to their copies). Components defined
    /// in the stand-in assembly itself copy all their fields that are not [NonSerialized].</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                (original as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                CopyFields(original, copy, map, 0);
                (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var root = Build(src, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component sc && !(sc is Transform))
                {
                    (sc as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                    CopyFields(sc, pair.Value, map, 0);
                    (pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                    if (sc is Behaviour sb) ((Behaviour)pair.Value).EnabledFlag = sb.EnabledFlag;
                }
            }
            root.name = src.name + "(Clone)";
            var rt = root.m_Transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                if (parent.gameObject.m_IsAsset) foreach (var g in World.Subtree(root)) g.m_IsAsset = true;
            }
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            else if (parent == null || worldStays)
            {
                var sp = src.m_Transform;
                if (!src.m_IsAsset || parent != null) { rt.position = sp.position; rt.rotation = sp.rotation; }
            }
            foreach (var g in World.Subtree(root))
            {
                if (g.m_IsAsset) continue;
                World.Register(g);
                foreach (var c in g.m_Components) World.RegisterComponent(c);
            }
            if (root.activeInHierarchy) World.HierarchyActiveChanged(root, true);
            return map[original];
        }

        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (var c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component nc;
                if (c is Transform t)
                {
                    if (t is RectTransform) go.AddComponentNoLife(typeof(RectTransform));
                    nc = go.m_Transform;
                    nc.m_GameObject = go;
                    go.m_Transform.CopyLocal(t);
                }
                else
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(nc);
                }
                map[c] = nc;
            }
            foreach (var ch in src.m_Transform.m_Children)
            {
                var cg = Build(ch.gameObject, map);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static readonly HashSet<Type> s_Stop = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(object)
        };

        /// <summary>Unity's serializer leaves no serialized field null: strings become "", arrays and
        /// lists empty, [Serializable] classes new instances (to a depth of 7).</summary>
        internal static void FillDefaults(object obj) => FillDefaults(obj, 0);
        static void FillDefaults(object obj, int depth)
        {
            if (depth > 7) return;
            for (var t = obj.GetType(); t != null && !s_Stop.Contains(t); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, false)) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(obj);
                    if (v != null)
                    {
                        if (!ft.IsValueType && !(v is string) && !(v is Object) && !(v is IList) && IsSerializableType(ft)) FillDefaults(v, depth + 1);
                        continue;
                    }
                    if (typeof(Object).IsAssignableFrom(ft)) continue;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (!ft.IsValueType && IsSerializableType(ft))
                    {
                        try { v = Activator.CreateInstance(ft, true); }
                        catch (MissingMethodException) { v = RuntimeHelpers.GetUninitializedObject(ft); }
                        FillDefaults(v, depth + 1);
                    }
                    if (v != null) f.SetValue(obj, v);
                }
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && !s_Stop.Contains(t); t = t.BaseType)
            {
                bool ours = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, ours)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth + 1, ours));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f, bool ours)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (ours) return true;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericTypeDefinition || t.IsInterface || t.IsAbstract) return false;
            string ns = t.Namespace ?? "";
            if (ns.StartsWith("System") || ns.StartsWith("Newtonsoft")) return false;
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool ours)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1, ours), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in src) nl.Add(CopyValue(x, map, depth + 1, ours));
                return nl;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == typeof(Object).Assembly) return v;
                object box = v; // already a fresh box
                CopyFields(v, box, map, depth);
                return box;
            }
            if (!IsSerializableType(t)) return v;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth);
            return copy;
        }
    }
}
