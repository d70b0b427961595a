/*
 * Sets up the level 1 NPC behaviour, which maps only the Use and Inside modes.
 */
using UnityEngine;

public class NPCBehaviourLOA1 : NPCBehevaiourHigherLOA
{
    private void Start()
    {
		InitializeLOA();

		modes = new ModeDelegate[10];
	    modes[(int)ActorState.Use] = Basic;
	    modes[(int)ActorState.Inside] = Inside;
    }
}
