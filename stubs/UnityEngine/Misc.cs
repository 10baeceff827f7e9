// Stand-in for the Unity engine's services and simple components: Time, Input, Screen, Debug, Application,
// PlayerPrefs, Resources, Camera, renderers, Sprite/Texture2D/Material, audio, particles, Animator,
// 2D colliders, plus UnityEngine.Analytics and UnityEngine.Advertisements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Every frame lasts exactly 1/60 s here, whereas Unity measures the real frame time.
        /// </summary>
        public static float deltaTime => 1f / 60;
        /// <summary>
        /// Unity's default fixed timestep is 0.02 s; here it equals the frame step.
        /// </summary>
        public static float fixedDeltaTime => 1f / 60;
    }

    public static class Input
    {
        internal static Vector3 pos;
        internal static bool next, held, down, up;
        public static Vector3 mousePosition => pos;
        /// <summary>
        /// Only the left button (0) is ever reported pressed; any other button gives false, unlike
        /// Unity, which tracks each button.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 720 by 1280 screen, not the real display size as in Unity.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class Application
    {
        internal static string dataPath;
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    // Unlike Unity's per-platform location, the folder comes from the
                    // PERSISTENT_DATA_PATH variable or defaults to "data" under the working
                    // directory.
                    dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "data");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        /// <summary>
        /// Only logs the address; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Console.Error.WriteLine("open url: " + url);
        /// <summary>
        /// Only logs the name; no image file is written, unlike Unity.
        /// </summary>
        public static void CaptureScreenshot(string filename) => Console.Error.WriteLine("screenshot: " + filename);
    }

    // Kept as "key<TAB>type:value" lines in PlayerPrefs.txt under persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) prefs[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return prefs;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static void Save() => File.WriteAllLines(FilePath, Prefs.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        static void Set(string key, string typed) { Prefs[key] = typed; Save(); }
        static string Get(string key, char type) => Prefs.TryGetValue(key, out var v) && v[0] == type ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + value);
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
    }

    // No Resources folder ships with the game here, so nothing is found.
    public static class Resources
    {
        public static Object Load(string path) => null;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
        // Screen points and world points are the same here.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Material source) { name = source.name; props = new Dictionary<string, object>(source.props); }
        internal Material() { }
        internal override Object CloneAsset() => new Material(this);
        public float GetFloat(string n) => props.TryGetValue(n, out var v) ? (float)v : 0;
        public void SetFloat(string n, float value) => props[n] = value;
        public Color GetColor(string n) => props.TryGetValue(n, out var v) ? (Color)v : Color.white;
        public void SetColor(string n, Color value) => props[n] = value;
        public Vector2 GetTextureOffset(string n) => props.TryGetValue(n + "_ST", out var v) ? (Vector2)v : Vector2.zero;
        public void SetTextureOffset(string n, Vector2 offset) => props[n + "_ST"] = offset;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder, sortingLayerID;
        public Material sharedMaterial = new Material { name = "Default" };
        bool ownMaterial;
        // Like Unity, the first access gives this renderer its own copy of the shared material.
        public Material material
        {
            get { if (!ownMaterial) { sharedMaterial = Instantiate(sharedMaterial); ownMaterial = true; } return sharedMaterial; }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        // Axis-aligned box of size * lossyScale around the offset point; flat in z like Unity's 2D colliders.
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class AudioClip : Object { }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool mute, loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called, whereas Unity clears it when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; Console.Error.WriteLine("sound: " + name); }
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only logs the count; no particles are spawned.
        /// </summary>
        public void Emit(int count) => Console.Error.WriteLine("particles: " + name + " " + count);
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        // Animation events given by the host: (method, time into the clip). The clip restarts when the object is activated.
        internal List<KeyValuePair<string, float>> events = new List<KeyValuePair<string, float>>();
        float clock = -1;

        internal override void Activated() => clock = -1;
        internal void Tick(float dt)
        {
            float prev = clock;
            clock = Math.Max(clock, 0) + dt * speed;
            foreach (var e in events.ToArray())
                if (prev < e.Value && e.Value <= clock) gameObject.SendMessage(e.Key);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        internal override bool NeedsRect => true;
        public RenderMode renderMode;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            string data = eventData == null ? "" : string.Join(",", eventData.Select(p => p.Key + "=" + p.Value));
            Console.Error.WriteLine("analytics: " + customEventName + " {" + data + "}");
            // Always Ok, and the event is only logged, not sent anywhere.
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    // Every ad is ready and is watched to the end; the result arrives on the next frame.
    public static class Advertisement
    {
        public static bool IsReady(string placementId = null) => true;
        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            Console.Error.WriteLine("advertisement: " + placementId);
            if (showOptions?.resultCallback != null) EngineHost.Post(() => showOptions.resultCallback(ShowResult.Finished));
        }
    }
}
