/*
 * Shows one hideout behaviour as a list row and lets the player open its detail and confirm a
 * choice. SetBehaviour fills the icon, title and bonus text. It also counts how often the
 * behaviour's ID already appears among the owned IDs, which decides whether the behaviour is at
 * its last level. An expanded row shows either the description with an X hint or a yes/no prompt
 * with A and B hints. Confirming deselects the list and sends the behaviour ID to the hideout net
 * sync. Init runs once, wiring the hint buttons to these actions and keeping their labels and
 * icons in step with language and input-device changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class GUIHideoutBehaviourManagerScrollListElement : GUISheetBaseScrollListElementOnEnter
{
    [Header("BehaviourThings")]
    public uint behaviourID;
    public HideoutBehaviour myBehaviour;
    public int lvl;
    /// <summary>
    /// Lets SetBehaviour run Init only once, so the language and input-device handlers are
    /// subscribed a single time.
    /// </summary>
    public bool isInit;


    [Header("GUIThings")]
    public TextMeshProUGUI tmp_categoryText; // Nazev + lvl
    public TextMeshProUGUI tmp_InfoText; // Infotext

    [Header("Detail")]
    public bool hasDetail;
    /// <summary>
    /// True while the yes/no prompt replaces the description; the manager and the scroll list read
    /// it to route input and to lock the expanded row.
    /// </summary>
    public bool isInDialog;
    public GameObject GODetail;
    public TextMeshProUGUI tmp_Detail;
    public TextMeshProUGUI tmp_DialogYesNo; //Opravdu chces tohle learnout?
    public HUDHelpElement hudHelpElementX;
    public HelpManager.ButtonInfo btnInfoForX;
    public HUDHelpElement hudHelpElementA;
    public HelpManager.ButtonInfo btnInfoForA;
    public HUDHelpElement hudHelpElementB;
    public HelpManager.ButtonInfo btnInfoForB;
    /// <summary>
    /// True once the owned count of this behaviour reaches its number of levels; it blocks the X
    /// action and hides the X hint.
    /// </summary>
    public bool isFull;



    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering selects the row only while the window has focus.
        if (GUIManager.GUIHideoutBehaviour.isFocused)
        {
            myScroll.ChooseElementOnClick(this);
            myScroll.isOnEnter = true;
        }
    }



    //----------------------------------------------------
    //   SELECT FUNCIONS
    //----------------------------------------------------

    public override void ActionAfterPressA()
    {
        if (HUD_HideoutBehaviourTree.canChoose)
        {
            // When choosing is allowed, A expands only a selected, collapsed row, and never while
            // another row's dialog is open.
            if (isSelected && !hasDetail)
            {
                if (GUIManager.GUIHideoutBehaviour.scrollList.inDetailElement != null && GUIManager.GUIHideoutBehaviour.scrollList.inDetailElement.isInDialog)
                    return;

                GUIManager.GUIHideoutBehaviour.scrollList.ChangeDetailElement(this);
            }
        }
        else
        {
            // When choosing is not allowed, the request goes straight to the list, which still
            // refuses while a dialog is open.
            GUIManager.GUIHideoutBehaviour.scrollList.ChangeDetailElement(this);
        }
    }

    public void ActionAfterPressX()
    {
        ShowDialog();
    }

    public void ActionAfterPressDialogNo()
    {
        HideDialog();
    }

    public void ActionAfterPressDialogYes()
    {
        // The dialog is left as it is; the row only deselects the list and sends its ID.
        myScroll.Deselect();
        NetSyncManagerHideout.Instance.Action_WantChooseBehaviour(behaviourID);
    }


    //--------------------------------------------
    //   Visual function
    //---------------------------------------------
    public void SetVisibilityDetail(bool _hasDetail)
    {
        hasDetail = _hasDetail;

        if (hasDetail)
        {
            GODetail.SetActive(true);
            // Expanding keeps the dialog state, so a row collapsed mid-dialog reopens on its
            // prompt.
            if (isInDialog)
            {
                ShowDialog();
            }
            else
            {
                HideDialog();
            }
        }
        else
        {
            GODetail.SetActive(false);
            // Collapsing always leaves the dialog and clears isInDialog.
            HideDialog();
        }
    }

    public void ShowDialog()
    {
        tmp_Detail.gameObject.SetActive(false);
        tmp_DialogYesNo.gameObject.SetActive(true);
        hudHelpElementX.gameObject.SetActive(false);
        hudHelpElementA.gameObject.SetActive(true);
        hudHelpElementB.gameObject.SetActive(true);
        isInDialog = true;
    }

    public void HideDialog()
    {
        tmp_Detail.gameObject.SetActive(true);
        tmp_DialogYesNo.gameObject.SetActive(false);
        // The X hint matches the manager's X handling: shown only if choosing is allowed and the
        // behaviour is not full.
        hudHelpElementX.gameObject.SetActive(HUD_HideoutBehaviourTree.canChoose && !isFull);
        hudHelpElementA.gameObject.SetActive(false);
        hudHelpElementB.gameObject.SetActive(false);
        isInDialog = false;
    }

    //--------------------------------------------
    //  Initializace
    //------------------------------------------------
    public override void SetData(GUISheetBaseScrollList scroll, IScrollData data)
    {
    }

    public void Init()
    {
        isInit = true;

        // The help elements are prepared before the ButtonInfo entries are built and before any
        // MyUpdateH call in SetBehaviour uses them.
        hudHelpElementA.OnAwake();
        hudHelpElementX.OnAwake();
        hudHelpElementB.OnAwake();


        btnInfoForA = new HelpManager.ButtonInfo();
        btnInfoForA.onClick = ActionAfterPressDialogYes;

        btnInfoForX = new HelpManager.ButtonInfo();
        btnInfoForX.onClick = ActionAfterPressX;

        btnInfoForB = new HelpManager.ButtonInfo();
        btnInfoForB.onClick = ActionAfterPressDialogNo;

        StringsManager.LanguageChanged+=StringsManager_LanguageChanged;
        // Called once now so that the labels and prompt text are set before the first language
        // change.
        StringsManager_LanguageChanged();

        TeamUtility.IO.InputAdapter.Instance.InputDeviceChanged+=Instance_InputDeviceChanged;
        // Applied once for the current device so the hint icons are valid at once.
        Instance_InputDeviceChanged(TeamUtility.IO.InputAdapter.inputDevice);
    }

    private void Instance_InputDeviceChanged(TeamUtility.IO.InputDevice obj)
    {
        // Only the XBOX360 device gets pad icons; every other device gets keyboard keys.
        if(obj == TeamUtility.IO.InputDevice.XBOX360)
        {
            btnInfoForA.button = SpriteDatabase.InputXBOXA;
            btnInfoForX.button = SpriteDatabase.InputXBOXX;
            btnInfoForB.button = SpriteDatabase.InputXBOXB;
        }
        else
        {
            btnInfoForA.button = SpriteDatabase.InputPCE;
            btnInfoForX.button = SpriteDatabase.InputPCR;
            btnInfoForB.button = SpriteDatabase.InputPCEscape;
        }
    }

    private void StringsManager_LanguageChanged()
    {
        btnInfoForA.afterDescription = StringsManager.Get("GUIHideoutBehaviour_HelpDetail_Confirm");
        btnInfoForX.afterDescription = StringsManager.Get("GUIHideoutBehaviour_HelpDetail_Choose");
        btnInfoForB.afterDescription = StringsManager.Get("GUIHideoutBehaviour_HelpDetail_Cancel");

        tmp_DialogYesNo.text = StringsManager.Get("GUIHideoutBehaviour_HelpDetail_Description_AreYouSure");
    }

    //----------------------------------------------------
    //  Set functions
    //-------------------------------------------------

    internal void SetBehaviour(GUISheetBaseScrollList scroll,List<uint> behaviourIds, HideoutBehaviour beh, float val)
    {
        if (!isInit)
        {
            Init();
        }

        hudHelpElementA.MyUpdateH(btnInfoForA);
        hudHelpElementX.MyUpdateH(btnInfoForX);
        hudHelpElementB.MyUpdateH(btnInfoForB);

        iconImg.sprite = SpriteDatabase.Get_BehaviourTreeIcon(beh.category.ToString(), beh.parType.ToString());

        myScroll = scroll;
        myBehaviour = beh;
        behaviourID = myBehaviour.indexBehaviour;

        SetVisibilityDetail(false);
        HideDialog();
        int myLvl = 1;
        // The level starts at 1 and rises by one for each owned copy of this ID; two owned copies
        // give level 3.
        for(int i=0;i<behaviourIds.Count;i++)
        {
            if (behaviourIds[i] == behaviourID)
                myLvl++;
        }
        
        // For a value of 5 this gives "+5"; Regenerate turns it into "+5%", and a full behaviour
        // replaces it with the completed label.
        string textToBonus = "+" + val;
        string parInfo = string.Empty;

        switch (beh.category)
        {
            case HideoutBehaviour.Category.Nothing: break;
            case HideoutBehaviour.Category.Boost:
                parInfo = Character.GetParameter(beh.parType).title;
                break;
            case HideoutBehaviour.Category.Regenerate:
                textToBonus += "%";
                parInfo = Character.GetBuff(beh.buffType).title;
                break;
            case HideoutBehaviour.Category.Stash: break;
        }

        // With three entries in values, two owned copies give level 3 and the row stays open;
        // three owned copies give level 4, which marks it full.
        if(myLvl>beh.values.Count)
        {
            textToBonus = "(" + StringsManager.Get("GUIHideoutBehaviourElement_Completed") + ")";
            isFull = true;
        }
        else
        {
            isFull = false;
        }

        tmp_categoryText.text = StringsManager.Get("GUIBehaviour_" + beh.category.ToString() + "_Title");
        tmp_InfoText.text = parInfo + "  "+ textToBonus;

        SetSelected(false);

        // The detail text key ends in the numeric ID, for example ID 3 gives
        // GUIBehaviourDetail_Description_3.
        tmp_Detail.text = StringsManager.Get("GUIBehaviourDetail_Description_" + behaviourID);
    }

    //----------------------------------------------------
    //   CHANGE COLOR
    //----------------------------------------------------

    public override void SetSelected(bool _isSelect)
    {
        _isSelected = _isSelect;

        if (isSelected)
        {
            if (backgroundImg != null)
                backgroundImg.sprite = selectedElementSprite;
        }
        else
        {
            if (backgroundImg != null)
                backgroundImg.sprite = unactiveElementSprite;
        }
    }

    public override void MyUpdate()
    {
        if (HUD_HideoutBehaviourTree.canChoose)
        {
            // Mirrors ActionAfterPressA: A is polled only for a selected, collapsed row and not
            // while any dialog is open.
            if (isSelected && !hasDetail)
            {
                if (GUIManager.GUIHideoutBehaviour.scrollList.inDetailElement != null && GUIManager.GUIHideoutBehaviour.scrollList.inDetailElement.isInDialog)
                    return;

                if (KeyManager.GetButtonDown("GUISheetSlotPressA", "HideoutBehaviour_Choose", ActionAfterPressA))
                {
                    ActionAfterPressA();
                }
            }
        }
        else
        {
            // When choosing is not allowed, any collapsed row polls A, whether or not it is
            // selected.
            if (!hasDetail)
            {
                if (KeyManager.GetButtonDown("GUISheetSlotPressA", "HideoutBehaviour_Choose", ActionAfterPressA))
                {
                    ActionAfterPressA();
                }
            }
        }


    }
}
