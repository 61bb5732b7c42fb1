// Stand-in for UnityEngine.Resources (Unity engine): text assets come from the files under
// Resources/ in the program's base directory; art and sound that are not on this host come back as
// blank placeholders; anything else that is missing is null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".txt", ".xml", ".json", ".bytes", string.Empty };
        private static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            // A plain Load(path) finds only text files here, while Unity's returns whatever asset
            // is stored at that path.
            if (systemTypeInstance == typeof(Object) || typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
            {
                TextAsset asset = LoadTextAsset(path);
                if (asset != null || systemTypeInstance != typeof(Object))
                {
                    return asset;
                }
                return null;
            }
            // Sprites, textures, sound, fonts and materials come back as blank placeholders even
            // when no such file exists, unlike Unity, whose Load gives null for a path with no
            // asset.
            return Placeholder(path, systemTypeInstance);
        }

        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            return Placeholder("builtin:" + path, typeof(T)) as T;
        }

        private static TextAsset LoadTextAsset(string path)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string ext in s_TextExtensions)
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file))
                {
                    TextAsset asset = new TextAsset(File.ReadAllBytes(file));
                    asset.name = Path.GetFileNameWithoutExtension(path);
                    return asset;
                }
            }
            return null;
        }

        /// <summary>One blank object per path and type (art, sound and fonts are not on this host).</summary>
        private static Object Placeholder(string path, Type type)
        {
            string key = type.FullName + "|" + path;
            lock (s_Placeholders)
            {
                Object existing;
                if (s_Placeholders.TryGetValue(key, out existing) && Object.IsAlive(existing))
                {
                    return existing;
                }
                string name = Path.GetFileName(path);
                Object created;
                if (type == typeof(Sprite))
                {
                    created = Sprite.Placeholder(name);
                }
                else if (type == typeof(Texture2D) || type == typeof(Texture))
                {
                    created = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                }
                else if (type == typeof(AudioClip))
                {
                    created = AudioClip.Placeholder(name);
                }
                else if (type == typeof(Font))
                {
                    created = new Font(name);
                }
                else if (type == typeof(Material))
                {
                    created = new Material();
                }
                else
                {
                    return null;
                }
                created.name = name;
                s_Placeholders[key] = created;
                return created;
            }
        }
    }
}
