// Stand-in for Behavior Designer's basic tasks that trees built in code use (Idle, CompareSharedBool).
namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>Returns Running until it is interrupted.</summary>
    public class Idle : Action
    {
        public override TaskStatus OnUpdate() { return TaskStatus.Running; }
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Basic.SharedVariables
{
    /// <summary>Succeeds when the variable has the value of compareTo.</summary>
    public class CompareSharedBool : Conditional
    {
        public SharedBool variable;
        public SharedBool compareTo;

        public override TaskStatus OnUpdate()
        {
            return variable.Value == compareTo.Value ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
