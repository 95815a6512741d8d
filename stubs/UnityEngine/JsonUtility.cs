// Stand-in for UnityEngine.JsonUtility (and ISerializationCallbackReceiver), through Newtonsoft.Json
// with Unity's field rules: public fields and [SerializeField] private fields of serializable types,
// no properties, no [NonSerialized] or readonly fields, lists replaced (not appended to), enums as
// numbers, names matched exactly (letter case too). References to UnityEngine objects are written
// {"instanceID":n}; on reading, a reference is {"$ref":"Path/In/Resources"} (Resources.Load of the
// field's type) or null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, UnityJson.Settings(null));
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            // Malformed text throws Newtonsoft's JsonReaderException here, not the
            // ArgumentException Unity raises for a JSON parse error.
            var tok = JToken.Parse(json);
            UnityJson.KeepExactNames(tok, type);
            // A top-level JSON array is read into an array or list type here, while Unity's
            // FromJson throws unless the JSON represents an object.
            return tok.ToObject(type, JsonSerializer.Create(UnityJson.Settings(null)));
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            var tok = JToken.Parse(json);
            UnityJson.KeepExactNames(tok, objectToOverwrite.GetType());
            using (var r = tok.CreateReader()) JsonSerializer.Create(UnityJson.Settings(null)).Populate(r, objectToOverwrite);
        }
    }

    /// <summary>Newtonsoft settings that follow Unity's serialization rules (shared with Resources).</summary>
    internal static class UnityJson
    {
        static readonly UnityContractResolver s_Resolver = new UnityContractResolver();

        /// <param name="refs">Resolves {"$obj"}/{"$comp"} inside a prefab being built (null elsewhere).</param>
        internal static JsonSerializerSettings Settings(Func<JObject, Type, Object> refs) => new JsonSerializerSettings
        {
            ContractResolver = s_Resolver,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Culture = CultureInfo.InvariantCulture,
            Converters = new List<JsonConverter> { new ObjectRefConverter(refs), new UnityEventConverter(refs), new UnityStructConverter() },
            Error = (s, e) => { Debug.LogWarning("JSON: " + e.ErrorContext.Error.Message); e.ErrorContext.Handled = true; },
        };

        /// <summary>Unity matches JSON names to fields exactly (Newtonsoft would also take another
        /// letter case): drops the names that match no field, down through nested values.</summary>
        internal static void KeepExactNames(JToken tok, Type type)
        {
            if (tok is JArray arr)
            {
                var et = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
                if (et != null) foreach (var item in arr) KeepExactNames(item, et);
                return;
            }
            if (!(tok is JObject jo) || type.IsPrimitive || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || typeof(Events.UnityEventBase).IsAssignableFrom(type) || type.Namespace == "UnityEngine") return;
            var fields = Fields(type).GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.Last().FieldType);
            foreach (var prop in jo.Properties().ToList())
            {
                if (!fields.TryGetValue(prop.Name, out var ft)) prop.Remove();
                else KeepExactNames(prop.Value, ft);
            }
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Cloner.IsSerialized(f, false)) yield return f;
        }

        class UnityContractResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var list = new List<JsonProperty>();
                foreach (var f in Fields(type))
                {
                    if (list.Any(p => p.PropertyName == f.Name)) continue;
                    var p = base.CreateProperty(f, MemberSerialization.Fields);
                    p.PropertyName = f.Name;
                    p.Readable = true; p.Writable = true; p.Ignored = false;
                    p.Converter = null; p.ItemConverter = null;
                    p.DefaultValueHandling = DefaultValueHandling.Include;
                    p.NullValueHandling = NullValueHandling.Include;
                    p.Required = Required.Default;
                    list.Add(p);
                }
                return list;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.MemberSerialization = MemberSerialization.Fields;
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                if (objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is ConstructorInfo ctor)
                {
                    c.DefaultCreator = () => ctor.Invoke(null);
                    c.DefaultCreatorNonPublic = false;
                }
                return c;
            }

            protected override JsonConverter ResolveContractConverter(Type objectType) => null;
        }

        /// <summary>UnityEngine.Object references: {"$ref":path}, {"$obj":path}, {"$comp":"path:Type"}.</summary>
        class ObjectRefConverter : JsonConverter
        {
            readonly Func<JObject, Type, Object> m_Refs;
            public ObjectRefConverter(Func<JObject, Type, Object> refs) { m_Refs = refs; }
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
            {
                var o = value as Object;
                if (o == null) { w.WriteNull(); return; }
                w.WriteStartObject(); w.WritePropertyName("instanceID"); w.WriteValue(o.GetInstanceID()); w.WriteEndObject();
            }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                var tok = JToken.Load(r);
                // A bare string is also taken as a Resources path, which has no counterpart in
                // Unity's JsonUtility.
                if (tok.Type == JTokenType.String) return Resources.Load((string)tok, t);
                if (!(tok is JObject jo)) return null;
                if (jo["$ref"] != null) return Resources.Load((string)jo["$ref"], t);
                return m_Refs?.Invoke(jo, t);
            }
        }

        /// <summary>UnityEvent fields as a list of persistent calls: [{"target":ref,"method":"Name","arg":value?}].</summary>
        class UnityEventConverter : JsonConverter
        {
            readonly Func<JObject, Type, Object> m_Refs;
            public UnityEventConverter(Func<JObject, Type, Object> refs) { m_Refs = refs; }
            public override bool CanConvert(Type t) => typeof(Events.UnityEventBase).IsAssignableFrom(t);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s) { }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                var tok = JToken.Load(r);
                var ev = (Events.UnityEventBase)(existing ?? Activator.CreateInstance(t, true));
                var calls = tok is JArray a ? a : tok is JObject o && o["calls"] is JArray c ? c : new JArray();
                foreach (JObject call in calls.OfType<JObject>())
                {
                    Object target = null;
                    var tt = call["target"];
                    if (tt is JObject tj) target = tj["$ref"] != null ? Resources.Load((string)tj["$ref"], typeof(Object)) : m_Refs?.Invoke(tj, typeof(Object));
                    string method = (string)call["method"];
                    var arg = call["arg"];
                    if (arg == null) ev.AddPersistentListener(target, method);
                    else if (arg is JObject aj) ev.AddPersistentListener(target, method, aj["$ref"] != null ? Resources.Load((string)aj["$ref"], typeof(Object)) : m_Refs?.Invoke(aj, typeof(Object)));
                    else ev.AddPersistentListener(target, method, ((JValue)arg).Value);
                }
                return ev;
            }
        }

        /// <summary>Vector2/3/4, Quaternion, Color, Rect also from arrays ([x,y,z]); Color also "#RRGGBB[AA]".</summary>
        class UnityStructConverter : JsonConverter
        {
            static readonly Type[] s_Types = { typeof(Vector2), typeof(Vector3), typeof(Quaternion), typeof(Color), typeof(Rect), typeof(Color32) };
            public override bool CanConvert(Type t) => s_Types.Contains(t) || s_Types.Contains(Nullable.GetUnderlyingType(t));
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s) { }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                var tok = JToken.Load(r);
                t = Nullable.GetUnderlyingType(t) ?? t;
                float[] v;
                if (tok.Type == JTokenType.String && (t == typeof(Color) || t == typeof(Color32)))
                {
                    string h = ((string)tok).TrimStart('#');
                    v = Enumerable.Range(0, h.Length / 2).Select(i => int.Parse(h.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f).ToArray();
                    if (v.Length == 3) v = v.Concat(new[] { 1f }).ToArray();
                }
                else if (tok is JArray a) v = a.Select(x => (float)x).ToArray();
                else if (tok is JObject o)
                {
                    var names = t == typeof(Color) || t == typeof(Color32) ? new[] { "r", "g", "b", "a" } : t == typeof(Rect) ? new[] { "x", "y", "width", "height" } : new[] { "x", "y", "z", "w" };
                    v = names.Select(n => o[n] != null ? (float)o[n] : (n == "a" ? (t == typeof(Color32) ? 255f : 1f) : (n == "w" && t == typeof(Quaternion) ? 1f : 0f))).ToArray();
                    if (t == typeof(Color32)) v = v.Select(x => x / 255f).ToArray();
                }
                else return existing;
                float At(int i, float d = 0) => i < v.Length ? v[i] : d;
                if (t == typeof(Vector2)) return new Vector2(At(0), At(1));
                if (t == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
                if (t == typeof(Quaternion)) return v.Length == 3 ? Quaternion.Euler(At(0), At(1), At(2)) : new Quaternion(At(0), At(1), At(2), At(3, 1));
                if (t == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
                var col = new Color(At(0), At(1), At(2), At(3, 1));
                return t == typeof(Color32) ? (object)(Color32)col : col;
            }
        }
    }
}
