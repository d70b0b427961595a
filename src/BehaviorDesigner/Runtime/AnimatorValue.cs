/*
 * Animator values, numbered 0 to 3 in declaration order.
 */
namespace BehaviorDesigner.Runtime
{
    public enum AnimatorValue
    {
        Idle,
        Speed,
        IsDrinking,
        IsSitting
    }
}
