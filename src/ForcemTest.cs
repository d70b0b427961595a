/*
 * Seeds three hard-coded lockers with three test forced items each, finding them by locker ID
 * among all lockers held by NetSyncManagerLocker. Lockers with other IDs are left untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForcemTest : MonoBehaviour
{
	public static void TestForcem()
	{
		// Each matching locker gets items 1 to 3 with a 120 second value and a label built from
		// the locker ID, e.g. 455 gives "455_1: 120s ". The third constructor argument is true for
		// exactly one item per locker, at a different position in each, and locker 448's first
		// item uses a different archetype.
		foreach (KeyValuePair<uint, BaseLocker> keyValuePair in NetSyncManagerLocker.Instance.allLockers)
		{
			BaseLocker value = keyValuePair.Value;
			if (value.lockerID == 455u)
			{
				value.AddForceItem(new global::BaseLocker.ForceItem(1u, value.lockerID + "_1: 120s ", false, 120f, 0f, 0f, "IDaa", 1, NPCAttributes.Archetype.Hobo_Baron));
				value.AddForceItem(new global::BaseLocker.ForceItem(2u, value.lockerID + "_2: 120s ", true, 120f, 0f, 0f, "IDaa", 1, NPCAttributes.Archetype.Hobo_Baron));
				value.AddForceItem(new global::BaseLocker.ForceItem(3u, value.lockerID + "_3: 120s ", false, 120f, 0f, 0f, "IDaa", 1, NPCAttributes.Archetype.Hobo_Baron));
			}
			else if (value.lockerID == 462u)
			{
				value.AddForceItem(new global::BaseLocker.ForceItem(1u, value.lockerID + "_1: 120s ", false, 120f, 0f, 0f, "IDaa", 1, NPCAttributes.Archetype.Hobo_Baron));
				value.AddForceItem(new global::BaseLocker.ForceItem(2u, value.lockerID + "_2: 120s ", false, 120f, 0f, 0f, "IDaa", 1, NPCAttributes.Archetype.Hobo_Baron));
				value.AddForceItem(new global::BaseLocker.ForceItem(3u, value.lockerID + "_3: 120s ", true, 120f, 0f, 0f, "IDaa", 1, NPCAttributes.Archetype.Hobo_Baron));
			}
			else if (value.lockerID == 448u)
			{
				value.AddForceItem(new global::BaseLocker.ForceItem(1u, value.lockerID + "_1: 120s ", true, 120f, 0f, 0f, "IDaa", 1, NPCAttributes.Archetype.Hobo_Cica));
				value.AddForceItem(new global::BaseLocker.ForceItem(2u, value.lockerID + "_2: 120s ", false, 120f, 0f, 0f, "IDaa", 1, NPCAttributes.Archetype.Hobo_Baron));
				value.AddForceItem(new global::BaseLocker.ForceItem(3u, value.lockerID + "_3: 120s ", false, 120f, 0f, 0f, "IDaa", 1, NPCAttributes.Archetype.Hobo_Baron));
			}
		}
	}
}
