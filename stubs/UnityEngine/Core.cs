// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and the frame loop
// that calls the scripts. A plain host, not Unity: the program (the example or a test) creates the
// objects and calls StandIn.Frame, as a Unity scene and player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";
        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>
        /// Only GameObjects and components can be cloned here, and anything else throws
        /// ArgumentException; Unity can instantiate any Object, such as a material.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)StandIn.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)StandIn.Clone(original, parent);
        public static void Destroy(Object obj) => StandIn.Destroy(obj, false);
        public static void DestroyImmediate(Object obj) => StandIn.Destroy(obj, true);
        /// <summary>
        /// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => StandIn.Destroy(obj, true);
        /// <summary>
        /// Does nothing here; Unity moves the object into a scene that survives scene loads. Here
        /// only StandIn.Reset removes objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        /// <summary>
        /// Searches inactive GameObjects too, unlike Unity's FindObjectOfType, which skips them.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object =>
            StandIn.SceneObjects().SelectMany(g => g.m_Components).OfType<T>().FirstOrDefault(c => c);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public enum Space { World, Self }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true;
        internal bool m_IsAsset;
        /// <summary>
        /// Any string is accepted here, while Unity throws for a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_IsAsset = StandIn.s_LoadingAssets;
            m_Transform = new Transform();
            Attach(m_Transform);
            StandIn.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        internal void Attach(Component c) { c.m_GameObject = this; m_Components.Add(c); }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            m_Active = value;
            StandIn.AwakeTree(this);
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault(c => (c as Object));
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t)
            {
                t.CopyFrom(m_Transform);
                m_Components[m_Components.IndexOf(m_Transform)] = t;
                t.m_GameObject = this;
                m_Transform.m_Destroyed = true;
                m_Transform = t;
                return t;
            }
            Attach(c);
            // Only Awake is run in this stub, and OnEnable and OnDisable are never called anywhere
            // in it. Unity calls OnEnable after Awake and again on each enable or activation.
            if (c is Behaviour b) StandIn.TryAwake(b);
            return c;
        }

        /// <summary>
        /// A message that no component answers is dropped silently here; Unity logs an error by
        /// default.
        /// </summary>
        public void SendMessage(string methodName, object value = null) => StandIn.SendMessage(this, methodName, value);
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public void SendMessage(string methodName, object value = null) => m_GameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool m_Awoken, m_Started;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => StandIn.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => StandIn.Invoke(this, methodName, time);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal virtual void CopyFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition; m_LocalRotation = t.m_LocalRotation; m_LocalScale = t.m_LocalScale;
            m_Parent = t.m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(t)] = this;
            m_Children.AddRange(t.m_Children);
            foreach (var c in m_Children) c.m_Parent = this;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => rotation * Vector3.Scale(lossyScale, p) + position;
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            StandIn.AwakeTree(gameObject);
        }

        public int childCount => m_Children.Count;
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.m_Children.FirstOrDefault(c => c && c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.World ? translation : rotation * translation;
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Equal to localPosition in this stub; in Unity it is measured from the anchors and
        /// depends on the pivot.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }

    public class YieldInstruction { }
    public class CustomYieldInstruction : YieldInstruction { public virtual bool keepWaiting => false; }
    /// <summary>
    /// The base class reports done at once here; Unity's operations finish over later frames.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public virtual bool isDone => true; }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ReadyTime;
        internal int m_ReadyFrame;
        internal bool m_Done;
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static int frameCount;
    }

    public enum LogType { Error, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, type);
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        // Where Unity has fixed folders, the host sets these before the scripts run.
        public static string persistentDataPath = "";
        public static string streamingAssetsPath = "";
        public static string dataPath = "";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The stack trace is always empty here, while Unity passes the real one.
        /// </summary>
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        /// <summary>
        /// Only logs the URL here; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();
        /// <summary>
        /// Kept in memory only and wiped by StandIn.Reset; Unity saves the values so they survive
        /// restarts.
        /// </summary>
        public static void SetString(string key, string value) => s_Values[key] = value;
        public static string GetString(string key) => s_Values.TryGetValue(key, out var v) ? v : "";
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Derived from the machine name here, so machines with the same name share an id; Unity
        /// takes the id from the device.
        /// </summary>
        public static string deviceUniqueIdentifier =>
            new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToString("N");
    }

    public static class Resources
    {
        // A TextAsset from the Resources folder under Application.dataPath, by name without extension.
        public static Object Load(string path)
        {
            // Loads only text, read from disk on each call from the first file with that name and
            // any extension; Unity loads assets of any type built into the player.
            string dir = System.IO.Path.Combine(Application.dataPath, "Resources");
            string file = System.IO.Directory.Exists(dir) ? System.IO.Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(System.IO.File.ReadAllText(file)) { name = path };
        }
    }

    public struct Touch { public int fingerId; public Vector2 position; }

    public static class Input
    {
        // Pointer state the host sets for the frame.
        public static List<Touch> touches = new List<Touch>();
        public static HashSet<int> mouseButtonsDown = new HashSet<int>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButtonDown(int button) => mouseButtonsDown.Contains(button);
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    /// <summary>
    /// The host's side of the engine: the scene, the frame loop, coroutines, Invoke, Destroy and
    /// SendMessage. An exception in a script is logged and the frame goes on, as in Unity.
    /// </summary>
    public static class StandIn
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        [ThreadStatic] internal static bool s_LoadingAssets;
        static bool s_EndOfFramePhase;
        internal static event Action<float> frameHooks;

        internal static void Register(GameObject go) { if (!go.m_IsAsset) s_Objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() => s_Objects.Where(g => g).ToList();

        /// <summary>Clears the scene, coroutines, timers and time, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToList()) if (go) Destroy(go, true);
            s_Objects.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_ToDestroy.Clear();
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Input.touches.Clear(); Input.mouseButtonsDown.Clear();
            PlayerPrefs.s_Values.Clear();
            frameHooks?.Invoke(-1);
        }

        /// <summary>Runs one frame of dt seconds: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame(float dt = 1f / 60)
        {
            Time.frameCount++;
            Time.time += dt;
            Time.deltaTime = dt;
            s_EndOfFramePhase = false;
            var live = Behaviours();
            foreach (var b in live) if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled) { b.m_Started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once per frame here, whatever dt is; Unity runs it at a
            // fixed timestep, zero or more times per frame.
            foreach (var name in new[] { "FixedUpdate", "Update" })
                foreach (var b in live) if (b.m_Started && b.isActiveAndEnabled) Call(b, name);
            foreach (var inv in s_Invokes.Where(i => i.time <= Time.time).ToList())
            {
                s_Invokes.Remove(inv);
                if (inv.owner) Call(inv.owner, inv.method);
            }
            foreach (var c in s_Coroutines.ToList()) if (!(c.m_Wait is WaitForEndOfFrame) && Ready(c)) Step(c);
            foreach (var b in live) if (b.m_Started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            frameHooks?.Invoke(dt);
            s_EndOfFramePhase = true;
            foreach (var c in s_Coroutines.ToList()) if (c.m_Wait is WaitForEndOfFrame && Ready(c)) Step(c);
            foreach (var o in s_ToDestroy.ToList()) Destroy(o, true);
            s_ToDestroy.Clear();
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        /// <summary>Runs frames until the condition holds, letting background transfers go on; false after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600, float dt = 1f / 60)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(dt);
                System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>Tells every live script that the application was paused or resumed.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in Behaviours()) Call(b, "OnApplicationPause", paused);
        }

        static List<Behaviour> Behaviours() => s_Objects.Where(g => g && !g.m_IsAsset).SelectMany(g => g.m_Components.OfType<Behaviour>()).ToList();

        internal static void TryAwake(Behaviour b)
        {
            if (b.m_Awoken || b.m_Destroyed || b.gameObject.m_IsAsset || !b.gameObject.activeInHierarchy) return;
            b.m_Awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy || go.m_IsAsset) return;
            foreach (var b in go.m_Components.OfType<Behaviour>().ToList()) TryAwake(b);
            foreach (var child in go.transform.m_Children.ToList()) AwakeTree(child.gameObject);
        }

        static MethodInfo Find(Type type, string method)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, method), out var m)) return m;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                return s_Methods[(type, method)] = m;
            }
        }

        internal static void Call(Component target, string method, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), method);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void SendMessage(GameObject go, string method, object value)
        {
            foreach (var c in go.m_Components.ToList()) if (c is Behaviour b && b.isActiveAndEnabled) Call(c, method, value);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => s_Invokes.Add((owner, method, Time.time + delay));

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            if (c.m_Done) return false;
            // A coroutine stops here only when its owner is destroyed; Unity also stops it when
            // the owner's GameObject is deactivated.
            if (!c.m_Owner) { c.m_Done = true; return false; }
            switch (c.m_Wait)
            {
                case WaitForSeconds _: return Time.time >= c.m_ReadyTime;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.m_Done;
                default: return Time.frameCount >= c.m_ReadyFrame;
            }
        }

        static void Step(Coroutine c)
        {
            while (c.m_Stack.Count > 0)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (!moved) { c.m_Stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = current;
                if (current is WaitForSeconds w) c.m_ReadyTime = Time.time + w.m_Seconds;
                c.m_ReadyFrame = current is WaitForEndOfFrame && !s_EndOfFramePhase ? Time.frameCount : Time.frameCount + 1;
                return;
            }
            c.m_Done = true;
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (!obj) return;
            if (!immediate) { s_ToDestroy.Add(obj); return; }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToList()) Destroy(child.gameObject, true);
                foreach (var c in go.m_Components.ToList()) DestroyComponent(c);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
                s_Objects.Remove(go);
            }
            else if (obj is Transform t) Destroy(t.gameObject, true);
            else if (obj is Component comp) { DestroyComponent(comp); comp.gameObject.m_Components.Remove(comp); }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && b.m_Awoken) Call(b, "OnDestroy");
            c.m_Destroyed = true;
        }

        // Instantiate: copies the hierarchy and its components; references inside it point at the copies.
        internal static Object Clone(Object original, Transform parent)
        {
            if (!(original is GameObject) && !(original is Component))
                throw new ArgumentException("The stand-in clones GameObjects and components only: " + original);
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool loading = s_LoadingAssets;
            s_LoadingAssets = false;
            GameObject copy;
            try { copy = CloneTree(source, map); }
            finally { s_LoadingAssets = loading; }
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            AwakeTree(copy);
            return map[original] as Object;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { tag = src.tag };
            dst.m_Active = src.m_Active;
            if (src.transform is RectTransform) dst.AddComponent<RectTransform>();
            Transform st = src.transform, dt = dst.transform;
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform rs) ((RectTransform)dt).sizeDelta = rs.sizeDelta;
            map[src] = dst; map[st] = dt;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(n);
                map[c] = n;
            }
            foreach (var child in st.m_Children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = dt;
                dt.m_Children.Add(cc.transform);
            }
            return dst;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Copies private fields that lack SerializeField too, skipping only
                    // NonSerialized ones; Unity's Instantiate copies serialized fields only.
                    if (f.IsNotSerialized || t == typeof(Behaviour) && f.Name != "enabled") continue;
                    object v = f.GetValue(from);
                    if (Copyable(f.FieldType, v)) f.SetValue(to, Remap(v, map));
                }
        }

        static bool Copyable(Type type, object v) =>
            v == null ? typeof(Object).IsAssignableFrom(type) :
            type.IsValueType || v is string || v is Object || v is Array || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) ||
            type.IsSerializable && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type);

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Instances of serializable classes end up shared by the original and the copy here;
            // Unity gives the copy its own instance.
            return v;
        }
    }
}
