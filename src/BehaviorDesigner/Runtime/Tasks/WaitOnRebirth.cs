/*
 * Takes the NPC out of play by disabling its NavMeshAgent, moving it to 80000 on every axis and
 * clearing its cluster. It then runs indefinitely until something outside restarts the tree.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskIcon("{SkinColor}IdleIcon.png")]
	[TaskCategory("Manager/End")]
	[TaskDescription("Safely deletes its footprint in game and then it waits until it is restarted from the outside")]
	public class WaitOnRebirth : Action
	{
		private const float MAXFLOAT = 80000;

		public override void OnStart()
		{
			NavMeshAgent agent = gameObject.GetComponent<NavMeshAgent>();
			if(agent != null)
			{
				agent.enabled = false;
			}
			gameObject.transform.localPosition = new Vector3(MAXFLOAT, MAXFLOAT, MAXFLOAT);
			Owner.Cluster = null;
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Running;
		}
	}
}
