// Stands in for the Unity engine: time, input, Debug, Application, Resources and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Members here number from zero in this order, unlike Unity's KeyCode, whose values follow
    /// character codes (Space is 32), so int casts differ.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, LeftControl,
        Mouse0, Mouse1, Mouse2,
    }

    public static partial class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly Dictionary<string, int> downFrame = new Dictionary<string, int>(), upFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static bool Down(string k) { return downFrame.TryGetValue(k, out var f) && f == Time.frameCount; }
        static bool Up(string k) { return upFrame.TryGetValue(k, out var f) && f == Time.frameCount; }

        public static bool GetKey(KeyCode key) { return held.Contains(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return Down(key.ToString()); }
        public static bool GetKeyUp(KeyCode key) { return Up(key.ToString()); }
        /// <summary>
        /// A button or axis name never set reads false or 0 here, where Unity throws an
        /// ArgumentException for a name missing from its input settings.
        /// </summary>
        public static bool GetButton(string name) { return held.Contains("button:" + name); }
        public static float GetAxis(string name) { return axes.TryGetValue(name, out var v) ? v : 0f; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    public static class Application
    {
        /// <summary>The program's own folder, where the build copies the Resources folders.</summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    public static class Resources
    {
        /// <summary>Finds path.* under any Resources folder below Application.dataPath, as a TextAsset.</summary>
        public static Object Load(string path, Type type = null)
        {
            foreach (var dir in Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories))
            {
                var full = Path.Combine(dir, path);
                var folder = Path.GetDirectoryName(full);
                if (!Directory.Exists(folder)) continue;
                var file = Directory.GetFiles(folder, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetInt(string key, int v) { values[key] = v; }
        public static int GetInt(string key, int d = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : d; }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Save does nothing and the values live only in memory, unlike Unity, which writes them to
        /// disk.
        /// </summary>
        public static void Save() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string activeScene = "";
        public static void LoadScene(string name) { Engine.LoadScene(name); }
        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }
    }
}
