// Stand-in for the engine's player loop: the messages it sends to MonoBehaviours by reflection, in the engine's order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal sealed class Invocation { public string Method; public float Due; public float Repeat; }

        /// <summary>The project's script execution order, set before the scene is built: a class's place among the others (default 0, lower first).</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>Sends a message (Awake, Update, OnTriggerEnter...) if the behaviour's class declares it.</summary>
        public static bool Send(Object c, string message, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), message);
            if (m == null) return false;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        static MethodInfo Find(Type type, string message)
        {
            Dictionary<string, MethodInfo> cache;
            if (!messages.TryGetValue(type, out cache)) messages[type] = cache = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (!cache.TryGetValue(message, out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    m = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == message);
                cache[message] = m;
            }
            return m;
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.gameObjectValue.activeInHierarchy; }

        internal static void ComponentAdded(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null) return;
            if (!b.gameObjectValue.InAsset) Enter(b); // a prefab's behaviours never run
            SceneFields.Fill(b);
            if (Live(b)) Wake(b);
        }

        // Into the loop at its place in the script execution order, after the others of its order.
        static void Enter(MonoBehaviour b)
        {
            int i = behaviours.Count;
            while (i > 0 && Order(behaviours[i - 1]) > Order(b)) i--;
            behaviours.Insert(i, b);
        }

        static int Order(MonoBehaviour b)
        {
            int order;
            return ExecutionOrder.TryGetValue(b.GetType(), out order) ? order : 0;
        }

        // A prefab is out of the loop: its behaviours never run.
        internal static void AssetMade(GameObject asset)
        {
            foreach (MonoBehaviour b in asset.GetComponentsInChildren<MonoBehaviour>(true)) behaviours.Remove(b);
        }

        static void Wake(MonoBehaviour b)
        {
            if (awoken.Add(b)) Send(b, "Awake");
            if (b.enabledValue && Live(b)) Send(b, "OnEnable");
        }

        internal static void Instantiated(GameObject root)
        {
            foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true)) Enter(b);
            foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(false)) Wake(b);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (nowActive && Live(b)) Wake(b);
                else if (!nowActive && awoken.Contains(b) && b.enabledValue) Disable(b);
            }
        }

        static void Disable(MonoBehaviour b)
        {
            Send(b, "OnDisable");
            b.StopAllCoroutines();
        }

        internal static void EnabledChanged(Behaviour c)
        {
            var b = c as MonoBehaviour;
            if (b == null || !Live(b)) return;
            if (b.enabledValue) Wake(b);
            else Send(b, "OnDisable"); // as in the engine, a disabled behaviour's coroutines go on
        }

        internal static void ComponentDestroyed(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null && awoken.Contains(b))
            {
                if (b.enabledValue && Live(b)) Disable(b);
                Send(b, "OnDestroy");
            }
            c.destroyed = true;
            if (!ReferenceEquals(b, null)) { behaviours.Remove(b); awoken.Remove(b); started.Remove(b); } // a destroyed b equals null
            c.gameObjectValue.Components.Remove(c);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        /// <summary>Runs one frame: Start, FixedUpdate, physics, Update, coroutines and Invoke, animation, LateUpdate, OnGUI, end-of-frame coroutines, then the destroys that are due.</summary>
        public static void RunFrame()
        {
            Time.Advance();
            foreach (MonoBehaviour b in Runnable())
                if (started.Add(b)) Send(b, "Start");
            // FixedUpdate is sent once per frame here, before physics. Unity instead sends it zero
            // or more times per frame, as many as its fixed timestep needs to catch up with the
            // elapsed time.
            foreach (MonoBehaviour b in Runnable()) if (b.enabledValue && Live(b)) Send(b, "FixedUpdate"); // not if disabled earlier in the frame
            Physics.Step();
            foreach (MonoBehaviour b in Runnable()) if (b.enabledValue && Live(b)) Send(b, "Update");
            foreach (MonoBehaviour b in behaviours.Where(x => Live(x)).ToList())
            {
                foreach (Coroutine c in b.Coroutines.ToArray()) if (c.Ready(false)) c.Step();
                foreach (Invocation i in b.Invocations.ToArray())
                {
                    if (Time.time < i.Due || !b.Invocations.Contains(i)) continue;
                    if (i.Repeat > 0f) i.Due += i.Repeat;
                    else b.Invocations.Remove(i);
                    Send(b, i.Method);
                }
            }
            Animator.UpdateAll();
            foreach (MonoBehaviour b in Runnable()) if (b.enabledValue && Live(b)) Send(b, "LateUpdate");
            CullingGroup.UpdateAll();
            GUILayout.shown.Clear();
            // OnGUI is sent once per frame here, with whatever Event.current holds. Unity sends it
            // at least twice per frame (a layout and a repaint event) and once more for each input
            // event.
            foreach (MonoBehaviour b in Runnable()) Send(b, "OnGUI");
            foreach (MonoBehaviour b in behaviours.Where(x => Live(x)).ToList())
                foreach (Coroutine c in b.Coroutines.ToArray()) if (c.Ready(true)) c.Step();
            foreach (var due in pendingDestroy.Where(p => p.Value <= Time.time).ToList())
            {
                pendingDestroy.Remove(due);
                if (due.Key) due.Key.DestroyNow();
            }
        }

        static List<MonoBehaviour> Runnable() { return behaviours.Where(b => b.enabledValue && Live(b)).ToList(); }

        /// <summary>Sends OnApplicationQuit to every behaviour, as the engine does before it closes.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToList()) Send(b, "OnApplicationQuit");
        }
    }
}
