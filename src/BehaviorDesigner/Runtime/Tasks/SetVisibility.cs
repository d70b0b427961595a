/*
 * On start, shows or hides the shared model according to the visible field.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskCategory("Model")]
	public class SetVisibility : Action
	{
		public SharedNPCModel model;
		public bool visible;

		public override void OnStart()
		{
			model.Value.SetVisibility( visible );
		}
	}
}
