/*
 * Two static helpers: one averages difficulty values and one looks up an NPC's item spawn table by
 * archetype.
 */
using UnityEngine;

public class NPCDifficultyDatabase : MonoBehaviour {


	/// <summary>
	/// Zero arguments count as absent. (4,0,7,0) gives 11/2 = 5 through integer division, all zeros
	/// give 1, and results are clamped to 1..10, so 20 gives 10 and -3 gives 1.
	/// </summary>
	public static int GetAvg(int arg1 = 0, int arg2 = 0, int arg3 = 0, int arg4 = 0) {
		int value = 0;
		int count = 0;
		if (arg1 != 0) {
			value += arg1;
			count++;
		}
		if (arg2 != 0) {
			value += arg2;
			count++;
		}
		if (arg3 != 0) {
			value += arg3;
			count++;
		}
		if (arg4 != 0) {
			value += arg4;
			count++;
		}
		if (count == 0) {
			return 1;
		}
		return Mathf.Clamp(value/count, 1, 10);
	}

	public static SpawnItemTableNPC GetSpawnTableForNPC(NPCAttributes.Archetype arch) {
		// The table key is the archetype's enum name in upper case.
		return SpawnItemTableManager.GetSpawnTableNPC(arch.ToString().ToUpper());
	}
}
