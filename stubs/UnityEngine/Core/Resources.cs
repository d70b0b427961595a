// Stand-in for the engine's Resources, TextAsset, ScriptableObject and AsyncOperation: data files under Assets/Resources, art as blank placeholders.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            PlayerLoop.Send(so, "Awake");
            PlayerLoop.Send(so, "OnEnable");
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 here, while Unity reports fractions in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        internal IEnumerator Wait() { while (!isDone) yield return null; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly System.Collections.Generic.Dictionary<string, GameObject> prefabs = new System.Collections.Generic.Dictionary<string, GameObject>();

        /// <summary>The host's part: the object becomes a prefab (an asset), found by Load under the path if one is given.</summary>
        public static GameObject AddPrefab(GameObject prefab, string path = null)
        {
            prefab.MakeAsset();
            if (path != null) prefabs[path] = prefab;
            return prefab;
        }

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            // A path that includes the file's extension also matches here, while Unity's Resources
            // paths must leave the extension out.
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name)
                .OrderBy(f => f).FirstOrDefault();
        }

        // Art, sound and other engine assets are not here: they load as blank placeholders.
        static bool IsArt(Type type)
        {
            return type != typeof(Object) && typeof(Object).IsAssignableFrom(type) && type.Namespace == "UnityEngine"
                && !typeof(TextAsset).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab))
                return systemTypeInstance.IsAssignableFrom(typeof(GameObject)) ? prefab : prefab.GetComponent(systemTypeInstance);
            string file = FindFile(path);
            if (file != null && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            if (IsArt(systemTypeInstance))
            {
                var placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
                placeholder.name = Path.GetFileName(path);
                return placeholder;
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)))
                .OfType<T>().ToArray();
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The request comes back already done, with the asset loaded at once, while in Unity
            // it finishes on a later frame.
            return new ResourceRequest { asset = Load(path, type), isDone = true };
        }
    }
}
