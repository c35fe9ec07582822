// Stand-in for Unity's assets, audio, physics and rendering (UnityEngine): AssetBundle in this
// stand-in's own plain text format, placeholder art and sound, AudioSource timing, box raycasts.
// Not Unity: a plain host that lets the scripts run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
        /// <summary>
        /// Re-encodes the text as UTF-8 in this stub; Unity returns the file's raw bytes, so binary
        /// content does not round-trip here.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_Text);
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>
        /// The pivot and pixelsPerUnit are dropped in this stub; Unity's Sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader here, even for an unknown name; Unity returns null when no
        /// shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// One material with no shader, held in a plain field; Unity's Renderer.material hands out
        /// a copy for each renderer on first access.
        /// </summary>
        public Material material = new Material(null);
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>A device stand-in: keeps its settings and plays for the clip's length in game time.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float spatialBlend;
        bool m_Playing, m_Paused;
        float m_Start, m_PausedAt;

        public bool isPlaying => m_Playing && !m_Paused && clip != null && (loop || Time.time - m_Start < clip.length);
        /// <summary>
        /// No sound is produced here. Play only records the start time, and with no clip the source
        /// stays stopped.
        /// </summary>
        public void Play() { m_Playing = clip != null; m_Paused = false; m_Start = Time.time; }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { if (isPlaying) { m_Paused = true; m_PausedAt = Time.time; } }
        public void UnPause() { if (m_Paused) { m_Paused = false; m_Start += Time.time - m_PausedAt; } }
    }

    public class Camera : Behaviour
    {
        public float aspect = 16f / 9;
        public static Camera main => FindMain();
        static Camera FindMain() => StandIn.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public static class Physics
    {
        /// <summary>Casts against the axis-aligned boxes of the active box colliders and reports the nearest hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            // Only box colliders count here, and they are treated as axis-aligned boxes that
            // ignore rotation. A ray starting inside a box hits it at distance 0. Unity checks
            // every collider type, honours rotation and misses colliders that contain the origin.
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float best = float.MaxValue;
            foreach (var box in StandIn.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<BoxCollider>()))
            {
                if (!box.enabled) continue;
                Vector3 c = box.transform.position + box.center, half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
                float tmin = 0, tmax = maxDistance;
                bool hit = true;
                for (int i = 0; i < 3 && hit; i++)
                {
                    float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z, d = i == 0 ? direction.x : i == 1 ? direction.y : direction.z;
                    float lo = (i == 0 ? c.x - half.x : i == 1 ? c.y - half.y : c.z - half.z), hi = lo + 2 * (i == 0 ? half.x : i == 1 ? half.y : half.z);
                    if (Math.Abs(d) < 1e-8f) { hit = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
                    hit = tmin <= tmax;
                }
                if (hit && tmin < best)
                {
                    best = tmin;
                    hitInfo = new RaycastHit { point = origin + direction * tmin, distance = tmin, collider = box };
                }
            }
            return best < float.MaxValue;
        }
    }

    /// <summary>
    /// An asset bundle in the stand-in's plain text format, for example:
    /// &lt;AssetBundle&gt;
    ///   &lt;TextAsset name="hero.json"&gt;{...}&lt;/TextAsset&gt;
    ///   &lt;AudioClip name="bgm1" length="2.5"/&gt;
    ///   &lt;Texture2D name="hero.png" width="64" height="64"/&gt;
    ///   &lt;GameObject name="window" active="true"&gt;
    ///     &lt;Component type="Button" interactable="false"/&gt;
    ///     &lt;Component type="MyScript" m_Slider="Panel/Slider"/&gt;  (a reference is a path from the root, "." the root)
    ///     &lt;GameObject name="Panel"&gt;...&lt;/GameObject&gt;
    ///   &lt;/GameObject&gt;
    /// &lt;/AssetBundle&gt;
    /// </summary>
    public class AssetBundle : Object
    {
        readonly List<Object> m_Assets = new List<Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>
        /// Reads this stub's XML text rather than Unity's binary bundle format; data that is not
        /// XML logs an error and gives null.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var doc = new XmlDocument();
            try { doc.LoadXml(System.Text.Encoding.UTF8.GetString(binary ?? new byte[0])); }
            catch (XmlException) { Debug.LogError("AssetBundle: the data is not a bundle"); return null; }
            var bundle = new AssetBundle();
            StandIn.s_LoadingAssets = true;
            try
            {
                foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
                    bundle.m_Assets.Add(ReadAsset(e));
            }
            finally { StandIn.s_LoadingAssets = false; }
            return bundle;
        }

        static Object ReadAsset(XmlElement e)
        {
            string name = e.GetAttribute("name");
            switch (e.Name)
            {
                case "TextAsset": return new TextAsset(e.InnerText) { name = name };
                case "AudioClip": return new AudioClip { name = name, length = Number(e, "length") };
                case "Texture2D": return new Texture2D((int)Number(e, "width"), (int)Number(e, "height")) { name = name };
                case "GameObject":
                    var links = new List<(Component, XmlAttribute)>();
                    GameObject root = ReadObject(e, links);
                    foreach (var (c, a) in links) SetField(c, a, root);
                    return root;
                default: throw new FormatException("AssetBundle: unknown asset " + e.Name);
            }
        }

        static float Number(XmlElement e, string attr) => float.Parse(e.GetAttribute(attr), CultureInfo.InvariantCulture);

        static GameObject ReadObject(XmlElement e, List<(Component, XmlAttribute)> links)
        {
            var go = new GameObject(e.GetAttribute("name"));
            go.m_Active = e.GetAttribute("active") != "false";
            foreach (XmlElement child in e.ChildNodes.OfType<XmlElement>())
            {
                if (child.Name == "GameObject") ReadObject(child, links).transform.SetParent(go.transform, false);
                else if (child.Name == "Component")
                {
                    var c = go.AddComponent(FindType(child.GetAttribute("type")));
                    foreach (XmlAttribute a in child.Attributes) if (a.Name != "type") links.Add((c, a));
                }
            }
            return go;
        }

        static Type FindType(string name)
        {
            lock (s_Types)
            {
                if (!s_Types.TryGetValue(name, out var t))
                    s_Types[name] = t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes)
                        .FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                return t ?? throw new FormatException("AssetBundle: unknown component " + name);
            }
        }

        static IEnumerable<Type> SafeTypes(System.Reflection.Assembly a)
        {
            try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        static void SetField(Component c, XmlAttribute a, GameObject root)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            var field = c.GetType().GetField(a.Name, flags);
            var prop = field == null ? c.GetType().GetProperty(a.Name, flags) : null;
            Type type = field?.FieldType ?? prop?.PropertyType ?? throw new FormatException("AssetBundle: no member " + a.Name + " on " + c.GetType().Name);
            object value;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Transform t = a.Value == "." ? root.transform : root.transform.Find(a.Value);
                if (t == null) throw new FormatException("AssetBundle: no child " + a.Value);
                value = type == typeof(GameObject) ? t.gameObject : (object)t.GetComponent(type);
            }
            else value = Convert.ChangeType(a.Value, type, CultureInfo.InvariantCulture);
            if (field != null) field.SetValue(c, value); else prop.SetValue(c, value);
        }

        public Object LoadAsset(string name) => m_Assets.FirstOrDefault(a => a.name == name);
        public Object LoadAsset(string name, Type type) => m_Assets.FirstOrDefault(a => a.name == name && type.IsInstanceOfType(a));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in m_Assets) a.m_Destroyed = true;
            m_Destroyed = true;
        }
    }
}
