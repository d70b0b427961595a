/*
 * Declares a serializable SharedVariable specialised to AIManager, adding no members.
 */
namespace BehaviorDesigner.Runtime
{
	[System.Serializable]
	public class SharedAIManager : SharedVariable<AIManager>
	{
	}
}
