// Stand-in for the Unity engine's services and devices (UnityEngine): prefs, application, screen, JSON, resources,
// log and GUI labels, cameras and renderers, particles and audio. Unity is not rebuilt here; this plain stand-in lets the scripts run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        // Kept in a plain file in the persistent data folder, written on each change.
        static Dictionary<string, object> Values
        {
            get
            {
                if (loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values.Clear();
                if (File.Exists(FilePath))
                    foreach (string[] line in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(l => l.Length == 3))
                        values[line[1]] = line[0] == "i" ? int.Parse(line[2], CultureInfo.InvariantCulture) : (object)float.Parse(line[2], CultureInfo.InvariantCulture);
                return values;
            }
        }

        static void Save() => File.WriteAllLines(FilePath, Values.Select(p =>
            (p.Value is int ? "i\t" : "f\t") + p.Key + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static float GetFloat(string key) => Values.TryGetValue(key, out object v) && v is float f ? f : 0;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public enum SystemLanguage { English, German, French, Spanish, Portuguese, Italian, Unknown }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Unity builds this folder from the platform and the company and product names.
                // This stub reads an environment variable first and otherwise uses a folder under
                // local application data.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ZombieCarGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// A language outside this short enum gives Unknown here, whereas Unity's SystemLanguage
        /// names many more languages.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.Unknown;

        /// <summary>
        /// Prints the address instead of opening it, as Unity would.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open " + url);

        public static void Quit() => Engine.quit = true;
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceName => Environment.GetEnvironmentVariable("UNITY_GRAPHICS_DEVICE_NAME") ?? string.Empty;
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight;

        /// <summary>
        /// The fullscreen argument is ignored here, and the values are set at once.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// With IncludeFields this writes public properties as well as public fields, unlike Unity,
        /// which writes only serializable fields and never properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json)
        {
            try { return JsonSerializer.Deserialize<T>(json, options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    public static class Resources
    {
        // Files of src/Assets/Resources, shipped beside the build output.
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = path, bytes = File.ReadAllBytes(file) };
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public enum TextAnchor { UpperLeft }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        // The labels of the last frame, so a run can read them.
        public static List<string> labels = new List<string>();
        /// <summary>
        /// Draws nothing here. It only records the text, whereas Unity draws the label on screen.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
    }

    // A device: there is no Java VM here, so constructing one throws, as off Android.
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className) => throw new InvalidOperationException("no Java VM: not on Android");
        public T Call<T>(string method, params object[] args) => default;
        public T CallStatic<T>(string method, params object[] args) => default;
        public T GetStatic<T>(string field) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
        [NonSerialized] internal bool visible;
    }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1f;
        public Vector3[] positions = new Vector3[2];

        public void SetPositions(Vector3[] points) => positions = (Vector3[])points.Clone();
        public void SetPosition(int index, Vector3 point) => positions[index] = point;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        /// <summary>
        /// Ignores the camera's rotation, which Unity takes into account.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position +
            new Vector3((p.x / Screen.width * 2 - 1) * HalfWidth, (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);

        bool Sees(Vector3 p) => Math.Abs(p.x - transform.position.x) <= HalfWidth && Math.Abs(p.y - transform.position.y) <= orthographicSize;

        // OnBecameVisible / OnBecameInvisible when an enabled MeshRenderer enters or leaves the view of a camera.
        internal static void SendVisibility()
        {
            var live = Engine.objects.Where(o => o.activeInHierarchy).ToList();
            var cameras = live.SelectMany(o => o.components.OfType<Camera>()).Where(c => c.enabled && c.orthographic).ToList();
            foreach (GameObject go in Engine.objects.Where(o => !o.activeInHierarchy))
                go.components.OfType<MeshRenderer>().ToList().ForEach(r => r.visible = false);
            foreach (MeshRenderer r in live.SelectMany(o => o.components.OfType<MeshRenderer>()).ToList())
            {
                bool visible = r.enabled && cameras.Any(c => c.Sees(r.transform.position));
                if (visible == r.visible) continue;
                r.visible = visible;
                Engine.SendTo(r.gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible", null);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Does nothing here, whereas Unity removes all live particles.
        /// </summary>
        public void Clear() { }
    }

    public class AudioClip : Object { }

    // A device: plain, it keeps what played.
    public class AudioSource : Behaviour
    {
        public bool isPlaying;
        public float pitch = 1f;
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// The volume is ignored, and the clip is only recorded.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volume = 1f) => played.Add(clip);
    }
}
