// Stand-in for Unity's player environment: Debug, Input, Random, Application, Screen, QualitySettings, RenderSettings, Cursor, SystemInfo, AndroidJavaClass/Object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        // Everything logged, in order; play/ prints and clears it.
        public static readonly List<string> Logs = new List<string>();
        /// <summary>
        /// Messages are only added to Logs here; nothing reaches a console.
        /// </summary>
        public static void Log(object message) => Logs.Add(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Logs.Add("Warning: " + message);
        public static void LogError(object message) => Logs.Add("Error: " + message);
        // The exception with its stack, without the reflection frames of the message call.
        public static void LogException(Exception e) =>
            Logs.Add("Exception: " + string.Join("\n", e.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => !l.Contains(" System.Reflection."))));
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void PressKey(KeyCode key) => pending.Add(key);
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame() { down.UnionWith(pending); pending.Clear(); }
        internal static void EndFrame() => down.Clear();
        internal static void Reset() { axes.Clear(); pending.Clear(); down.Clear(); }
    }

    public static class Random
    {
        internal static int DefaultSeed => int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out var s) ? s : 1;
        /// <summary>
        /// Seeded with 1, or with the UNITY_RANDOM_SEED value, so every run draws the same numbers;
        /// Unity's starting seed differs between launches.
        /// </summary>
        static System.Random rng = new System.Random(DefaultSeed);
        public static void InitState(int seed) => rng = new System.Random(seed);
        // A float in [0, 1], both ends included, as Unity's.
        static float Unit() => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
        public static float value => Unit();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + Unit() * (max - min);
        public static int RandomRange(int min, int max) => Range(min, max);
        public static float RandomRange(float min, float max) => Range(min, max);
    }

    public static class Application
    {
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string p && p != "" ? p : Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
        public static string version => "1.0";
        public static string identifier => "com.game.covershooter";
        public static int targetFrameRate = -1;
        /// <summary>
        /// OpenURL and Quit only log a line here; Unity opens the link or ends the player.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => Debug.Log("Application.Quit");
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static float shadowDistance = 150f;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    public static class RenderSettings
    {
        public static Color fogColor = Color.gray;
        public static float fogStartDistance, fogEndDistance = 300f;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Here this is the megabytes the .NET garbage collector may use, which can differ from the
        /// device RAM that Unity reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
    }

    // Android's Java bridge: each call is logged, no Java runs here.
    public class AndroidJavaObject
    {
        readonly string description;
        public AndroidJavaObject(string className, params object[] args) { description = className; }
        public override string ToString() => description;
        static string Text(object[] args) => string.Join(", ", args.Select(a => a?.ToString() ?? "null"));
        public void Call(string methodName, params object[] args) => Debug.Log("Android " + description + "." + methodName + "(" + Text(args) + ")");
        /// <summary>
        /// No Java runs: the call is logged and the result is a new AndroidJavaObject or a string
        /// named after the call, or default for any other type.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Result<T>(description + "." + methodName + "(" + Text(args) + ")");
        }
        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);
        public T GetStatic<T>(string fieldName) => Result<T>(description + "." + fieldName);
        static T Result<T>(string text) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(text) : typeof(T) == typeof(string) ? (T)(object)text : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
