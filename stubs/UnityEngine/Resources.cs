// Stands in for the Unity engine: Resources, reading the placeholder files under
// Assets/Resources (Engine.ResourcesRoot) and the prefabs the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public static class Resources
    {
        // Same path and type, same object (paths are case-insensitive, as in Unity).
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] AudioExtensions = { ".wav", ".mp3", ".ogg" };

        internal static void ClearCache()
        {
            cache.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = FindEntry(path, true);
            if (dir == null)
            {
                return new T[0];
            }
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(path + "/" + Path.GetFileNameWithoutExtension(f), typeof(T)) as T)
                .Where(o => o != null).ToArray();
        }

        static Object Load(string path, Type type)
        {
            GameObject prefab = Engine.Prefab(path);
            if (prefab != null && type.IsAssignableFrom(typeof(GameObject)))
            {
                return prefab;
            }
            string file = FindEntry(path, false);
            if (file == null)
            {
                return null;
            }
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(Object))
            {
                type = AudioExtensions.Contains(ext) ? typeof(AudioClip) : ext == ".mat" ? typeof(Material) : typeof(Sprite);
            }
            string key = type.Name + ":" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out Object cached))
            {
                return cached;
            }
            Object asset = Create(type, file);
            if (asset != null)
            {
                asset.name = Path.GetFileNameWithoutExtension(file);
                cache[key] = asset;
            }
            return asset;
        }

        static Object Create(Type type, string file)
        {
            if (type == typeof(Sprite))
            {
                return Sprite.Create(new Texture2D(File.ReadAllBytes(file)), new Rect(), new Vector2());
            }
            if (type == typeof(AudioClip))
            {
                // Length comes only from the data after a 44-byte WAV header, so MP3 and OGG files
                // get 1 s; Unity decodes the real length.
                return new AudioClip { length = WavSeconds(File.ReadAllBytes(file)) };
            }
            if (type == typeof(Material))
            {
                // The file is not read: the material is empty, where Unity loads the asset's
                // shader and properties.
                return new Material();
            }
            return null;
        }

        // The length of a PCM WAV file; 1 s when it cannot be read.
        static float WavSeconds(byte[] d)
        {
            if (d.Length < 44 || d[0] != 'R' || d[8] != 'W')
            {
                return 1f;
            }
            int byteRate = BitConverter.ToInt32(d, 28);
            return byteRate > 0 ? (d.Length - 44) / (float)byteRate : 1f;
        }

        // The file "path.<ext>" (or the folder "path"), matching names without regard to case.
        static string FindEntry(string path, bool folder)
        {
            string dir = Engine.ResourcesRoot;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                bool last = i == parts.Length - 1;
                string part = parts[i];
                string match;
                if (last && !folder)
                {
                    match = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f =>
                        !f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), part, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    match = Directory.GetDirectories(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f =>
                        string.Equals(Path.GetFileName(f), part, StringComparison.OrdinalIgnoreCase));
                }
                if (match == null)
                {
                    return null;
                }
                dir = match;
            }
            return dir;
        }
    }
}
