/*
 * Seeks the first route target as SeekPOI does. After the base start sets the destination, it
 * attaches an NPCPropsBehavior with the prop prefab and animator to the model, unless one already
 * exists.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskCategory("Props")]
	[TaskIcon("Assets/Scripts/AI/Behavior/Editor/Icons/{SkinColor}SeekIcon.png")]
	public class SeekWithProps : SeekPOI
	{
		[Tooltip("Props")]
		public SharedProps props;

		[Tooltip("NPC model")]
		public SharedNPCModel model;

		public override void OnStart()
		{
			base.OnStart();

			if(model.Value.gameObject.GetComponent<NPCPropsBehavior>() == null)
			{
				var attachment = model.Value.gameObject.AddComponent<NPCPropsBehavior>();
				attachment.Init(props.Value.GetPrefab(), model.Value.animator);
				model.Value.Attachment = attachment;
			}
		}
	}
}
