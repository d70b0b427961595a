/*
 * On start, removes the first route target, or every target when removeAll is set.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskDescription("Remove POI at index 0 or clear all targets if removeAll set as true")]
	public class RemovePOI : Action
	{
		public bool removeAll = false;

		public override void OnStart()
		{
			if(!removeAll)
			{
				Owner.Targets.RemoveFirst();
			}
			else
			{
				Owner.Targets.Clear();
			}
		}
	}
}
