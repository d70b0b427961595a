/*
 * Per-player, slot-indexed record of what each client knows about an NPC, the packet ID of its
 * last change, and a base transform for unconfirmed deltas.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCSyncCollection
{
	public List<State> states = new List<State>();

	
	public class State
	{
		public enum NPCState
		{
			unknown, known, creating, created, deleting, createAborting
		}
		
		public NPCState state;
		public uint? changedDuringPacketID;

		public BaseTransform baseTransform;
		public class BaseTransform
		{
			public Vector3 basePosition;
			public float baseRotY;
		}
	}
}
