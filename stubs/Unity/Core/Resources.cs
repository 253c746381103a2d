// Stand-in for UnityEngine.Resources: prefabs read from Resources/<path>.prefab in the working directory, blank placeholders for art, fonts and sounds.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> Cache = new Dictionary<(string, Type), Object>();

        internal static void Reset()
        {
            Cache.Clear();
        }

        /// <summary>A GameObject (or a component of its root) from a prefab file, null when there is none; any other asset type gives a placeholder named after the path's last part.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        internal static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (!Cache.TryGetValue((path, typeof(GameObject)), out Object prefab))
                {
                    string file = Path.Combine(Environment.CurrentDirectory, "Resources", path + ".prefab");
                    Cache[(path, typeof(GameObject))] = null;
                    prefab = File.Exists(file) ? PrefabLoader.Load(path, File.ReadAllLines(file), root => Cache[(path, typeof(GameObject))] = root) : null;
                }

                return type == typeof(GameObject) || prefab == null ? prefab : ((GameObject)prefab).GetComponent(type);
            }

            if (!Cache.TryGetValue((path, type), out Object asset))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
                Cache[(path, type)] = asset;
            }

            return asset;
        }

        /// <summary>No sprite sheets ship.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return new T[0];
        }
    }
}
