/*
 * On start, clears the shared model's prop attachment; it skips this when no model is set.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskCategory("Props")]
	public class DestroyProps : Action
	{
		[Tooltip("NPC model")]
		public SharedNPCModel model;

		public override void OnStart()
		{
			if(model.Value != null)
			{
				model.Value.Attachment = null;
			}
		}
	}
}
