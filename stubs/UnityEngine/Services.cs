// Stand-in for the Unity engine's services: Time (fixed frames), Application (runs as on an
// Android phone; scene loading through the host's scenes), PlayerPrefs (a file under
// persistentDataPath), Resources (text tables from the output's Resources folder, blank
// placeholders for prefabs, clips and textures), Debug (standard output), Screen, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Each frame lasts the fixed Engine.FrameTime scaled by timeScale, unlike Unity, which
        /// measures the real frame time.
        /// </summary>
        public static float deltaTime { get { return Stubs.Engine.FrameTime * timeScale; } }

        internal static void Advance()
        {
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            time = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>
        /// isEditor is always false and version is always "1.0", unlike Unity, which reports the
        /// running environment and the player's version.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static string version { get { return "1.0"; } }
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage
        {
            get
            {
                string v = Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
                // The language is read from an environment variable, with English for an unset or
                // unknown value, unlike Unity, which asks the device.
                return Enum.TryParse(v, true, out SystemLanguage l) ? l : SystemLanguage.English;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static AsyncOperation LoadLevelAsync(string name) { return Stubs.Engine.RequestScene(name); }

        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

        public static void CaptureScreenshot(string fileName)
        {
            // The file is written with no bytes and only logged, unlike Unity, which saves a PNG
            // image of the screen.
            File.WriteAllBytes(Path.Combine(persistentDataPath, fileName), new byte[0]);
            Debug.Log("[Application] CaptureScreenshot " + fileName);
        }

        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            Stubs.Engine.Quit();
        }

        public static void CancelQuit()
        {
            Debug.Log("[Application] CancelQuit");
            Stubs.Engine.QuitCancelled = true;
        }
    }

    /// <summary>Settings kept in PlayerPrefs.json under persistentDataPath, written on Save and at quit.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return s_Values;
            }
        }

        internal static void Forget() { s_Values = null; }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static void Save()
        {
            if (s_Values != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>A blank sound: it has a name and no samples.</summary>
    public class AudioClip : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void Forget() { s_Loaded.Clear(); }

        public static Object Load(string path) { return Load(path, null); }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type;
            if (s_Loaded.TryGetValue(key, out Object found)) return found;
            string shortName = path.Substring(path.LastIndexOf('/') + 1);
            string file = Path.Combine(Folder, path + ".txt");
            Object asset;
            // Every path that is not a missing text asset yields a blank clip, texture or prefab,
            // unlike Unity, which returns null for anything absent from Resources.
            if (type == typeof(TextAsset) || (type == null && File.Exists(file)))
            {
                if (!File.Exists(file)) return null;
                asset = new TextAsset { name = shortName, text = File.ReadAllText(file) };
            }
            else if (type == typeof(AudioClip) || (type == null && path.StartsWith("Audio/")))
                asset = new AudioClip { name = shortName };
            else if (type != null && typeof(Texture).IsAssignableFrom(type) || (type == null && path.Contains("Texture")))
                asset = new Texture2D { name = shortName };
            else
                asset = Stubs.SceneObjects.MakePrefab(path, shortName);
            s_Loaded[key] = asset;
            return asset;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 720 by 1280, unlike Unity, which reports the real display.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
