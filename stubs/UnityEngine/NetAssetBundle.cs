// Stand-in for Unity's AssetBundle and AssetBundleManifest: a bundle is JSON {"assets": {name: prefab JSON}} or {"manifest": {bundle: [deps]}}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string> assets = new Dictionary<string, string>();
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private AssetBundleManifest manifest;
        private bool unloaded;

        internal static AssetBundle FromBytes(byte[] bytes, string name)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
                var bundle = new AssetBundle { name = name };
                if (doc.RootElement.TryGetProperty("assets", out JsonElement assets))
                {
                    foreach (JsonProperty p in assets.EnumerateObject())
                    {
                        bundle.assets[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                    }
                }
                if (doc.RootElement.TryGetProperty("manifest", out JsonElement m))
                {
                    bundle.manifest = new AssetBundleManifest(m.EnumerateObject().ToDictionary(
                        p => p.Name, p => p.Value.EnumerateArray().Select(d => d.GetString()).ToArray()));
                    bundle.manifest.name = "AssetBundleManifest";
                }
                return bundle;
            }
            catch (Exception e)
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded: " + e.Message);
                return null;
            }
        }

        public Object LoadAsset(string name, Type type)
        {
            if (unloaded)
            {
                Debug.LogError("AssetBundle '" + this.name + "' was unloaded; can't load " + name);
                return null;
            }
            if (type == typeof(AssetBundleManifest))
            {
                return string.Equals(name, "AssetBundleManifest", StringComparison.OrdinalIgnoreCase) ? manifest : null;
            }
            string key = assets.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                ?? assets.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase));
            if (key == null)
            {
                return null;
            }
            bool prefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string cacheKey = key + "|" + (prefab ? typeof(GameObject) : type).FullName;
            if (!loaded.TryGetValue(cacheKey, out Object asset) || asset == null)
            {
                if (prefab)
                {
                    asset = PrefabLoader.FromJson(assets[key]);
                }
                else if (type == typeof(TextAsset))
                {
                    asset = new TextAsset(assets[key]);
                }
                else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    // Any other Object type comes back as a new default instance of that type,
                    // named after the entry and cached, whatever the entry holds; Unity instead
                    // returns the asset stored in the bundle.
                    asset = (Object)Activator.CreateInstance(type);
                }
                else
                {
                    return null;
                }
                asset.name = Path.GetFileNameWithoutExtension(key);
                loaded[cacheKey] = asset;
            }
            return typeof(Component).IsAssignableFrom(type) ? ((GameObject)asset).GetComponent(type) : asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in loaded.Values.Where(o => o != null))
                {
                    DestroyImmediate(o, true);
                }
            }
            loaded.Clear();
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> dependencies;

        internal AssetBundleManifest(Dictionary<string, string[]> dependencies)
        {
            this.dependencies = dependencies;
        }


        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Queue<string>(new[] { assetBundleName });
            while (todo.Count > 0)
            {
                string[] deps;
                if (dependencies.TryGetValue(todo.Dequeue(), out deps))
                {
                    foreach (string d in deps.Where(d => d != assetBundleName && !all.Contains(d)))
                    {
                        all.Add(d);
                        todo.Enqueue(d);
                    }
                }
            }
            return all.ToArray();
        }
    }
}
