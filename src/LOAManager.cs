/*
 * Holds the shared settings each LOAController reads: the player, the distance thresholds that
 * pick each level, and the recheck interval. In the editor it can draw each threshold as a green
 * sphere around the player.
 */
using UnityEngine;

public class LOAManager : MonoBehaviour
{
	public Transform player;
	public int[] distanceRange;

	public float checkLOATime = 0.4f;

	public bool DEBUG_Visualize = false;

	private void OnDrawGizmos()
	{
		if (DEBUG_Visualize)
		{
			// Sphere i marks the outer edge of level i, since a controller picks level i while the
			// distance is under distanceRange[i].
			for (int i = 0; i < distanceRange.Length; ++i)
			{
				Gizmos.color = Color.green;
				Gizmos.DrawWireSphere(player.transform.position, distanceRange[i]);
			}
		}
	}
}
