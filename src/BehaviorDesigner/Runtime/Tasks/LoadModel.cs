/*
 * Loads an NPC model asynchronously from Resources, using the path the AI manager derives from the
 * NPC's ID, and returns Running until the request finishes. It then instantiates the prefab,
 * initializes its NPCModel with this transform, publishes it to the shared model and places it at
 * this position.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskCategory("Manager/Start")]
	[TaskDescription("Asynchronously loads 3D model based on ID.")]
	public class LoadModel : Action
	{
		public SharedAIManager manager;
		public SharedNPCModel model;
		public SharedInt myId;
		public SharedArchetype archetype;

		private ResourceRequest request;

		private string name;

		public override void OnStart()
		{
			request = Resources.LoadAsync(manager.Value.Attributes.GetPathFromID(myId.Value, ref name));
		}

		public override TaskStatus OnUpdate()
		{
			if(request.isDone == false)
			{
				return TaskStatus.Running;
			}

			// Instantiation happens once, on the first update that finds the request done.
			GameObject obj = GameObject.Instantiate(request.asset as GameObject);
			NPCModel modelInstance = obj.GetComponent<NPCModel>();
			modelInstance.Init(transform);

			model.Value = modelInstance;
			model.Value.transform.localPosition = transform.localPosition;

			// Drax starts drinking, Rejsek and Monty start sitting, and other archetypes keep the
			// prefab's default animator state.
			switch(archetype.Value)
			{
				case NPCAttributes.Archetype.Hobo_Drax:
					{
						modelInstance.animator.SetBool(AnimatorValue.IsDrinking.GetHashFromValue(), true);
						break;
					}
				case NPCAttributes.Archetype.Hobo_Rejsek:
				case NPCAttributes.Archetype.Hobo_Monty:
					{
						modelInstance.animator.SetBool(AnimatorValue.IsSitting.GetHashFromValue(), true);
						break;
					}
			}

			return TaskStatus.Success;
		}
	}
}
