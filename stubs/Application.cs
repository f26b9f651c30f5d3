// Stand-in for the Unity engine: Application, PlayerPrefs (kept in a file between runs), Screen,
// QualitySettings, Debug (the player log on stderr), Time (simulated), Random.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>GAME_PERSISTENT_DATA_PATH if set, else ~/.local/share/hexgame; created if missing.</summary>
        public static string persistentDataPath =>
            Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "hexgame")).FullName;

        /// <summary>
        /// Unlike Unity, which shuts the player down, this stub only sets EngineLoop.quitRequested.
        /// </summary>
        public static void Quit() => EngineLoop.quitRequested = true;

        /// <summary>
        /// Unity opens the URL in a browser; this stub writes it to the device output.
        /// </summary>
        public static void OpenURL(string url) => ConsoleDevice.output.WriteLine(url);

        internal static void log(string condition, string stackTrace, LogType type)
        {
            Console.Error.WriteLine(condition);
            if (type == LogType.Exception) {
                Console.Error.WriteLine(stackTrace);
            }
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at true, whereas Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Application.log(message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogWarning(object message) => Application.log(message?.ToString() ?? "Null", "", LogType.Warning);
        public static void LogError(object message) => Application.log(message?.ToString() ?? "Null", "", LogType.Error);
        public static void LogException(Exception exception) =>
            Application.log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
    }

    /// <summary>Ints, floats and strings by key, written to a file in persistentDataPath on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> prefs;

        static string file => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string[]> all => prefs ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file))
            : new Dictionary<string, string[]>();

        internal static void reset() => prefs = null;

        static void set(string key, string type, string value)
        {
            all[key] = new[] { type, value };
            // The whole file is rewritten on every set, while Unity writes prefs to disk on quit
            // or on PlayerPrefs.Save.
            File.WriteAllText(file, JsonSerializer.Serialize(all));
        }

        static string get(string key, string type) => all.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;

        public static bool HasKey(string key) => all.ContainsKey(key);
        public static void SetInt(string key, int value) => set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => set(key, "string", value);
        public static int GetInt(string key, int defaultValue = 0) => get(key, "int") is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => get(key, "float") is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => get(key, "string") ?? defaultValue;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list of four modes, unlike Unity, which reports the monitor's supported modes.
        /// </summary>
        static readonly Resolution[] all = { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
        static Resolution current;

        public static Resolution[] resolutions => all.ToArray();
        public static Resolution currentResolution => current;
        public static int width => current.width;
        public static int height => current.height;
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            current = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }

        /// <summary>As a player starts: from the stored screen settings where there are any.</summary>
        internal static void reset() => SetResolution(PlayerPrefs.GetInt("Screenmanager Resolution Width", 1024),
            PlayerPrefs.GetInt("Screenmanager Resolution Height", 768), PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode") == 1);

        static Screen() => reset();
    }

    public static class QualitySettings
    {
        static int level;

        /// <summary>
        /// Fixed names, whereas Unity returns the levels configured in the project.
        /// </summary>
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
        internal static void reset() => level = PlayerPrefs.GetInt("UnityGraphicsQuality", 3);

        static QualitySettings() => reset();
    }

    /// <summary>Simulated time: a fixed step a frame.</summary>
    public static class Time
    {
        public static float time => EngineLoop.frameCount * EngineLoop.step;
        /// <summary>
        /// The same fixed step every frame, while Unity's deltaTime varies from frame to frame.
        /// </summary>
        public static float deltaTime => EngineLoop.step;
        public static float fixedDeltaTime => EngineLoop.step;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>
        /// Uses System.Random, so a given seed produces a different sequence than Unity's
        /// generator.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);

        /// <summary>Max exclusive.</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>Max inclusive.</summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        /// <summary>
        /// Always below 1 here, whereas Unity's Random.value can return 1.
        /// </summary>
        public static float value => (float)rng.NextDouble();
    }
}
