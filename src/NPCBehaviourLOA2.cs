/*
 * Sets up the level 2 NPC behaviour, which uses the same Use and Inside modes as level 1.
 */
using UnityEngine;

public class NPCBehaviourLOA2 : NPCBehevaiourHigherLOA
{
	private void Start()
	{
		InitializeLOA();

		modes = new ModeDelegate[10];
		modes[(int)ActorState.Use] = Basic;
		modes[(int)ActorState.Inside] = Inside;
	}
}
