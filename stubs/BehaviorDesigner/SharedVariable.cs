// Stand-in for Behavior Designer's shared variables (SharedVariable, SharedVariable<T> and the typed kinds the game uses).
using System;
using System.Reflection;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>A named value that tasks, behaviours and the global variables can share by reference.</summary>
    [Serializable]
    public abstract class SharedVariable
    {
        public string Name { get; set; }

        public abstract object GetValue();
        public abstract void SetValue(object value);

        /// <summary>
        /// Gives every null shared-variable field of target a new instance, as a loaded tree has one
        /// for each field even when nothing was assigned in the editor.
        /// </summary>
        internal static void FillNullFields(object target)
        {
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = field.FieldType;
                    if (!typeof(SharedVariable).IsAssignableFrom(ft) || ft.IsAbstract || ft.GetConstructor(Type.EmptyTypes) == null) continue;
                    if (field.GetValue(target) == null) field.SetValue(target, Activator.CreateInstance(ft));
                }
            }
        }
    }

    [Serializable]
    public class SharedVariable<T> : SharedVariable
    {
        protected T mValue;

        public T Value { get { return mValue; } set { mValue = value; } }

        public override object GetValue() { return mValue; }
        public override void SetValue(object value) { mValue = value == null ? default(T) : (T)value; }
        public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
    }

    [Serializable] public class SharedBool : SharedVariable<bool> { }
    [Serializable] public class SharedFloat : SharedVariable<float> { }
    [Serializable] public class SharedInt : SharedVariable<int> { }
    [Serializable] public class SharedTransform : SharedVariable<Transform> { }
    [Serializable] public class SharedVector3 : SharedVariable<Vector3> { }
}
