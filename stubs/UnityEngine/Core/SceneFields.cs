// Stand-in for what a scene file gives a component: before Awake, each serialized field that is still null is filled as a scene would have set it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class SceneFields
    {
        static bool IsEngine(Type type)
        {
            string ns = type.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro";
        }

        internal static void Fill(Component component)
        {
            if (!(component is MonoBehaviour) || IsEngine(component.GetType())) return;
            FillFields(component, component.GetType(), component.transform, 0);
        }

        static void FillFields(object target, Type type, Transform owner, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!GameObject.IsSerialized(f) || f.IsDefined(typeof(HideInInspector), true)) continue;
                    if (f.FieldType.IsValueType || f.GetValue(target) != null) continue;
                    object value = Make(f.FieldType, f.Name, owner, depth);
                    if (value != null) f.SetValue(target, value);
                }
        }

        /// <summary>
        /// Unity's scene loader leaves an unassigned object reference null, but this stub supplies
        /// one: a new child GameObject or component named after the field, an existing shared
        /// component, or a fresh ScriptableObject or other Object.
        /// </summary>
        static object Make(Type type, string name, Transform owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsAbstract || type.IsInterface || depth > 8) return null;
            if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return NewChild(name, owner);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!IsEngine(type))
                {
                    Component existing = Shared(type);
                    if (existing != null) return existing;
                }
                GameObject child = NewChild(name, owner);
                return typeof(Transform).IsAssignableFrom(type) ? child.transform : child.GetComponent(type) ?? child.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                FillFields(asset, type, owner, depth + 1);
                return asset;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (type.IsSerializable && !typeof(IDictionary).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object plain = Activator.CreateInstance(type);
                FillFields(plain, type, owner, depth + 1);
                return plain;
            }
            return null;
        }

        static GameObject NewChild(string name, Transform owner)
        {
            var go = new GameObject(name);
            go.transform.SetParent(owner, false);
            return go;
        }

        // A type that the scene holds once is shared: a manager on a root object, or a singleton (a class
        // with a static field or property of its own type). Any other field gets an object of its own.
        static Component Shared(Type type)
        {
            bool singleton = false;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && !singleton; t = t.BaseType)
                singleton = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(f => f.FieldType == t)
                    || t.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(p => p.PropertyType == t);
            return GameObject.All.SelectMany(g => g.Components)
                .FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c) && (singleton || c.transform.parent == null));
        }
    }
}
