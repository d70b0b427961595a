// Stand-in for UnityEngine's Material, MaterialPropertyBlock and Shader: property values and keywords are kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Material must be built from a Shader or Material, but this one has a parameterless
    /// constructor and no shader.
    /// </summary>
    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");

        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Color color { get { Color c; return colors.TryGetValue(ColorId, out c) ? c : Color.white; } set { colors[ColorId] = value; } }

        public void SetColor(int nameID, Color value) { colors[nameID] = value; }
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public void Clear() { floats.Clear(); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        // Each distinct name gets the next number, stable for the whole run.
        public static int PropertyToID(string name)
        {
            // Ids count up from 1 by first use, so they match Unity's only in being equal for
            // equal names.
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }

        public static void SetGlobalColor(int nameID, Color value) { globals[nameID] = value; }
        public static void SetGlobalColor(string name, Color value) { SetGlobalColor(PropertyToID(name), value); }
        public static void SetGlobalFloat(int nameID, float value) { globals[nameID] = value; }
        public static void SetGlobalFloat(string name, float value) { SetGlobalFloat(PropertyToID(name), value); }
        public static void SetGlobalTexture(int nameID, Texture value) { globals[nameID] = value; }
        public static void SetGlobalTexture(string name, Texture value) { SetGlobalTexture(PropertyToID(name), value); }
        public static void SetGlobalVector(int nameID, Vector4 value) { globals[nameID] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { SetGlobalVector(PropertyToID(name), value); }
    }
}
