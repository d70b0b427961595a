/*
 * Idles an NPC during a conversation. On start it disables its NavMeshAgent and, when nothing
 * nearby blocks it, adds a carving capsule obstacle so other agents path around it. It keeps
 * running while the shared target is set, sets status false and fails once the target is null, and
 * removes its own obstacle when it ends.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskIcon("{SkinColor}IdleIcon.png")]
	[TaskDescription("Returns a TaskStatus of running. Will only stop when interrupted or a conditional abort is triggered.")]
	public class IdleConversation : Action
	{
		public SharedBool status;
		public SharedTransform target;

		private float endTime;

		private NavMeshAgent agent;
		private NavMeshObstacle obstacle;

		public override void OnStart()
		{
			agent = gameObject.GetComponent<NavMeshAgent>();
			if (agent != null)
			{
				agent.enabled = false;

				//is anyone blocking the path?
				float angelOffset = Mathf.PI / 4.0f;
				int getLayerMask = (1 << 0) | (1 << 9);

				Vector3 localPosition = transform.localPosition;
				localPosition.y += 0.4f;

				// Eight rays, 45 degrees apart (PI/4 times i), cover a full circle on layers 0 and
				// 9 out to two units. Any hit returns early, which leaves the agent disabled and
				// adds no obstacle.
				for (int i = 0; i < 8; ++i)
				{
					float currentAngle = angelOffset * i;
					float sinCos = Mathf.Sin(currentAngle);
					Vector3 rayDir = new Vector3(sinCos, 0, Mathf.Cos(currentAngle));

					if (Physics.Raycast(localPosition, rayDir, 2.0f, getLayerMask) == true) return;
				}

				obstacle = gameObject.AddComponent<NavMeshObstacle>();
				obstacle.shape = NavMeshObstacleShape.Capsule;
				obstacle.center = new Vector3(0, 0.95f, 0);
				obstacle.radius = 0.4f;
				obstacle.height = 1.9f;
				obstacle.carving = true;
			}
		}

		public override TaskStatus OnUpdate()
		{
			if(target.Value == null)
			{
				status.Value = false;
				return TaskStatus.Failure;
			}

			return TaskStatus.Running;
		}

		public override void OnEnd()
		{
			if(obstacle != null)
			{
				Destroy(obstacle);
			}
		}
	}
}
