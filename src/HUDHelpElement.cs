/*
 * Shows one slot of the help bar: a button sprite between a prefix text and a description text,
 * with an optional click callback. HelpManager calls OnAwake once to blank the slot and calls
 * MyUpdateH every frame to copy in a ButtonInfo.
 */
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HUDHelpElement : MonoBehaviour, IPointerClickHandler
{
    public Text txtBeforeAction;
    public Text txtAfterAction;
    public Image imgBtn;
    public HelpManager.ActionOnClickHelp onClick;

    public void OnAwake()
    {
        txtBeforeAction.text = string.Empty;
        txtAfterAction.text = string.Empty;
        onClick = null;

        int fSize = 32;

        txtAfterAction.fontSize = fSize;
        txtBeforeAction.fontSize = fSize;
    }

    public void MyUpdateH(HelpManager.ButtonInfo btnInfo)
    {
        txtBeforeAction.text = btnInfo.beforeDescription;
        txtAfterAction.text = btnInfo.afterDescription;
        imgBtn.sprite = btnInfo.button;
        onClick = btnInfo.onClick;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only left clicks run the callback. Empty slots and hold or release entries carry no
        // callback, so clicks on them do nothing.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (onClick != null)
            {
                onClick();
            }
        }
    }
}
