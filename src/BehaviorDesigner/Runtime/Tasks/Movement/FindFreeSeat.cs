/*
 * Asks the first route target for a seat and either succeeds, writing the seat's position to
 * newTarget, or fails when none is returned. The target must be a POISeating, or the cast throws.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskCategory("POI")]
	[TaskIcon("Assets/Scripts/AI/Behavior/Editor/Icons/{SkinColor}ReflectionIcon.png")]
	public class FindFreeSeat : Action
	{
		public SharedVector3 newTarget;

		public override TaskStatus OnUpdate()
		{
			POISeating.Seat seat = ((POISeating)Owner.Targets.First.Value).GetSeat();

			if(seat != null)
			{
				newTarget.Value = seat.position;
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
