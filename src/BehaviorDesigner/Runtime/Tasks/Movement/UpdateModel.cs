/*
 * Calls the shared model's OnUpdate on every tick and always reports Running, so it never
 * completes on its own.
 */
namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskDescription("Update npc model")]
	[TaskCategory("Model")]
	[TaskIcon("Assets/Scripts/AI/Behavior/Editor/Icons/{SkinColor}Walk.png")]
	public class UpdateModel : Action
	{
		public SharedNPCModel model;

		public override TaskStatus OnUpdate()
		{
			model.Value.OnUpdate();
			return TaskStatus.Running;
		}
	}
}
