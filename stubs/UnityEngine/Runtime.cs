// Stand-in for Unity's Time, Random, Debug, Application, Screen and PlayerPrefs. The host sets the frame step,
// the random seed, the system language and the folder that holds the saved preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Moves only when the host steps a frame, as the sum of the frame steps; Unity's value is
        /// real elapsed time since startup and changes even within one frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0 until InitState is called, so every run draws the same sequence; Unity
        /// seeds its generator differently on each start.
        /// </summary>
        static System.Random _random = new System.Random(0);
        public static void InitState(int seed) => _random = new System.Random(seed);
        /// <summary>Integers: max exclusive. Floats: max inclusive.</summary>
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Output(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Engine.Output("[Warning] " + (message ?? "Null"));
        public static void LogError(object message) => Engine.Output("[Error] " + (message ?? "Null"));
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian2 = Hungarian,
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string bundleIdentifier { get; set; } = "com.standin.puzzle";
        public static string version { get; set; } = "1.0.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The device would open the URL; the stand-in says so.</summary>
        public static void OpenURL(string url) => Engine.Output("[Device] open URL: " + url);
        public static void Quit() => Engine.Quit();
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size that the host may change; in Unity width and height are read-only
        /// and report the actual screen.
        /// </summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>The device's storage of preferences: one JSON file in the folder the host names.</summary>
    public static class PlayerPrefs
    {
        static string _folder = Path.Combine(Path.GetTempPath(), "standin-prefs");
        static Dictionary<string, JsonElement> _values;

        public static string Folder
        {
            get => _folder;
            set { _folder = value; _values = null; }
        }
        static string FilePath => Path.Combine(_folder, "playerprefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, JsonElement>();
                return _values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Every change is written to disk at once; Unity keeps changes in memory and writes
            // them on Save or when the application quits.
            Save();
        }

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
