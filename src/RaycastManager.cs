/*
 * Casts a ray forward from the camera on each MyUpdate call and stores the first object hit,
 * within the reaction distance, in target.
 */
using UnityEngine;

public class RaycastManager : MonoBehaviour {
	[HideInInspector] public GameObject target;
	
	Ray ray = new Ray();
	int ignorePlayerRaycast;

	public Transform cameraTransform;

	public void OnAwake () {
		int layer_PlayerColl = 2;
		int layer_NPC = 8;
		int layer_Hide = 12;
		int layer_DecoCanPut = 13;
		int layer_NPChide = 14;
		// The mask hits every layer except 2, 8, 12, 13 and 14.
		ignorePlayerRaycast = ~( (1 << layer_PlayerColl) | (1 << layer_NPC) | (1 << layer_Hide) | (1 << layer_DecoCanPut) | (1 << layer_NPChide) );
	}

	public void SetCamera(Transform _camera) {
		cameraTransform = _camera;
	}
	
	public void MyUpdate () {
		// While a GUI is active or no camera is set, target keeps its last value instead of being
		// cleared.
		if (!GUIManager.isGUIActive) {
            if (cameraTransform == null) return;
			ray.origin = cameraTransform.position;
			ray.direction = (cameraTransform.rotation * Vector3.forward);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, GameConfiguration.goldenConfig.ReactDistance, ignorePlayerRaycast)) {
				target = hit.collider.gameObject;
			} else {
				target = null;
			}
		}
	}
}
