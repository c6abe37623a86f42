// Stand-in for the Unity engine (UnityEngine.dll) and the part of its player that runs scenes:
// plain objects with no rendering, physics or audio output. Engine is the host's side: the example
// and the tests register scene builders, load scenes and step frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy))
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>
        /// Destroys at once, unlike Unity, which waits until after the current update loop.
        /// </summary>
        public static void Destroy(Object obj) { Engine.Destroy(obj); }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable is called, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T found) return found;
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void Invoke(string methodName, float time) { Engine.invokes.Add(Tuple.Create(this, methodName, Time.time + time)); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public enum Space { World, Self }

    public sealed class Transform : Component
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        Vector3 euler;
        /// <summary>
        /// A plain world position: moving a parent does not move its children, unlike Unity.
        /// </summary>
        public Vector3 position;

        public Vector3 eulerAngles
        {
            get { return euler; }
            set { euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }
        public Quaternion rotation { get { return new Quaternion { eulerAngles = euler }; } }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public Transform FindChild(string childName) { return children.FirstOrDefault(c => c.gameObject.name == childName); }

        /// <summary>
        /// Adds the angles to the Euler angles and ignores relativeTo, whereas Unity composes the
        /// rotation in the given space.
        /// </summary>
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { eulerAngles = euler + new Vector3(x, y, z); }

        static float Wrap(float angle) { angle %= 360; return angle < 0 ? angle + 360 : angle; }
    }

    /// <summary>
    /// Holds only Euler angles, with none of Unity's x, y, z and w components or quaternion math.
    /// </summary>
    public struct Quaternion { public Vector3 eulerAngles; }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static float Distance(Vector3 a, Vector3 b) { Vector3 d = a - b; return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp(t, 0, 1); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z); }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Sign(float f) { return f >= 0 ? 1 : -1; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = ((b - a) % 360 + 360) % 360;
            if (delta > 180) delta -= 360;
            return a + delta * Clamp(t, 0, 1);
        }
    }

    public static class Time
    {
        /// <summary>The player's fixed frame step, so runs repeat exactly.</summary>
        public const float frameStep = 1 / 60f;
        public static float timeScale = 1;
        public static float time;
        public static float deltaTime { get { return frameStep * timeScale; } }
        public static float unscaledDeltaTime { get { return frameStep; } }
    }

    public enum KeyCode { None, Escape, Return, Space, Backspace }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Input state; the host sets the held keys and touches.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        public static readonly List<Touch> touches = new List<Touch>();
        public static bool GetKey(KeyCode key) { return heldKeys.Contains(key); }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes that the host may set, unlike Unity, which reports the actual screen.
        /// </summary>
        public static int width = 960, height = 640;
    }

    /// <summary>Kept in a file (PLAYERPREFS_FILE, else playerprefs.txt) so progress survives a restart.</summary>
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { int v; return Values.TryGetValue(key, out v) ? v : defaultValue; }

        /// <summary>
        /// Only ints are kept, and each SetInt rewrites the file at once, whereas Unity also keeps
        /// floats and strings and writes on Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>Host call: forgets every value, for a fresh install.</summary>
        public static void DeleteAll() { values = new Dictionary<string, int>(); File.Delete(path); }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>Finds Resources/NAME.EXT beside the program, NAME being the path asked for.</summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == path) : null;
            // Every file found comes back as a TextAsset, whatever its kind, unlike Unity, which
            // gives the asset's own type.
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
    }

    public static class Application
    {
        /// <summary>The last URL the game asked the device to open.</summary>
        public static string openedURL;

        /// <summary>
        /// The scene is built all at once at the end of the next Step, not in the background as in
        /// Unity; a second call before then replaces the first.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            Engine.pendingLoad = Tuple.Create(levelName, new AsyncOperation());
            return Engine.pendingLoad.Item2;
        }

        public static void OpenURL(string url)
        {
            // Records the URL and logs it; nothing is opened, unlike Unity.
            openedURL = url;
            Debug.Log("OpenURL " + url);
        }
    }

    public class AsyncOperation
    {
        public bool isDone;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    /// <summary>A real HTTP GET, through the proxy named by http_proxy. It completes before the
    /// constructor returns, so runs repeat exactly.</summary>
    public sealed class WWW
    {
        static HttpClient client;
        public readonly string url;
        public string text = "", error;
        public byte[] bytes = new byte[0];
        public bool isDone = true;

        public WWW(string url)
        {
            this.url = url;
            if (client == null)
            {
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                HttpClientHandler handler = new HttpClientHandler { UseProxy = proxy != null, Proxy = proxy == null ? null : new WebProxy(proxy) };
                client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
            }
            try
            {
                HttpResponseMessage response = client.GetAsync(url).Result;
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                text = System.Text.Encoding.UTF8.GetString(bytes);
                if (!response.IsSuccessStatusCode) error = ((int)response.StatusCode).ToString();
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
                Debug.LogError("WWW " + url + ": " + error);
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
    }

    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture2D : Object
    {
        public int width, height;
        public TextureFormat format;

        /// <summary>
        /// The mipmap argument is ignored and no pixel data is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        /// <summary>Takes the size from a PNG's header; other data leaves the texture as it is.</summary>
        public bool LoadImage(byte[] data)
        {
            // JPEG data returns false here, though Unity's LoadImage decodes JPEG too.
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            format = TextureFormat.RGBA32;
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;
        /// <summary>
        /// Only sets the flag: nothing is heard, and the stub never clears it, as no clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class AudioListener : Behaviour { }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed identifier, the same on every run, unlike Unity's per-device value.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "standin-device"; } }
    }

    /// <summary>The host's side of the player: scenes, the frame loop, coroutines and Invokes.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        internal static Tuple<string, AsyncOperation> pendingLoad;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Component> pendingStart = new List<Component>();
        static List<Component> pendingAwake;
        static int frame;

        public static string loadedScene { get; private set; }
        public static IEnumerable<GameObject> sceneObjects { get { return objects.ToList(); } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>A fresh player: no scene, time at zero and running, no input, no saved values.</summary>
        public static void Reset()
        {
            Clear();
            loadedScene = null;
            pendingLoad = null;
            Time.time = 0;
            Time.timeScale = 1;
            Input.heldKeys.Clear();
            Input.touches.Clear();
            PlayerPrefs.DeleteAll();
        }

        static void Clear()
        {
            foreach (GameObject go in objects.ToList()) Destroy(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingStart.Clear();
        }

        /// <summary>Destroys the old scene's objects, builds the new one and wakes its components.</summary>
        public static void LoadScene(string name)
        {
            Clear();
            pendingAwake = new List<Component>();
            scenes[name]();
            List<Component> woken = pendingAwake;
            pendingAwake = null;
            loadedScene = name;
            Debug.Log("Scene loaded: " + name);
            foreach (Component c in woken) Call(c, "Awake");
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            pendingStart.Add(c);
            if (pendingAwake != null) pendingAwake.Add(c);
            else Call(c, "Awake");
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                for (int i = go.transform.childCount - 1; i >= 0; i--) Destroy(go.transform.GetChild(i).gameObject);
                foreach (Component c in go.components.ToList()) Destroy(c);
                go.transform.parent = null;
                objects.Remove(go);
            }
            else if (obj is Component)
            {
                Call((Component)obj, "OnDestroy");
                ((Component)obj).gameObject.components.Remove((Component)obj);
            }
            obj.destroyed = true;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) StepOne();
        }

        static void StepOne()
        {
            frame++;
            foreach (Component c in pendingStart.ToList())
                if (c.gameObject.activeInHierarchy && ((Behaviour)c).enabled && !c.destroyed)
                {
                    pendingStart.Remove(c);
                    Call(c, "Start");
                }
            foreach (GameObject go in objects.ToList())
                foreach (Component c in go.components.ToList())
                    if (go.activeInHierarchy && !c.destroyed && c is MonoBehaviour && ((Behaviour)c).enabled && !pendingStart.Contains(c))
                        Call(c, "Update");
            // A coroutine stops only when its owner is destroyed; Unity also stops it when the
            // object is deactivated.
            foreach (Coroutine co in coroutines.ToList())
                if (co.owner.destroyed) coroutines.Remove(co);
                else if (Ready(co)) Advance(co);
            foreach (Tuple<MonoBehaviour, string, float> invoke in invokes.ToList())
                if (invoke.Item3 <= Time.time && invokes.Remove(invoke) && !invoke.Item1.destroyed) Call(invoke.Item1, invoke.Item2);
            Time.time += Time.deltaTime;
            if (pendingLoad != null)
            {
                Tuple<string, AsyncOperation> load = pendingLoad;
                pendingLoad = null;
                LoadScene(load.Item1);
                load.Item2.isDone = true;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static bool Ready(Coroutine co)
        {
            if (co.frame >= frame) return false;
            if (co.wait is WaitForSeconds) return Time.time >= co.until;
            if (co.wait is AsyncOperation) return ((AsyncOperation)co.wait).isDone;
            if (co.wait is WWW) return ((WWW)co.wait).isDone;
            if (co.wait is Coroutine) return ((Coroutine)co.wait).done;
            // Any other yield, WaitForEndOfFrame included, resumes on the next frame, whereas
            // Unity resumes WaitForEndOfFrame later in the same frame.
            return true;
        }

        /// <summary>Runs a coroutine to its next yield; an exception ends that coroutine only.</summary>
        static void Advance(Coroutine co)
        {
            try
            {
                if (co.routine.MoveNext())
                {
                    co.wait = co.routine.Current;
                    co.frame = frame;
                    if (co.wait is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)co.wait).seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetBaseException());
            }
            co.done = true;
            coroutines.Remove(co);
        }

        /// <summary>Calls a message method (Awake, Start, Update, an Invoke) by name, as the player does.</summary>
        static void Call(Component c, string method)
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }
}
