// Stands in for the Unity engine: scenes, application, time, screen, logging, PlayerPrefs,
// JsonUtility, screenshots, social and asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // The load happens at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveScene };
        }
    }
}

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        /// <summary>
        /// This stub starts the frame rate at 60, while Unity's default is -1, which leaves the
        /// platform's own rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 60;
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "unity-standin-data");

        // The Assets folder: the parent of the Resources folder.
        public static string dataPath
        {
            get { return Path.GetDirectoryName(Path.GetFullPath(Engine.ResourcesRoot)).Replace('\\', '/'); }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Engine.Language; }
        }

        public static void OpenURL(string url)
        {
            // Unlike Unity, which opens the address in the browser, this stub only prints it to
            // standard output; tests look for the "OpenURL " prefix.
            Console.Out.WriteLine("OpenURL " + url);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen width and height are fixed at a 1080 x 1920 portrait size here, while Unity
        /// reports the real window or device size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message == null ? "Null" : message.ToString());
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.Out.WriteLine(string.Format(format, args));
        }
    }

    // Kept in playerprefs.json under the data folder, written on every change.
    public static class PlayerPrefs
    {
        static readonly JsonSerializerOptions Indented = new JsonSerializerOptions { WriteIndented = true };
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static string file;

        internal static void Load(string path)
        {
            file = path;
            values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                : new Dictionary<string, JsonElement>();
        }

        static void Set(string key, object value)
        {
            values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        static void Save()
        {
            if (file != null)
            {
                File.WriteAllText(file, JsonSerializer.Serialize(values, Indented));
            }
        }

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : 0;
        }

        public static float GetFloat(string key)
        {
            return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : 0f;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (values.Remove(key))
            {
                Save();
            }
        }
    }

    // Public fields only (as Unity serializes), through System.Text.Json.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = MakeOptions(false);
        static readonly JsonSerializerOptions Pretty = MakeOptions(true);

        static JsonSerializerOptions MakeOptions(bool indented)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                for (int i = info.Properties.Count - 1; i >= 0; i--)
                {
                    if (info.Properties[i].AttributeProvider is PropertyInfo)
                    {
                        info.Properties.RemoveAt(i);
                    }
                }
            });
            return new JsonSerializerOptions { IncludeFields = true, WriteIndented = indented, TypeInfoResolver = resolver };
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Options);
        }
    }

    public static class ScreenCapture
    {
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        // Writes a blank 1x1 PNG, relative to the current directory.
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, BlankPng);
        }
    }

    // The platform's game service: sign-in answers yes, each leaderboard keeps the best score
    // reported to it while the game runs, and the leaderboard UI prints them.
    public static class Social
    {
        static readonly SortedDictionary<string, long> best = new SortedDictionary<string, long>();

        static Social()
        {
            Engine.Resetting += best.Clear;
        }

        public static LocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!best.TryGetValue(board, out long old) || score > old)
            {
                best[board] = score;
            }
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Console.Out.WriteLine("Social.ShowLeaderboardUI");
            foreach (KeyValuePair<string, long> board in best)
            {
                Console.Out.WriteLine("  " + board.Key + ": " + board.Value);
            }
        }

        public static void ShowAchievementsUI()
        {
            Console.Out.WriteLine("Social.ShowAchievementsUI");
        }

        public sealed class LocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                callback(true);
            }
        }
    }

    // An asset bundle is a folder here; its prefabs are registered as "<folder>/<name>". As in the
    // engine, a bundle that is still loaded does not load a second time (null) until Unload.
    public sealed class AssetBundle : Object
    {
        static readonly HashSet<string> loaded = new HashSet<string>();
        string folder;

        static AssetBundle()
        {
            Engine.Resetting += loaded.Clear;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!(Directory.Exists(path) || Engine.HasBundle(path)) || !loaded.Add(path))
            {
                return null;
            }
            return new AssetBundle { folder = path };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(folder);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return Engine.Prefab(folder + "/" + name) as T;
        }
    }
}
