/*
 * Stand-in for the Unity engine's runtime services (UnityEngine): Time, Input (one touch fed by
 * the host, with the mouse following it), Screen (GAME_SCREEN), Application, Cursor, Debug,
 * PlayerPrefs (a JSON file, GAME_PREFS), Resources (files beside the build), JsonUtility (through
 * Newtonsoft.Json with Unity's field rules) and scene loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch? touch;
        static bool down, up;

        internal static void BeginFrame()
        {
            down = touch?.phase == TouchPhase.Began;
            up = touch?.phase == TouchPhase.Ended;
            if (touch is Touch t) mousePosition = t.position;
        }

        /// <summary>
        /// The value is stored but has no effect: touchCount never goes above 1 here, whatever it
        /// is set to.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => touch.HasValue ? 1 : 0;
        /// <summary>
        /// The index is ignored, so every index gives the one touch, and with no touch
        /// Nullable.Value throws; Unity returns the touch at that index and throws only for an
        /// index out of range.
        /// </summary>
        public static Touch GetTouch(int index) => touch.Value;
        public static Touch[] touches => touch.HasValue ? new[] { touch.Value } : new Touch[0];
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is reported, mirrored from the single touch; buttons 1 and 2 always give
        /// false here, unlike Unity, which reports the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public static class Screen
    {
        static readonly int[] size = (Environment.GetEnvironmentVariable("GAME_SCREEN") ?? "1080x1920").Split('x').Select(int.Parse).ToArray();
        public static int width => size[0];
        public static int height => size[1];
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// Fixed at LinuxPlayer whatever the host system is, whereas Unity reports the platform
        /// that is actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Kept in a JSON file (GAME_PREFS, else prefs.json in the working folder), read at
    /// first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        static JObject data;
        static string FilePath => Environment.GetEnvironmentVariable("GAME_PREFS") ?? "prefs.json";
        static JObject Data => data ??= File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();

        public static int GetInt(string key, int defaultValue = 0) =>
            Data[key]?.Type == JTokenType.Integer ? (int)Data[key] : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Data[key]?.Type == JTokenType.String ? (string)Data[key] : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value;
        public static void DeleteAll() => data = new JObject();
        public static void Save() => File.WriteAllText(FilePath, Data.ToString());
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Loads from the Resources folder beside the build: a TextAsset from path.json, other
    /// assets from a blank placeholder file of that path (any extension).</summary>
    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue((typeof(T), path), out var cached)) return (T)cached;
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path ?? "");
            var dir = Path.GetDirectoryName(full);
            string file = typeof(T) == typeof(TextAsset) ? full + ".json"
                : Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            if (file == null || !File.Exists(file)) return null;
            var name = Path.GetFileName(full);
            Object asset;
            if (typeof(T) == typeof(TextAsset)) asset = new TextAsset { name = name, text = File.ReadAllText(file) };
            else if (typeof(T) == typeof(GameObject))
            {
                var model = new GameObject(name, true);
                model.Attach(new BoxCollider());
                asset = model;
            }
            else asset = (Object)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return (T)(loaded[(typeof(T), path)] = asset);
        }
    }

    public static class JsonUtility
    {
        sealed class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var fields = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => Cloner.Serialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)));
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Progress rises to 0.9, waits for allowSceneActivation, then the scene that the host
    /// registered under that name replaces the loaded one (DontDestroyOnLoad objects stay).</summary>
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) =>
            Engine.pendingLoad = new AsyncOperation { sceneName = sceneName };
    }
}

namespace UnityEngine.Networking
{
    /// <summary>The scripts import this namespace and use nothing from it.</summary>
    internal static class Unused { }
}
