// Stand-in for Behavior Designer's composite tasks (ParentTask, Sequence, Selector, Parallel) and conditional aborts, so trees can be built in code.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Which running branches a composite's leading conditional children are checked against again
    /// every tick: Self, its own later children (when a condition no longer holds, the composite starts
    /// over from its first child); LowerPriority, the later siblings that its parent runs instead of it
    /// (when all its conditions hold, the parent ends that sibling and runs this composite).
    /// </summary>
    public enum AbortType { None, Self, LowerPriority, Both }

    /// <summary>A task with children, run in order within one tick until one of them is still running.</summary>
    public abstract class ParentTask : Task
    {
        public List<Task> Children = new List<Task>();
        public AbortType abortType;
        int current;

        /// <summary>True when a child with this status ends the whole composite.</summary>
        protected abstract bool Stops(TaskStatus childStatus);

        public override void OnStart() { current = 0; }

        public override TaskStatus OnUpdate()
        {
            if (current > 0 && current < Children.Count && !(Children[current] is Conditional)) Reevaluate();
            while (current < Children.Count)
            {
                TaskStatus status = Children[current].Tick();
                if (status == TaskStatus.Running) return TaskStatus.Running;
                if (Stops(status)) return status;
                current++;
            }
            return Stops(TaskStatus.Success) ? TaskStatus.Failure : TaskStatus.Success;
        }

        /// <summary>True when the composite starts with conditional tasks and every one of them succeeds now.</summary>
        internal bool ConditionsHold()
        {
            int i = 0;
            for (; i < Children.Count && Children[i] is Conditional; i++)
                if (Children[i].Tick() != TaskStatus.Success) return false;
            return i > 0;
        }

        void Reevaluate()
        {
            if ((abortType == AbortType.Self || abortType == AbortType.Both) && Children[0] is Conditional && !ConditionsHold())
            {
                Children[current].Abort();
                current = 0;
                return;
            }
            for (int i = 0; i < current; i++)
            {
                var guard = Children[i] as ParentTask;
                if (guard == null || (guard.abortType != AbortType.LowerPriority && guard.abortType != AbortType.Both) || !guard.ConditionsHold()) continue;
                Children[current].Abort();
                current = i;
                return;
            }
        }

        internal override void Abort()
        {
            if (!running) return;
            if (current < Children.Count) Children[current].Abort();
            base.Abort();
        }
    }

    /// <summary>Runs its children in order; fails at the first failure, succeeds when all succeed.</summary>
    public class Sequence : ParentTask
    {
        protected override bool Stops(TaskStatus childStatus) { return childStatus == TaskStatus.Failure; }
    }

    /// <summary>Runs its children in order; succeeds at the first success, fails when all fail.</summary>
    public class Selector : ParentTask
    {
        protected override bool Stops(TaskStatus childStatus) { return childStatus == TaskStatus.Success; }
    }

    /// <summary>
    /// Runs all its children every tick; fails as soon as one fails (ending the others), succeeds when
    /// all have succeeded.
    /// </summary>
    public class Parallel : ParentTask
    {
        TaskStatus[] statuses = new TaskStatus[0];

        protected override bool Stops(TaskStatus childStatus) { return childStatus == TaskStatus.Failure; }

        public override void OnStart() { statuses = new TaskStatus[Children.Count]; }

        public override TaskStatus OnUpdate()
        {
            bool anyRunning = false;
            for (int i = 0; i < Children.Count; i++)
            {
                if (statuses[i] == TaskStatus.Success) continue;
                statuses[i] = Children[i].Tick();
                if (Stops(statuses[i]))
                {
                    foreach (Task child in Children) child.Abort();
                    return TaskStatus.Failure;
                }
                if (statuses[i] == TaskStatus.Running) anyRunning = true;
            }
            return anyRunning ? TaskStatus.Running : TaskStatus.Success;
        }

        internal override void Abort()
        {
            if (!running) return;
            foreach (Task child in Children) child.Abort();
            base.Abort();
        }
    }
}
