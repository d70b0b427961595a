using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	/// <summary>
	/// Base of the movement tasks: the NPC's NavMeshAgent walks it, at the speed of the shared
	/// variable, while the task runs.
	/// </summary>
	public abstract class NavMeshAgentMovement : Action
	{
		[Tooltip("The speed of the agent")]
		public SharedFloat speed;

		protected NavMeshAgent navMeshAgent;

		public override void OnAwake()
		{
			navMeshAgent = GetComponent<NavMeshAgent>();
		}

		/// <summary>
		/// Turns the agent on again, since arrival, conversations and rebirth turn it off.
		/// </summary>
		public override void OnStart()
		{
			navMeshAgent.enabled = true;
			navMeshAgent.speed = speed.Value;
			navMeshAgent.isStopped = false;
		}

		/// <summary>
		/// An interrupted movement leaves the NPC standing.
		/// </summary>
		public override void OnEnd()
		{
			if(navMeshAgent.enabled)
			{
				navMeshAgent.isStopped = true;
			}
		}

		/// <summary>
		/// Stops the agent on arrival; an idle NPC keeps no agent running.
		/// </summary>
		protected void OnDisableAgent()
		{
			navMeshAgent.isStopped = true;
			navMeshAgent.enabled = false;
		}
	}
}
