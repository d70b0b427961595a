// Stand-in for Behavior Designer's BehaviorManager: keeps the enabled behaviours and ticks them every frame while enabled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorManager : MonoBehaviour
    {
        public static BehaviorManager instance;

        readonly List<Behavior> behaviors = new List<Behavior>();

        /// <summary>Makes this the manager that behaviours register with.</summary>
        public virtual void OnAwake() { instance = this; }

        void Awake() { if (instance == null) instance = this; }

        /// <summary>Ends what the behaviour runs and starts its tree again from the root.</summary>
        public void RestartBehavior(Behavior behavior) { behavior.Restart(); }

        internal void Add(Behavior behavior)
        {
            if (behavior.registered) return;
            behavior.registered = true;
            behaviors.Add(behavior);
            behavior.Restart();
        }

        internal void Remove(Behavior behavior)
        {
            behavior.registered = false;
            behaviors.Remove(behavior);
        }

        void Update()
        {
            foreach (Behavior behavior in behaviors.ToArray())
            {
                if (behavior == null) { Remove(behavior); continue; }
                if (!behavior.registered || !behavior.isActiveAndEnabled) continue;
                try { behavior.Tick(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
