/*
 * Sets up the level 0 NPC behaviour, the only level whose mode table maps TalkPlayer to Wait.
 */
using UnityEngine;

public class NPCBehaviourLOA0 : NPCBehevaiourHigherLOA
{
    private void Start()
    {
		InitializeLOA();

		modes = new ModeDelegate[10];
	    modes[(int)ActorState.Use] = Basic;
	    modes[(int)ActorState.Inside] = Inside;
		modes[(int)ActorState.TalkPlayer] = Wait;
    }
}
