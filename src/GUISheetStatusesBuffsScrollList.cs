using UnityEngine;

/// <summary>
/// Has no behaviour. Both Unity callbacks are empty.
/// </summary>
public class GUISheetStatusesBuffsScrollList : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
