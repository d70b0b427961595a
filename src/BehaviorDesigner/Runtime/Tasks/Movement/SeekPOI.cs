/*
 * Walks the NavMesh agent to the first route target's position. It succeeds within 0.8 units,
 * stamping the place's lastTimeUsed with the shared time and disabling the agent. While
 * travelling, it recomputes and reassigns the path every six seconds.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskCategory("Movement")]
	[TaskIcon("Assets/Scripts/AI/Behavior/Editor/Icons/{SkinColor}SeekIcon.png")]
	public class SeekPOI : NavMeshAgentMovement
	{
		[Tooltip("Shared Time.time")]
		public SharedFloat time;

		private Vector3 targetPosition;
		private PlaceOfInterest target;

		/// <summary>
		/// Stored squared, so it compares directly with the squared distance computed in OnUpdate.
		/// </summary>
		private const float arriveDistance = 0.8f * 0.8f;

		private float nextCooldown;
		private const float cooldown = 6.0f;

		public override void OnStart()
		{
			base.OnStart();

			target = GetTarget();
			targetPosition = target.GetPosition();
			navMeshAgent.destination = targetPosition;
			nextCooldown = time.Value + cooldown;
		}

		public override TaskStatus OnUpdate()
		{
			Vector3 current = transform.localPosition;

			current.x -= targetPosition.x;
			current.y -= targetPosition.y;
			current.z -= targetPosition.z;
			float magnitude = current.x * current.x + current.y * current.y + current.z * current.z;

			if(navMeshAgent.isOnNavMesh == true && !navMeshAgent.pathPending && magnitude < arriveDistance)
			{
				OnDisableAgent();
				target.lastTimeUsed = time.Value;
				return TaskStatus.Success;
			}

			// For example, a seek started at time 10 repaths at 16, 22 and so on until arrival.
			if(time.Value >= nextCooldown)
			{
				NavMeshPath path = new NavMeshPath();
				navMeshAgent.CalculatePath(targetPosition, path);
				navMeshAgent.path = path;
				nextCooldown = time.Value + cooldown;
			}

			return TaskStatus.Running;
		}

		private PlaceOfInterest GetTarget()
		{
			return Owner.Targets.First.Value;
		}
	}
}
