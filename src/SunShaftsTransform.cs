/*
 * At start, moves this object to local Z distance, keeping X and Y.
 */
using UnityEngine;

public class SunShaftsTransform : MonoBehaviour {

	public float distance = -1000f;

	void Start () {
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, distance);
	}
}
