using UnityEngine;

/// <summary>
/// Developer editor window. GUIManager.FirstLoad destroys it, so in play it is never open; while
/// it exists, isActive tells whether it is shown.
/// </summary>
public class GUICheatEditorManager : MonoBehaviour
{
	public bool isActive;

	private void OnEnable()
	{
		isActive = true;
	}

	private void OnDisable()
	{
		isActive = false;
	}
}
