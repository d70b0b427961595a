/*
 * An endlessly running idle action. On start it attaches an NPCPropsBehavior, built from the prop
 * prefab and the animator, to the model's object and stores it on the model, unless the object
 * already has one.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskIcon("Assets/Scripts/AI/Behavior/Editor/Icons/{SkinColor}IdleIcon.png")]
	public class IdleWithProps : Action
	{
		[Tooltip("NPC model")]
		public SharedNPCModel model;

		[Tooltip("Props")]
		public SharedProps props;
		private NPCPropsBehavior attachment;

		public override void OnStart()
		{
			if(model.Value.gameObject.GetComponent<NPCPropsBehavior>() == null)
			{
				attachment = model.Value.gameObject.AddComponent<NPCPropsBehavior>();
				attachment.Init(props.Value.GetPrefab(), model.Value.animator);
				model.Value.Attachment = attachment;
			}
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Running;
		}
	}
}
