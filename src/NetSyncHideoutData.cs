/*
 * Holds per-decoration state, which the constructor zeroes: rotation offset, chosen interior,
 * creative flag and last hit.
 */
using UnityEngine;
using TeamUtility.IO;



public class NetSyncHideoutData {
	public float changeRotationY;
	public HideoutInterior myComponent;
	public bool inCreativeMode;
	public RaycastHit _hit;

	public NetSyncHideoutData() {
		changeRotationY = 0.0f;
		myComponent = null;
		inCreativeMode = false;
	}
}
