/*
 * Moves the main camera to camRubBin's world pose when a bin is set. When this object is
 * destroyed, it restores the local rotation saved in Start and zeroes the camera's local position.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDRubBinHideManager : MonoBehaviour
{
	private RubbishBin myBin;

	private Quaternion startCamRotation;

	[SerializeField]
	private Camera camRubBin;

	[SerializeField]
	private Text HelpLeaveText;

	private void Start()
	{
		HelpLeaveText.text = StringsManager.Get("GUIRubBinHidePressRBM");
		startCamRotation = Camera.main.transform.localRotation;
	}

	public void SetRubBin(RubbishBin bin)
	{
		myBin = bin;
		Camera.main.transform.position = camRubBin.transform.position;
		Camera.main.transform.rotation = camRubBin.transform.rotation;
	}

	public void CloseHUD()
	{
		Object.DestroyImmediate(base.gameObject);
	}

	private void OnDestroy()
	{
		Camera.main.transform.localRotation = startCamRotation;
		Camera.main.transform.localPosition = Vector3.zero;
	}
}
