/*
 * Declares a serializable SharedVariable specialised to AnimatorValue, adding no members.
 */
namespace BehaviorDesigner.Runtime
{
	[System.Serializable]
	public class SharedAnimatorValue : SharedVariable<AnimatorValue>
	{
	}
}
