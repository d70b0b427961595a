/*
 * A behavior tree action that, on start, writes one float parameter on the shared NPC model's
 * animator. The parameter is addressed by the hash its AnimatorValue produces, not by a string
 * name.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Basic.UnityAnimator
{
	[TaskCategory("Basic/Animator")]
	[TaskDescription("Sets the float parametr on an animator")]
	public class SetAnimatorFloat : Action
	{
		[Tooltip("The model that the task operates on.")]
		public SharedNPCModel model;
		[Tooltip("The name of the parameter")]
		public SharedAnimatorValue parameterName;
		[Tooltip("The value of the bool parameter")]
		public SharedFloat floatValue;

		public override void OnStart()
		{
			int hash = parameterName.Value.GetHashFromValue();
			model.Value.animator.SetFloat(hash, floatValue.Value);
		}
	}
}
