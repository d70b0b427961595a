/*
 * Works like level 3 but runs the mode only once per second.
 */
using UnityEngine;

public class NPCBehaviourLOA4 : NPCBehaviourLowerLOA
{
	private void Start()
	{
		InitializeLOA();

		updateTime = 1.0f;
		modes = new ModeDelegate[2];
		modes[0] = Basic;
		modes[1] = Inside;
	}
}
