// Stand-in for Behavior Designer's GlobalVariables asset: shared variables that every behaviour can reach by name.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class GlobalVariables : ScriptableObject
    {
        static GlobalVariables instance;

        readonly List<SharedVariable> variables = new List<SharedVariable>();

        public static GlobalVariables Instance
        {
            get
            {
                if (instance == null) instance = CreateInstance<GlobalVariables>();
                return instance;
            }
        }

        public SharedVariable GetVariable(string name)
        {
            return variables.Find(v => v.Name == name);
        }

        /// <summary>Adds the variable under that name, or replaces the one that has it.</summary>
        public void SetVariable(string name, SharedVariable item)
        {
            item.Name = name;
            int index = variables.FindIndex(v => v.Name == name);
            if (index >= 0) variables[index] = item; else variables.Add(item);
        }

        /// <summary>Sets the value of the named variable without a type check, creating it when missing.</summary>
        public void SetVarValueUnsafe<T>(ref string name, T value)
        {
            SharedVariable variable = GetVariable(name);
            if (variable == null) SetVariable(name, variable = new SharedVariable<T>());
            variable.SetValue(value);
        }
    }
}
