/*
 * Handles the hideout behaviour window's input each frame while it has focus. With no element
 * expanded, Cancel closes the window. With an element expanded, a pending confirm dialog takes the
 * dialog confirm and cancel buttons. Otherwise X opens the dialog and Cancel closes the window.
 * Set fills the scroll list from the player's hideout behaviour IDs before showing the window. The
 * scroll list reports the chosen index back through OnChooseElement.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIHideoutBehaviourManager : BaseGUIManager
{

    public GUIHideoutBehaviourManagerScrollList scrollList;


    [Header("HelpPosition")]
    public HelpPosition helpPosition;

    public uint selectedBehaviourID;


    private void Update()
    {
        BaseUpdate();

        if (isFocused)
        {
            // With nothing expanded, Cancel is the only input handled here; the elements poll
            // their own A button.
            if (scrollList.inDetailElement == null)
            {
                if (KeyManager.GetButtonDown("Cancel", "close", OnClickHelp_WantChangeBehaviourFalse))
                {
                    OnClickHelp_WantChangeBehaviourFalse();
                }
            }
            else
            {
                // While the confirm dialog is up, Cancel is not polled, so the window cannot close
                // until the dialog is answered.
                if (scrollList.inDetailElement.isInDialog)
                {
                    if (KeyManager.GetButtonDown("GUIDialogConfirm"))
                    {
                        scrollList.inDetailElement.ActionAfterPressDialogYes();
                    }

                    if (KeyManager.GetButtonDown("GUIDialogCancel"))
                    {
                        scrollList.inDetailElement.ActionAfterPressDialogNo();
                    }
                }
                else
                {
                    // X is taken under the same condition that HideDialog uses to show the X hint:
                    // choosing is allowed and the behaviour has levels left.
                    if (HUD_HideoutBehaviourTree.canChoose && !scrollList.inDetailElement.isFull)
                    {
                        if (KeyManager.GetButtonDown("GUISheetSlotPressX"))
                        {
                            scrollList.inDetailElement.ActionAfterPressX();
                        }
                    }

                    if (KeyManager.GetButtonDown("Cancel", "close", OnClickHelp_WantChangeBehaviourFalse))
                    {
                        OnClickHelp_WantChangeBehaviourFalse();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the behaviour request through the hideout net sync first, then starts the normal
    /// close.
    /// </summary>
    private void OnClickHelp_WantChangeBehaviourFalse()
    {
        NetSyncManagerHideout.Instance.Action_WantBehaviours();
        WantCloseGUI();
    }

    public override void CloseGUI()
    {
        GUIManager.CloseGUIHideoutBehaviour();
        BaseCloseGUI();
    }

    public override void PermanentCloseGUI()
    {
        CloseGUI();
    }

    public override HelpPosition GetHelpPosition()
    {
        return helpPosition;
    }

    internal void Set()
    {
        // Without the player's hideout there is nothing to list, so the window is neither filled
        // nor shown.
        if (Character.myHideout == null)
        {
            return;
        }

        HUDMainManager.Instance.goDecorateHelp_AddBehaviour.SetActive(false);

        scrollList.Load(Character.myHideout.hideoutBehaviours);

        gameObject.SetActive(true);

        Init();
    }

    public void OnChooseElement(int chooseIndexElement)
    {
        // The list index is zero-based and the ID is one-based, so index 2 gives ID 3.
        selectedBehaviourID = (uint)(chooseIndexElement + 1);
    }
}
