/*
 * Declares a serializable SharedVariable specialised to NPCProps, adding no members.
 */
namespace BehaviorDesigner.Runtime
{
	[System.Serializable]
	public class SharedProps : SharedVariable<NPCProps>
	{
	}
}
