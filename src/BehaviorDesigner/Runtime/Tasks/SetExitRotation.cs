/*
 * On start, copies the rotation of the first route target onto this transform.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskDescription("Set rotation based on forward rotation of the POI")]
	public class SetExitRotation : Action
	{
		public override void OnStart()
		{
			transform.rotation = Owner.Targets.First.Value.GetRotation();
		}
	}
}
