/*
 * Declares a serializable SharedVariable specialised to NPCAttributes.Archetype, adding no
 * members.
 */
namespace BehaviorDesigner.Runtime
{
	[System.Serializable]
	public class SharedArchetype : SharedVariable<NPCAttributes.Archetype>
	{
	}
}
