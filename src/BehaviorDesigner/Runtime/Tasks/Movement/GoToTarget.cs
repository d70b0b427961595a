/*
 * Sends the NavMesh agent to a shared position. It succeeds, disabling the agent through the base
 * class, once the path is ready and the remaining distance is under one unit.
 */
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskIcon("Assets/Scripts/AI/Behavior/Editor/Icons/{SkinColor}SeekIcon.png")]
	[TaskCategory("Movement")]
	public class GoToTarget : NavMeshAgentMovement
	{
		private const float arriveDistance = 1;
		[Tooltip("The agent has arrived when the magnitude is less than this value")]
		public SharedVector3 target;

		public override void OnStart()
		{
			base.OnStart();

			// Set the destination so the agent starts to move
			navMeshAgent.destination = target.Value;
		}

		public override TaskStatus OnUpdate()
		{
			// remainingDistance is only trusted once the agent is on the NavMesh and no path is
			// pending.
			if(navMeshAgent.isOnNavMesh == true && !navMeshAgent.pathPending && navMeshAgent.remainingDistance < arriveDistance)
			{
				OnDisableAgent();
				return TaskStatus.Success;
			}
			return TaskStatus.Running;
		}
	}
}
