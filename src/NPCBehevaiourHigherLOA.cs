/*
 * Drives higher-detail NPCs through a NavMeshAgent every frame. InitializeLOA hands the agent
 * attributes.path and caches its destination. Update runs the mode delegate, and once the NPC is
 * within 2 units of that destination it asks attributes.reachedTarget() for the next path. Basic
 * and Wait switch the NPC between walking and standing to talk, and each does its setup once,
 * guarded by the shared attributes.startedTransition flag.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPCBehevaiourHigherLOA : NPCBehaviour
{
	private Vector3 Destination;
	private float targetReachedDistance = 2.0f;

	protected NavMeshAgent navAgent;

	protected void InitializeLOA()
	{
		InitializeBehaviour();

		// The agent must already exist when this runs; LOAController adds it before adding this
		// behaviour.
		navAgent = GetComponent<NavMeshAgent>();
		navAgent.path = attributes.path;
		Destination = navAgent.destination;
	}

	private void Update()
	{
		//UPDATE PATH
		DebugTools();
		modes[(int)attributes.mode]();
		if (Vector3.Distance(Destination, transform.position) < targetReachedDistance)
			if (attributes.reachedTarget())
			{
				navAgent.path = attributes.path;
				Destination = navAgent.destination;
			}
	}

	protected bool Basic()
	{
		// Undoes Wait: removes its obstacle, computes a fresh path, re-enables the agent and
		// clears the Talk animation bool.
		if (!attributes.startedTransition)
		{
			//Destroy Nav Obtacle
			NavMeshObstacle obstacle = GetComponent<NavMeshObstacle>();
			Destroy(obstacle);
			attributes.calculatePath();

			navAgent.enabled = true;
			navAgent.path = attributes.path;
			attributes.startedTransition = true;
			GetComponentInChildren<Animator>().SetBool("Talk", false);
		}
		return true;
	}

	protected override void Deactivate()
	{
		SkinnedMeshRenderer mesh = GetComponentInChildren<SkinnedMeshRenderer>();
		if (mesh != null)
			mesh.enabled = false;
		navAgent.enabled = false;
	}

	protected override void Activate()
	{
		SkinnedMeshRenderer mesh = GetComponentInChildren<SkinnedMeshRenderer>();
		if (mesh != null)
			mesh.enabled = true;
		navAgent.enabled = true;
	}

	protected bool Wait()
	{
		if (!attributes.startedTransition)
		{
			// The agent stays off while the NPC stands as an obstacle; Basic turns it back on.
			navAgent.enabled = false;
			// Faces the opposite of the player's forward, so the NPC turns toward a player who is
			// looking at it, and uses the player's up as its up.
			transform.rotation = Quaternion.LookRotation(-GetComponentInParent<LOAManager>().player.transform.forward, GetComponentInParent<LOAManager>().player.transform.up);
			NavMeshObstacle obstacle = gameObject.AddComponent<NavMeshObstacle>();
			obstacle.center = new Vector3(0.0f, 2, 0.77f);
			obstacle.size = new Vector3(2.4f, navAgent.height, 4.2f);
			// Carving cuts the obstacle's box out of the NavMesh, so other agents path around the
			// talking NPC. The box's height follows the agent's.
			obstacle.carving = true;
			GetComponentInChildren<Animator>().SetBool("Talk", true);
			attributes.startedTransition = true;
		}
		// Returns false, unlike Basic; Update ignores the result of either.
		return false;
	}
}
