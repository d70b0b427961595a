// Stand-in for Behavior Designer's task base types (Task, Action, Conditional, TaskStatus, task attributes).
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    /// <summary>
    /// A node of a behaviour tree. The Behavior that runs it binds gameObject, transform and Owner
    /// and calls OnAwake once; then OnStart when the task is entered, OnUpdate every tick while it
    /// returns Running, and OnEnd when it finishes or is interrupted.
    /// </summary>
    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;

        /// <summary>
        /// The Behavior component running this task. It is typed dynamic because the game's own
        /// behaviour classes (with members such as Cluster, Targets, Interactable) are not visible here.
        /// </summary>
        public dynamic Owner { get; private set; }

        internal Behavior boundTo;
        internal bool running;

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }

        protected T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        protected static void Destroy(UnityEngine.Object obj) { UnityEngine.Object.Destroy(obj); }

        internal void Bind(Behavior behavior)
        {
            if (boundTo == behavior) return;
            boundTo = behavior;
            Owner = behavior;
            gameObject = behavior.gameObject;
            transform = behavior.transform;
            SharedVariable.FillNullFields(this);
            OnAwake();
        }

        /// <summary>Enters the task if needed, updates it once, and ends it when it is no longer running.</summary>
        internal TaskStatus Tick()
        {
            if (!running) { running = true; OnStart(); }
            TaskStatus status = OnUpdate();
            if (status != TaskStatus.Running) { running = false; OnEnd(); }
            return status;
        }

        /// <summary>Ends the task (and its running children) if it is running.</summary>
        internal virtual void Abort()
        {
            if (!running) return;
            running = false;
            OnEnd();
        }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskCategoryAttribute : Attribute
    {
        public readonly string Category;
        public TaskCategoryAttribute(string category) { Category = category; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskDescriptionAttribute : Attribute
    {
        public readonly string Description;
        public TaskDescriptionAttribute(string description) { Description = description; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskIconAttribute : Attribute
    {
        public readonly string IconPath;
        public TaskIconAttribute(string iconPath) { IconPath = iconPath; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class TooltipAttribute : Attribute
    {
        public readonly string Tooltip;
        public TooltipAttribute(string tooltip) { Tooltip = tooltip; }
    }
}
