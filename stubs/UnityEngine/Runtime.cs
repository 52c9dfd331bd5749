// Stand-in for Unity's Time, Input, Screen, Debug, PlayerPrefs and SceneManager, driven by EngineLoop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        /// <summary>
        /// This grows only through Advance, by the unscaled step it is given; Unity reads the real
        /// clock instead.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }
    }

    public enum KeyCode { F1 = 282 }

    public static class Input
    {
        internal static readonly Dictionary<object, int> keys = new Dictionary<object, int>(), buttons = new Dictionary<object, int>();
        internal static float scroll;
        // Per key: 1 went down this frame, 2 held, 3 went up this frame.
        internal static void Set(Dictionary<object, int> table, object key, bool down)
        {
            bool held = table.TryGetValue(key, out int s) && s != 3;
            if (down && !held) table[key] = 1;
            else if (!down && held) table[key] = 3;
        }
        internal static void EndFrame()
        {
            foreach (var table in new[] { keys, buttons })
                foreach (var k in table.Keys.ToList())
                    if (table[k] == 1) table[k] = 2; else if (table[k] == 3) table.Remove(k);
            scroll = 0;
        }
        static bool Is(Dictionary<object, int> table, object key, params int[] states) => table.TryGetValue(key, out int s) && states.Contains(s);

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => Is(keys, key, 1);
        public static bool GetMouseButtonDown(int button) => Is(buttons, button, 1);
        public static bool GetMouseButton(int button) => Is(buttons, button, 1, 2);
        public static bool GetMouseButtonUp(int button) => Is(buttons, button, 3);
        /// <summary>
        /// Every axis except the scroll wheel reads 0 here, whereas Unity reads the configured axes
        /// and throws for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0f;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception e) => Console.WriteLine("[Exception] " + e);
    }

    // Kept in a file beside the engine, one "key<TAB>value" a line.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string FilePath => Path.Combine(Path.GetDirectoryName(typeof(PlayerPrefs).Assembly.Location), "PlayerPrefs.txt");
        static Dictionary<string, int> Values => values ?? (values = File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>());

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out int v) ? v : 0;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
    }

    public class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static Scene active;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>
        /// sceneLoaded fires before LoadScene returns, while Unity finishes a LoadScene call in the
        /// next frame and raises the event then.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.LoadScene(sceneName);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
