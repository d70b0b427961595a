/*
 * Chooses how much detail and simulation an NPC gets from its distance to the player, and changes
 * it as the player moves. On Start it reads thresholds from the parent LOAManager, builds the
 * matching level at once, then rechecks every checkLOATime seconds. A change is applied one level
 * at a time. Each step swaps the NPCBehaviourLOA component and adjusts the NavMeshAgent,
 * BoxCollider, skin quality, mesh or model for the level being entered. A distance beyond the last
 * threshold destroys the NPC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class LOAController : MonoBehaviour
{
	/// <summary>
	/// Current level: the index of the first distanceRange threshold the player is within. checkLOA
	/// compares against it to decide which steps to run.
	/// </summary>
	public int LOALevel = 0;
	private LOAManager loaManager;

	private void Start()
	{
		// The manager must be on this object or a parent. Every later read of player,
		// distanceRange and checkLOATime goes through it.
		loaManager = GetComponentInParent<LOAManager>();
		initializeLOA();
		StartCoroutine(SlowUpdate());
	}

	/// <summary>
	/// Each cycle starts a fresh coroutine instead of looping. checkLOATime is read for each wait,
	/// so a change on the manager applies from the next cycle.
	/// </summary>
	private IEnumerator SlowUpdate()
	{
		yield return new WaitForSeconds(loaManager.checkLOATime);
		checkLOA();
		StartCoroutine(SlowUpdate());
	}

	private void checkLOA()
	{
		int newLOALevel = -1;
		float distanceToPlayer = Vector3.Distance(transform.position, loaManager.player.transform.position);
		// Picks the first threshold the distance is under. For example, thresholds {10, 20, 40}
		// and a distance of 25 give level 2, while 45 matches none and leaves -1.
		for (int i = 0; i < loaManager.distanceRange.Length; ++i)
		{
			if (distanceToPlayer < loaManager.distanceRange[i])
			{
				newLOALevel = i;
				break;
			}
		}
		if (newLOALevel == LOALevel)
			return;
		// Beyond every threshold the NPC is destroyed, and returning keeps any level steps from
		// running on it.
		if (newLOALevel == -1)
		{
			Destroy(gameObject);
			return;
		}
		else if (newLOALevel < LOALevel)
		{
			// Steps down through each level in between, so each case finds the component the
			// previous step left. For example, going from 3 to 1 runs decreaseLOA(2) and then
			// decreaseLOA(1).
			for (int level = LOALevel - 1; level >= newLOALevel; --level)
				decreaseLOA(level);
		}
		else if (newLOALevel > LOALevel)
		{
			// Steps up the same way: going from 1 to 3 runs increaseLOA(2) and then
			// increaseLOA(3).
			for (int level = LOALevel + 1; level <= newLOALevel; ++level)
				increaseLOA(level);
		}
		LOALevel = newLOALevel;
		return;
	}

	/// <summary>
	/// Enters level newLOALevel from the level just above it. Destroy is deferred to the end of the
	/// frame while AddComponent is immediate, so the next step in the same checkLOA call finds the
	/// component just added.
	/// </summary>
	private void decreaseLOA(int newLOALevel)
	{
		switch (newLOALevel)
		{
			case 0:
				//Remove old update method
				Destroy(GetComponent<NPCBehaviourLOA1>());
				gameObject.AddComponent<NPCBehaviourLOA0>();
				//Change some variables
				GetComponent<NavMeshAgent>().obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
				SkinnedMeshRenderer newRenderer0 = GetComponentInChildren<SkinnedMeshRenderer>();
				newRenderer0.quality = SkinQuality.Bone4;
				// Level 0's mesh is loaded through getModelPath; the other levels load theirs
				// through getMeshPath.
				newRenderer0.sharedMesh = (Mesh)Resources.Load(getModelPath(newLOALevel), typeof(Mesh));
				// Level 0 is the only level with a BoxCollider, and increaseLOA(1) removes it
				// again.
				BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
				boxCollider.center = new Vector3(0.0f, 2.0f, 0.0f);
				boxCollider.size = new Vector3(0.8f, 4.0f, 0.8f);
				break;
			case 1:
				//Remove old update method
				Destroy(GetComponent<NPCBehaviourLOA2>());
				gameObject.AddComponent<NPCBehaviourLOA1>();
				//Change some variables
				GetComponent<NavMeshAgent>().obstacleAvoidanceType = ObstacleAvoidanceType.GoodQualityObstacleAvoidance;
				SkinnedMeshRenderer newRenderer1 = GetComponentInChildren<SkinnedMeshRenderer>();
				newRenderer1.quality = SkinQuality.Bone2;
				newRenderer1.sharedMesh = (Mesh)Resources.Load(getMeshPath(newLOALevel), typeof(Mesh));
				break;
			case 2:
				//Remove old update method
				Destroy(GetComponent<NPCBehaviourLOA3>());
				gameObject.AddComponent<NPCBehaviourLOA2>();
				//Change some variables
				NavMeshAgent navAgent = gameObject.AddComponent<NavMeshAgent>();
				navAgent.radius = 1.0f;
				navAgent.height = 4.0f;
				navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
				SkinnedMeshRenderer newRenderer2 = GetComponentInChildren<SkinnedMeshRenderer>();
				newRenderer2.quality = SkinQuality.Bone1;
				newRenderer2.sharedMesh = (Mesh)Resources.Load(getMeshPath(newLOALevel), typeof(Mesh));
				break;
			case 3:
				//Remove old update method
				Destroy(GetComponent<NPCBehaviourLOA4>());
				gameObject.AddComponent<NPCBehaviourLOA3>();
				//Change some variables
				loadModelPrefab(0);
				SkinnedMeshRenderer newRenderer3 = GetComponentInChildren<SkinnedMeshRenderer>();
				newRenderer3.quality = SkinQuality.Bone1;
				// Level 3 uses level 2's mesh (newLOALevel - 1), here and in the other level 3
				// cases.
				newRenderer3.sharedMesh = (Mesh)Resources.Load(getMeshPath(newLOALevel - 1), typeof(Mesh));
				break;
		}
	}

	/// <summary>
	/// Enters level newLOALevel from the level just below it, reversing the matching decreaseLOA
	/// case.
	/// </summary>
	private void increaseLOA(int newLOALevel)
	{
		switch (newLOALevel)
		{
			case 1:
				//Remove old update method
				Destroy(GetComponent<NPCBehaviourLOA0>());
				gameObject.AddComponent<NPCBehaviourLOA1>();
				//Change some variables
				GetComponent<NavMeshAgent>().obstacleAvoidanceType = ObstacleAvoidanceType.GoodQualityObstacleAvoidance;
				SkinnedMeshRenderer newRenderer0 = GetComponentInChildren<SkinnedMeshRenderer>();
				newRenderer0.quality = SkinQuality.Bone2;
				newRenderer0.sharedMesh = (Mesh)Resources.Load(getMeshPath(newLOALevel), typeof(Mesh));
				Destroy(GetComponent<BoxCollider>());
				break;
			case 2:
				//Remove old update method
				Destroy(GetComponent<NPCBehaviourLOA1>());
				gameObject.AddComponent<NPCBehaviourLOA2>();
				//Change some variables
				GetComponent<NavMeshAgent>().obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
				SkinnedMeshRenderer newRenderer1 = GetComponentInChildren<SkinnedMeshRenderer>();
				newRenderer1.quality = SkinQuality.Bone1;
				newRenderer1.sharedMesh = (Mesh)Resources.Load(getMeshPath(newLOALevel), typeof(Mesh));
				break;
			case 3:
				//Remove old update method
				Destroy(GetComponent<NPCBehaviourLOA2>());
				gameObject.AddComponent<NPCBehaviourLOA3>();
				//Change some variables
				Destroy(GetComponent<NavMeshAgent>());
				SkinnedMeshRenderer newRenderer2 = GetComponentInChildren<SkinnedMeshRenderer>();
				newRenderer2.quality = SkinQuality.Bone1;
				newRenderer2.sharedMesh = (Mesh)Resources.Load(getMeshPath(newLOALevel - 1), typeof(Mesh));
				break;
			case 4:
				//Remove old update method
				Destroy(GetComponent<NPCBehaviourLOA3>());
				gameObject.AddComponent<NPCBehaviourLOA4>();
				//Change some variables
				Destroy(GetComponentInChildren<Animator>().gameObject);
				break;
		}
	}

	#region Some Initialize methods
	/// <summary>
	/// Builds the starting level directly, without stepping, creating the components that level
	/// uses.
	/// </summary>
	private void initializeLOA()
	{
		int newLOALevel = -1;
		float distanceToPlayer = Vector3.Distance(transform.position, loaManager.player.transform.position);
		for (int i = 0; i < loaManager.distanceRange.Length; ++i)
		{
			if (distanceToPlayer < loaManager.distanceRange[i])
			{
				newLOALevel = i;
				break;
			}
		}
		LOALevel = newLOALevel;
		// No return follows here: with -1 no switch case matches, so nothing is built before the
		// deferred destroy.
		if (LOALevel == -1)
			Destroy(gameObject);

		switch (LOALevel)
		{
			// Level 0 keeps the prefab's own mesh and is the only level given a BoxCollider.
			// Levels 1 to 3 load the level 0 prefab and then replace its mesh.
			case 0:
				{
					//Change some variables
					loadModelPrefab(LOALevel);
					NavMeshAgent navAgent0 = gameObject.AddComponent<NavMeshAgent>();
					navAgent0.radius = 1.0f;
					navAgent0.height = 4.0f;
					navAgent0.obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
					NPCBehaviourLOA0 behaviour0 = gameObject.AddComponent<NPCBehaviourLOA0>();
					//Add BoxCollider
					BoxCollider collider = gameObject.AddComponent<BoxCollider>();
					collider.center = new Vector3(0.0f, 2.0f, 0.0f);
					collider.size = new Vector3(0.8f, 4.0f, 0.8f);
					break;
				}
			case 1:
				{
					//Change some variables
					loadModelPrefab(0);
					SkinnedMeshRenderer newRenderer0 = GetComponentInChildren<SkinnedMeshRenderer>();
					newRenderer0.quality = SkinQuality.Bone2;
					newRenderer0.sharedMesh = (Mesh)Resources.Load(getMeshPath(LOALevel), typeof(Mesh));
					NavMeshAgent navAgent1 = gameObject.AddComponent<NavMeshAgent>();
					navAgent1.radius = 1.0f;
					navAgent1.height = 4.0f;
					navAgent1.obstacleAvoidanceType = ObstacleAvoidanceType.GoodQualityObstacleAvoidance;
					NPCBehaviourLOA1 behaviour1 = gameObject.AddComponent<NPCBehaviourLOA1>();
					break;
				}
			case 2:
				{
					//Change some variables
					loadModelPrefab(0);
					SkinnedMeshRenderer newRenderer1 = GetComponentInChildren<SkinnedMeshRenderer>();
					newRenderer1.quality = SkinQuality.Bone1;
					newRenderer1.sharedMesh = (Mesh)Resources.Load(getMeshPath(LOALevel), typeof(Mesh));
					NavMeshAgent navAgent2 = gameObject.AddComponent<NavMeshAgent>();
					navAgent2.radius = 1.0f;
					navAgent2.height = 4.0f;
					navAgent2.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
					NPCBehaviourLOA2 behaviour2 = gameObject.AddComponent<NPCBehaviourLOA2>();
					break;
				}
			// Level 3 gets a model but no NavMeshAgent; level 4 gets neither.
			case 3:
				{
					//Change some variables
					loadModelPrefab(0);
					SkinnedMeshRenderer newRenderer2 = GetComponentInChildren<SkinnedMeshRenderer>();
					newRenderer2.quality = SkinQuality.Bone1;
					newRenderer2.sharedMesh = (Mesh)Resources.Load(getMeshPath(LOALevel - 1), typeof(Mesh));
					NPCBehaviourLOA3 behaviour3 = gameObject.AddComponent<NPCBehaviourLOA3>();
					break;
				}
			case 4:
				{
					NPCBehaviourLOA4 behaviour4 = gameObject.AddComponent<NPCBehaviourLOA4>();
					break;
				}
		}
	}

	/// <summary>
	/// Both path helpers take a level. getModelPath serves the prefab load and the level 0 mesh,
	/// and getMeshPath serves the meshes for levels 1 to 3.
	/// </summary>
	private string getModelPath(int LOD)
	{
		NPCAttributes attributes = GetComponent<NPCAttributes>();
		string path = string.Empty;
		return path;
	}

	private string getMeshPath(int LOD)
	{
		NPCAttributes attributes = GetComponent<NPCAttributes>();
		string path = string.Empty;
		return path;
	}

	/// <summary>
	/// Instantiates the model as a child at the NPC's origin, with no rotation and a uniform scale
	/// of 2.
	/// </summary>
	private void loadModelPrefab(int LOD)
	{
		GameObject newPrefab = Instantiate(Resources.Load(getModelPath(LOD), typeof(GameObject))) as GameObject;
		newPrefab.transform.parent = transform;
		newPrefab.transform.localPosition = Vector3.zero;
		newPrefab.transform.localEulerAngles = Vector3.zero;
		newPrefab.transform.localScale = Vector3.one * 2;
	}
	#endregion
}
