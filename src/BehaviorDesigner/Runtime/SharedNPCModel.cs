/*
 * Declares a serializable SharedVariable specialised to NPCModel, adding no members.
 */
namespace BehaviorDesigner.Runtime
{
	[System.Serializable]
	public class SharedNPCModel : SharedVariable<NPCModel>
	{
	}
}
