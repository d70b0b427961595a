/*
 * Runs every frame. It sets the NPC's layer and interactable flag from the NavMesh area under it,
 * and every half second it measures squared distances to each player. Those distances go into the
 * shared Results array, which OnStart grows to at least one entry per player, and the first
 * player's distance drives the model's LOD check.
 */
using UnityEngine;
using UnityEngine.AI;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskDescription("Analyzes players and npc surroundings")]
	[TaskCategory("Environment")]
	[TaskIcon("Assets/Scripts/AI/Behavior/Editor/Icons/{SkinColor}RaycastIcon.png")]
	public class AnalyzeEnvironment : Action
	{
		public SharedFloat time;
		public SharedVector3Array playerPositions;
		public SharedComputations computations;

		public SharedNPCModel model;
		private static readonly Vector3 offsetDown = new Vector3(0, 2, 0);
		private NavMeshHit hit;
		private float[] computationCache;
		private float pUpdateTime;

		private float x;
		private float y;
		private float z;

		public override void OnStart()
		{
			if(playerPositions.Value.Length > computations.Value.Results.Length)
			{
				System.Array.Resize<float>(ref computations.Value.Results, playerPositions.Value.Length);
			}
			computationCache = computations.Value.Results;
		}

		public override TaskStatus OnUpdate()
		{
			AnalyzeArea();
			AnalyzePlayers();

			return TaskStatus.Running;
		}

		void AnalyzeArea()
		{
			Vector3 pPosition = transform.localPosition;
			// Casts along the NavMesh from the position to two units below it. A hit mask of 8
			// selects layer 12 and non-interactable, and any other mask selects layer 10 and
			// interactable.
			NavMesh.Raycast(pPosition, pPosition - offsetDown, out hit, NavMesh.AllAreas);

			if(hit.mask != 8)
			{
				gameObject.layer = 10; //interactible
				Owner.Interactable = true;
			}
			else
			{
				gameObject.layer = 12;
				Owner.Interactable = false;
			}
		}

		void AnalyzePlayers()
		{
			// With pUpdateTime at 3.0, this block runs again only once time passes 3.5.
			if(time.Value - pUpdateTime > 0.5f)
			{
				Vector3 pPosition = transform.localPosition;
				for(int i = 0; i < playerPositions.Value.Length; i++)
				{
					Vector3? player = playerPositions.Value[i];
					if(player != null)
					{
						Vector3 value = player.Value;
						x = value.x - pPosition.x;
						y = value.y - pPosition.y;
						z = value.z - pPosition.z;
						// The squared distance avoids a square root. A player slot with no
						// position gets float.MaxValue, so it reads as infinitely far.
						computationCache[i] = x * x + y * y + z * z;
					}
					else
					{
						computationCache[i] = float.MaxValue;
					}
				}

				//only main target for lod cals
				model.Value.CheckLOD(computationCache[0]);
				pUpdateTime = time.Value;
			}
		}
	}
}
