/*
 * Sets up level 3 movement, running the mode at index 0 or 1 every 0.2 seconds.
 */
using UnityEngine;

public class NPCBehaviourLOA3 : NPCBehaviourLowerLOA
{
	private void Start()
	{
		InitializeLOA();

		updateTime = 0.2f;
		modes = new ModeDelegate[2];
		modes[0] = Basic;
		modes[1] = Inside;
	}
}
