/*
 * Forwards trigger enter and exit events to the assigned Hideout, which must be set before the
 * events fire.
 */
using UnityEngine;

public class HideoutCollider : MonoBehaviour
{
	public Hideout myHideout;

	private void OnTriggerEnter(Collider other)
	{
		this.myHideout.MyOnTriggerEnter(other);
	}

	private void OnTriggerExit(Collider other)
	{
		this.myHideout.MyOnTriggerExit(other);
	}
}
