// Stand-in for UnityEngine's AssetBundle and Caching: a bundle holds named assets given to it when it is made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        // Used by the stand-in that delivers bundles; names are asset paths such as "Assets/Resources/x.txt".
        internal void AddAsset(string path, Object asset) { assets[path] = asset; }

        public T LoadAsset<T>(string name) where T : Object
        {
            Object asset;
            return assets.TryGetValue(name, out asset) ? asset as T : null;
        }
    }

    public static class Caching
    {
        // There is no download cache to prepare, so it is always ready.
        public static bool ready { get { return true; } }
    }
}
