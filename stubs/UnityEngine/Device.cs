// Stand-in for the Unity engine: resources, player prefs, the device (network, store, speaker, log) and the plain
// components whose state the game only reads and writes (camera, canvas, renderers, animator, particles).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture : Object { }
    public class Material : Object { }
    public class AudioClip : Object { }

    public class Sprite : Object
    {
        public Rect rect;
    }

    public static class Resources
    {
        static string Folder(string path) { return Path.Combine(AppContext.BaseDirectory, "Resources", path); }

        /// <summary>Reads the file of that name, whatever its extension.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Directory.GetFiles(Path.GetDirectoryName(Folder(path)), Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) } as T;
        }

        /// <summary>A sprite for each PNG image of the folder, by file name, its rect the image's size.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Directory.GetFiles(Folder(path), "*.png").OrderBy(f => f, StringComparer.Ordinal).Select(f =>
            {
                byte[] b = File.ReadAllBytes(f);
                int w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return new Sprite { name = Path.GetFileNameWithoutExtension(f), rect = new Rect(0f, 0f, w, h) } as T;
            }).ToArray();
        }
    }

    /// <summary>Kept in a JSON file: playerprefs.json in the working folder, or the file PLAYERPREFS_FILE names.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values = new Dictionary<string, string>();
        static string File => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";

        static PlayerPrefs() { Load(); }

        internal static void Load()
        {
            s_values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
        }

        public static string GetString(string key, string defaultValue) { return s_values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { s_values[key] = value; }
        public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(s_values)); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>No store app here: the address is printed.</summary>
        public static void OpenURL(string url) { Console.Error.WriteLine("open " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    /// <summary>No speaker: a played clip's name is printed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public void Play() { Console.Error.WriteLine("sound " + clip?.name); }
        public void Stop() { }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public void SetTrigger(string name) { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class Renderer : Behaviour { }

    public class SpriteRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public Color startColor, endColor;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor, endColor;
        Vector3[] m_positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
    }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectOfType<Camera>();

        /// <summary>Screen point (x, y) is world (x - 360, y - 640); the ray looks into the screen.</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray { origin = new Vector3(p.x - Screen.width / 2, p.y - Screen.height / 2, -10f), direction = new Vector3(0f, 0f, 1f) };
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 world = screenPoint - new Vector2(Screen.width / 2, Screen.height / 2), s = rect.lossyScale;
            Vector2 d = world - (Vector2)rect.position;
            localPoint = new Vector2(d.x / s.x, d.y / s.y);
            return true;
        }
    }
}
