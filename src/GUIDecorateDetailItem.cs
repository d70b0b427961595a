/*
 * Shows the title of a hideout interior in a text field, and blanks the field when given null.
 */
using UnityEngine;
using TMPro;

public class GUIDecorateDetailItem : MonoBehaviour
{
    public TextMeshProUGUI nameItemTxt;
    public bool isInit = false;
    
    public void SetItem(HideoutInterior item) {
        if (item != null)
        {
            nameItemTxt.text = item.title;
        }
        else
        {
            nameItemTxt.text = string.Empty;
        }
    }
}
