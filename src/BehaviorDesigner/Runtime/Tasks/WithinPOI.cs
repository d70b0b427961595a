/*
 * Reads center points and matching ranges from the first route target, which must implement
 * IPOIWorldDimension. The condition succeeds when this transform lies within any of those ranges.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskIcon("Assets/Scripts/AI/Behavior/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
	public class WithinPOI : Conditional
	{
		private Vector3[] centers;
		private float[] ranges;

		public override void OnStart()
		{
			base.OnStart();
			IPOIWorldDimension dimensions = (IPOIWorldDimension)Owner.Targets.First.Value;
			centers = dimensions.GetCenters();
			ranges = dimensions.GetRanges();
		}

		public override TaskStatus OnUpdate()
		{
			for(int i = 0; i < centers.Length; i++)
			{
				Vector3 dest = centers[i] - transform.localPosition;
				float magnitude = dest.sqrMagnitude;

				// Compares squared values, so a range of 2 succeeds when the squared distance is
				// under 4.
				if(magnitude < ranges[i] * ranges[i])
				{
					return TaskStatus.Success;
				}
			}
			
			return TaskStatus.Failure;
		}
	}
}
