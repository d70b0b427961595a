/*
 * Drives the screen shown inside an interior, filled from NetSyncManagerLocker.myInside. SetInside
 * sets the title and background, and lists the insiders only during opening hours. While focused,
 * Update offers stealing when the place is stealable and closed, and closing on Cancel. While
 * unfocused and confirmed by the server, it forwards each frame to the closet GUI. Load must run
 * before list rows are bound, because rows read the heads map it builds. ClosedConversation
 * refreshes every row's talk state, reselects the active row and moves the help position after a
 * short delay.
 */
using Game.Audio;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class GUIInsideManager : BaseGUIManager {
    /// <summary>
    /// Filled by Load; rows use defaultHead for any archetype missing from the map.
    /// </summary>
    public Dictionary<NPCAttributes.Archetype, Sprite> heads;
    public Sprite defaultHead;

    public bool confirmFromServer;
    public TextMeshProUGUI txtInsideTitle;
    public GUIInsideScrollListInsiders insidersScroll;
    public Image imgBackground;
    public Animator inConversationAnim;

    [Header("HelpPosition")]
    public HelpPosition helpPosition;
    public void SetInside(bool _isConfirmFromServer) {
        Init();

        confirmFromServer = _isConfirmFromServer;
        txtInsideTitle.text = NetSyncManagerLocker.myInside.nameInside;
        imgBackground.sprite = NetSyncManagerLocker.myInside.backgroundSpaceSpr;
        if (GameTime.IsOpened(ref NetSyncManagerLocker.myInside.openingHours)) {
            insidersScroll.Load(NetSyncManagerLocker.myInside.insiders.ToArray());
        } else {
            // When closed, an empty array makes the list show its empty state.
            insidersScroll.Load(new IScrollData[0]);
        }
        insidersScroll.Select(0);

        this.gameObject.SetActive(true);

        // Resets the conversation animation on each open and hides the closet until stealing is
        // chosen.
        inConversationAnim.SetTrigger("endConversation");
        GUIManager.GUICloset.SetLocker(confirmFromServer);
        GUIManager.GUICloset.Hide();
    }

    internal void StartConversation() {
        inConversationAnim.SetTrigger("startConversation");
    }
    

    private void Update() {
        BaseUpdate();

        if (isFocused) {

            if (NetSyncManagerLocker.myInside.isStealable) {
                if (!GameTime.IsOpened(ref NetSyncManagerLocker.myInside.openingHours)) {
                    if (KeyManager.GetButtonDown("GUISheetSlotPressX", "Inside_steal", OnClickHelpWantSteal)) {
                        OnClickHelpWantSteal();
                    }
                }
            }

            if (KeyManager.GetButtonDown("Cancel", "close", OnClickHelpWantCloseLocker)) {
                OnClickHelpWantCloseLocker();
            }
        } else {
            if (confirmFromServer) {
                GUIManager.GUICloset.OnUpdate();
            }
        }  
          
    }

    void OnClickHelpWantSteal() {
        // Dropping focus hands input to the closet: Update's else branch then calls
        // GUICloset.OnUpdate when confirmFromServer is set.
        isFocused = false;
        GUIManager.GUICloset.Show();
    }
    void OnClickHelpWantCloseLocker() {
        NetSyncManagerLocker.Instance.Action_WantCloseLocker(false);
    }

    public void ConfirmFromServer() {
        confirmFromServer = true;
        GUIManager.GUICloset.ConfirmFromServer();
    }

    public void ClosedConversation() {
        // Each row re-reads its insider's conversation flag, so the row whose conversation just
        // ended gets its talk icon cleared.
        for (int i = 0; i < insidersScroll.elements.Count; i++) {
            (insidersScroll.elements[i] as GUIInsideScrollListElementInsiders).SetInConversation();
        }
        insidersScroll.Select(insidersScroll.activeElementIndex);
        inConversationAnim.SetTrigger("endConversation");

        // The help position is set 0.1 s later rather than at once.
        StartCoroutine(SetHelpPosition(0.1f));
    }
    IEnumerator SetHelpPosition(float interv) {
        yield return new WaitForSeconds(interv);
        HelpManager.SetPosition(helpPosition);
    }
    internal void Load() {
        insidersScroll.Init();
        Sprite[] heads1 = Resources.LoadAll<Sprite>("Inside/Heads");
        heads = new Dictionary<NPCAttributes.Archetype, Sprite>();
        for (int i = 0; i < heads1.Length; i++) {
            // Sprite names are split on spaces and the second word is parsed as an archetype.
            string[] str = heads1[i].name.Split(' ');

            try {
                NPCAttributes.Archetype archetype = (NPCAttributes.Archetype)System.Enum.Parse(typeof(NPCAttributes.Archetype), str[1]);
                heads.Add(archetype, heads1[i]);
            } catch {
                if (str.Length == 2) {
                    if (str[1] == "Default") {
                        defaultHead = heads1[i];
                    }
                }
            }
        }
    }

    public override void CloseGUI() {
        // A plain close hides this GUI, while PermanentCloseGUI asks the server to close the
        // locker with true.
        GUIManager.CloseGUIInside();
        BaseCloseGUI();
    }

    public override void PermanentCloseGUI() {
        NetSyncManagerLocker.Instance.Action_WantCloseLocker(true);
    }
    public override HelpPosition GetHelpPosition() {
        return helpPosition;
    }
}
