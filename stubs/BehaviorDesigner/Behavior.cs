// Stand-in for Behavior Designer's Behavior component: runs one task tree, built in code, when ticked by the BehaviorManager.
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// Holds a task tree (rootTask; use Sequence or Selector for several tasks). EnableBehavior
    /// hands it to the BehaviorManager, which starts it from the root on its next tick and updates it
    /// every frame until the root task succeeds or fails; the tree then rests until it is restarted.
    /// Each instance builds its own tree (a copy made by Instantiate starts without one), since tasks
    /// keep per-NPC state.
    /// </summary>
    public abstract class Behavior : MonoBehaviour
    {
        [NonSerialized] public Task rootTask;

        internal bool registered;
        bool complete;

        public void EnableBehavior()
        {
            BehaviorManager manager = BehaviorManager.instance;
            if (manager == null) manager = new GameObject("Behavior Manager").AddComponent<BehaviorManager>();
            manager.Add(this);
        }

        public void DisableBehavior()
        {
            if (BehaviorManager.instance != null) BehaviorManager.instance.Remove(this);
            if (rootTask != null) rootTask.Abort();
        }

        /// <summary>Ends whatever runs and starts again from the root on the next tick.</summary>
        internal void Restart()
        {
            if (rootTask != null) rootTask.Abort();
            complete = false;
            Bind(rootTask);
        }

        internal void Tick()
        {
            if (complete || rootTask == null) return;
            Bind(rootTask);
            if (rootTask.Tick() != TaskStatus.Running) complete = true;
        }

        void Bind(Task task)
        {
            if (task == null) return;
            task.Bind(this);
            var parent = task as ParentTask;
            if (parent != null) foreach (Task child in parent.Children) Bind(child);
        }
    }
}
