// Stand-in for Behavior Designer's composite tasks (ParentTask, Sequence, Selector), so trees can be built in code.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>A task with children, run in order within one tick until one of them is still running.</summary>
    public abstract class ParentTask : Task
    {
        public List<Task> Children = new List<Task>();
        int current;

        /// <summary>True when a child with this status ends the whole composite.</summary>
        protected abstract bool Stops(TaskStatus childStatus);

        public override void OnStart() { current = 0; }

        public override TaskStatus OnUpdate()
        {
            while (current < Children.Count)
            {
                TaskStatus status = Children[current].Tick();
                if (status == TaskStatus.Running) return TaskStatus.Running;
                if (Stops(status)) return status;
                current++;
            }
            return Stops(TaskStatus.Success) ? TaskStatus.Failure : TaskStatus.Success;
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
}
