/*
 * One row of the insiders list, bound to an InsiderNPC. SetData sets the head icon, refreshes
 * whether the archetype is known, shows the matching name and clears the talk icon. When the row
 * is selected and not in conversation, pressing A marks the insider as talking, takes focus from
 * the inside screen and starts its conversation animation. After 0.2 s it opens the conversation
 * GUI. Hovering selects a row only while the inside screen has focus.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class GUIInsideScrollListElementInsiders : GUISheetBaseScrollListElementOnEnter {
    public TextMeshProUGUI titleTxt;
    public Image talkImg;
    public Sprite talkSpr;

    public bool isInConversation;

    public InsiderNPC myInsider;

    public override void OnPointerEnter(PointerEventData eventData) {
        if (GUIManager.GUIInside.isFocused) {
            myScroll.ChooseElementOnClick(this);
            myScroll.isOnEnter = true;
        }
    }

    public override void ActionAfterPressA() {
        // The list is deselected and focus dropped before the conversation opens, so no row reacts
        // to input meanwhile.
        myScroll.Deselect();
        GUIManager.GUIInside.isFocused = false;
        myInsider.isInConversation = true;
        SetInConversation();
        SetSelected(true);

        GUIManager.GUIInside.StartConversation();

        StartCoroutine(CreateGUIConvers());
    }
    public IEnumerator CreateGUIConvers() {
        // A realtime wait, so the delay still passes when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.2f);
        GUIManager.CreateGUIConversation(myInsider, true);
    }

    public void SetInConversation() {
        // Copies the insider's own flag, so calling this after a conversation ends clears the talk
        // icon again.
        isInConversation = myInsider.isInConversation;
        if (isInConversation) {
            talkImg.sprite = talkSpr;
        } else {
            talkImg.sprite = SpriteDatabase.Empty;
        }
        titleTxt.text = StringsManager.GetNameArchetype(myInsider.archetype, myInsider.IsKnown());
    }

    public override void SetData(GUISheetBaseScrollList scroll, IScrollData data) {
        myScroll = scroll;
        this.data = data;
        myInsider = (InsiderNPC)this.data;
        iconImg.sprite = GUIManager.GUIInside.heads.ContainsKey(myInsider.archetype) ? GUIManager.GUIInside.heads[myInsider.archetype] : GUIManager.GUIInside.defaultHead;
        // The known state is refreshed from the character before the name is chosen, because
        // GetNameArchetype depends on it.
        myInsider.SetKnown(Character.GetKnownArchetype(myInsider.Archetype()));
        titleTxt.text = StringsManager.GetNameArchetype(myInsider.archetype, myInsider.IsKnown());
        talkImg.sprite = SpriteDatabase.Empty;
        isInConversation = false;
    }
    public override void SetSelected(bool _isSelect) {
        _isSelected = _isSelect;
        if (isSelected) {
            if (backgroundImg != null) {
                backgroundImg.sprite = selectedElementSprite;
            }
        } else {
            if (backgroundImg != null) {
                backgroundImg.sprite = unactiveElementSprite;
            }
        }
    }

    public override void MyUpdate() {
        // isInConversation blocks reopening a conversation with an insider already talking.
        if (isSelected && !isInConversation) {
            if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Inside_conversation", ActionAfterPressA)) {
                ActionAfterPressA();
            }
        }
    }
}
