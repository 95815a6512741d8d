// Stand-in for UnityEngine's assets and renderers: Sprite, Texture/Texture2D, Material, Shader,
// Font, AudioClip, TextAsset, AssetBundle (a folder of prefab views), Renderer/MeshRenderer/SpriteRenderer,
// ParticleSystem, Canvas, CanvasGroup, AudioSource. No art ships and nothing is drawn: these keep
// their state (colours, sprites, order, playing flags) so the game's code and the host can read it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>A blank image; Resources gives one named after its path when no file ships.</summary>
    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
    }

    public class Texture2D : Texture
    {
        byte[] m_Data;
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>Keeps the encoded bytes; size stays as given (no decoder here).</summary>
        public bool LoadImage(byte[] data) { m_Data = data; return data != null && data.Length > 0; }
        public byte[] EncodeToPNG() => m_Data ?? new byte[0];
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetColor(string n, Color c) => m_Props[n] = c;
        public Color GetColor(string n) => m_Props.TryGetValue(n, out var v) && v is Color c ? c : Color.white;
        public void SetFloat(string n, float f) => m_Props[n] = f;
        public float GetFloat(string n) => m_Props.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetTexture(string n, Texture t) => m_Props[n] = t;
        public Texture GetTexture(string n) => m_Props.TryGetValue(n, out var v) ? v as Texture : null;
    }

    public class Font : Object { }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    /// <summary>Text (and raw bytes) of a resource file.</summary>
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
        public string text
        {
            get
            {
                var t = Encoding.UTF8.GetString(m_Bytes);
                return t.Length > 0 && t[0] == '\uFEFF' ? t.Substring(1) : t;
            }
        }
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    /// <summary>
    /// A bundle is a folder of prefab views in the Resources format (see Resources.cs). Its asset
    /// names are the files' paths inside the folder, in lower case and without ".json"
    /// ("specialofferdialog.prefab"); LoadAsset takes such a name and loads the file as Resources does.
    /// </summary>
    public class AssetBundle : Object
    {
        string m_Folder;

        /// <summary>The bundle in the folder at this path; null (with an error) when there is none.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
            {
                Debug.LogError("AssetBundle: no bundle at " + path);
                return null;
            }
            return new AssetBundle { m_Folder = path, name = Path.GetFileName(path) };
        }

        string[] Files() => Directory.GetFiles(m_Folder, "*.json", SearchOption.AllDirectories);
        string AssetName(string file) => Path.ChangeExtension(Path.GetRelativePath(m_Folder, file), null).Replace('\\', '/').ToLowerInvariant();

        public string[] GetAllAssetNames() => Files().Select(AssetName).ToArray();
        public string[] GetAllScenePaths() => new string[0];

        public T LoadAsset<T>(string name) where T : Object
        {
            string file = Files().FirstOrDefault(f => AssetName(f) == name.ToLowerInvariant());
            return file == null ? null : Resources.LoadPrefabFile(file) as T;
        }
    }

    public class Renderer : Component
    {
        Material m_Shared;
        [NonSerialized] Material m_Instance;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get => m_Shared; set { m_Shared = value; m_Instance = null; } }
        /// <summary>Like Unity: the first read makes a copy of the shared material for this renderer.</summary>
        public Material material
        {
            get
            {
                if (m_Instance == null) m_Instance = m_Shared != null ? new Material(m_Shared) { name = m_Shared.name + " (Instance)" } : new Material((Shader)null);
                return m_Instance;
            }
            set { m_Shared = value; m_Instance = value; }
        }
        public Material[] materials { get => new[] { material }; set { material = value != null && value.Length > 0 ? value[0] : null; } }
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Keeps play state and module values; emits nothing.</summary>
    public class ParticleSystem : Component
    {
        internal bool m_Playing;
        internal Color m_StartColor = Color.white;
        internal Color m_TrailColor = Color.white;
        internal float m_Duration = 1f;
        internal bool m_Loop = true, m_PlayOnAwake = true;

        public bool isPlaying => m_Playing;
        public bool isPaused { get; private set; }
        public float time { get; set; }

        void Awake() { if (m_PlayOnAwake) m_Playing = true; }

        public void Play() => Play(true);
        public void Play(bool withChildren) { m_Playing = true; isPaused = false; if (withChildren) ForChildren(p => p.Play(false)); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { m_Playing = false; if (withChildren) ForChildren(p => p.Stop(false)); }
        public void Pause() { isPaused = true; m_Playing = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }

        void ForChildren(Action<ParticleSystem> a)
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (!ReferenceEquals(p, this)) a(p);
        }

        public MainModule main => new MainModule(this);
        public TrailModule trails => new TrailModule(this);

        public struct MainModule
        {
            readonly ParticleSystem m_Owner;
            internal MainModule(ParticleSystem owner) { m_Owner = owner; }
            public MinMaxGradient startColor { get => new MinMaxGradient(m_Owner.m_StartColor); set => m_Owner.m_StartColor = value.color; }
            public float duration { get => m_Owner.m_Duration; set => m_Owner.m_Duration = value; }
            public bool loop { get => m_Owner.m_Loop; set => m_Owner.m_Loop = value; }
            public bool playOnAwake { get => m_Owner.m_PlayOnAwake; set => m_Owner.m_PlayOnAwake = value; }
        }

        public struct TrailModule
        {
            readonly ParticleSystem m_Owner;
            internal TrailModule(ParticleSystem owner) { m_Owner = owner; }
            public MinMaxGradient colorOverTrail { get => new MinMaxGradient(m_Owner.m_TrailColor); set => m_Owner.m_TrailColor = value.color; }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Canvas rootCanvas
        {
            get
            {
                Canvas top = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) top = c; }
                return top;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
        public Color color { get; private set; } = Color.white;
        public void SetColor(Color c) { color = c; }
        public Color GetColor() => color;
        public void SetAlpha(float a) { var c = color; c.a = a; color = c; }
        public float GetAlpha() => color.a;
    }

    /// <summary>Plays nothing; keeps clip, volume and playing state.</summary>
    public sealed class AudioSource : Behaviour
    {
        float m_StartedAt = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying => m_StartedAt >= 0 && (loop || clip == null || Time.unscaledTime - m_StartedAt < clip.length);
        public void Play() { m_StartedAt = Time.unscaledTime; }
        public void Play(ulong delay) => Play();
        public void Stop() { m_StartedAt = -1; }
        public void Pause() { m_StartedAt = -1; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
