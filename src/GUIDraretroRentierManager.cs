/*
 * Runs a scratch-card ticket screen. Load wires the scratch progress callbacks and hides the three
 * scratch layers. SetTicket rolls a new prize and number layout, fills the GUI fields and covers
 * them again. Once both the main and field layers are erased past MAX_PROGRESS, the winning fields
 * are marked and the status becomes EndScratch. After that, the cancel key puts the prize item, or
 * a used-ticket item if there is no prize, into the inventory and closes the screen.
 * GenerateTicket and the display code share winnerTicket, winnerIndexes and the two TicketField
 * arrays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class GUIDraretroRentierManager : BaseGUIManager {
    public enum StatusTicket {
        InScratch,
        AutomaticScratch,
        EndScratch
    }
    /// <summary>
    /// Prize item ids as indexed by GenerateTicket: 0 to 2 are the common wins, 3 and 4 the rarer
    /// ones, and 5 the rarest.
    /// </summary>
    public static List<uint> SAZKARENTIER_WIN_IDS = new List<uint>() {368, 365, 366, 336, 299, 335};
    public static uint USED_TICKET_ID = 288;
    public Image background;
    public Sprite czBackground;
    public Sprite enBackground;

    /// <summary>
    /// Count of number fields on the ticket; guiTicketFields must hold at least this many children,
    /// because SetTicket indexes them up to SIZE.
    /// </summary>
    public const int SIZE = 15;
    public const int COLUMNS = 5;
    public const int MAXSTEPS_TOSHOWALL = 4;

    public RectTransform scratchAreaRectTransform;
    public BaseItem winnerTicket;

    public StatusTicket actualStatusTicket;

    
    public GUIDraretroRentierTicketField[] guiTicketFields;
    public GUIDraretroRentierTicketField[] mainGUITicketFields;
    [Header("GUIVeci nastaveni")]
    public GridLayoutGroup guiTicketFieldsGrid;
    public GridLayoutGroup guiMainTicketFieldsGrid;
    public Slider progressBar;

    [Header("ScratchCard")]
    public ScratchCardManager CardManager;
    public ScratchCardManager CardManagerMain;
    public ScratchCardManager CardManagerField;
    /// <summary>
    /// Fraction of a scratch layer that must be erased before it counts as done; Load also uses it
    /// as the progress bar's maximum.
    /// </summary>
    public float MAX_PROGRESS = 0.9f;
    public bool isFinished = false;
    public int actualCountOfFinish = 0;
    public int maxCountFinishes = 4;
    public TextMeshProUGUI yournum;
    public TextMeshProUGUI winnum;
  
    [Header("HelpPosition")]
    public HelpPosition helpPosition;

    /// <summary>
    /// Positions in ticketFields and guiTicketFields that carry prize money; GenerateTicket clears
    /// and refills this list.
    /// </summary>
    public List<int> winnerIndexes = new List<int>();

    public TextMeshProUGUI tmp_draretroKod;

    /// <summary>
    /// The three winning numbers, kept distinct and in the range 1 to 49 by GenerateTicket.
    /// </summary>
    public TicketField[] mainTicketField = new TicketField[3];
    public TicketField[] ticketFields = new TicketField[SIZE];

    public override void CloseGUI() {
        GUIManager.CloseGUIDraretroRentier();
        CardManager.SetActive(false);
        CardManagerField.SetActive(false);
        CardManagerMain.SetActive(false);
        MouseController.Instance.SetTexture(MouseController.TypeCursor.Normal);
        BaseCloseGUI();
        GUIManager.CheckCursor();
    }

    /// <summary>
    /// Must run before SetTicket, because it collects the field components that SetTicket fills.
    /// </summary>
    public void Load() {
        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        StringsManager_LanguageChanged();
        guiTicketFields = guiTicketFieldsGrid.gameObject.GetComponentsInChildren<GUIDraretroRentierTicketField>(true);
        mainGUITicketFields = guiMainTicketFieldsGrid.gameObject.GetComponentsInChildren<GUIDraretroRentierTicketField>(true);
        CardManagerMain.Progress.OnProgress += EraseProgressField_OnProgress;
        CardManagerField.Progress.OnProgress += EraseProgressField_OnProgress;
        progressBar.minValue = 0;
        progressBar.maxValue = MAX_PROGRESS;
        CardManager.SetActive(false);
        CardManagerField.SetActive(false);
        CardManagerMain.SetActive(false);

    }

    private void StringsManager_LanguageChanged() {
        if(MainManager.config.language == StringsManager.Language.Czech) {
            background.sprite = czBackground;
        }
        else {
            background.sprite = enBackground;
        }
    }

    public struct TicketField {
        public int number;
        public int money;

        public TicketField(int _number, int _money) {
            number = _number;
            money = _money;
        }
    }

    private void EraseProgressField_OnProgress(float progress) {
        if(isFinished)
            return;
        // Both the field and main layers must pass the threshold; the progress of CardManager is
        // not checked here.
        if(CardManagerField.Progress.GetProgress() >= MAX_PROGRESS && CardManagerMain.Progress.GetProgress() >= MAX_PROGRESS) {
            DoFinishScratchCard();
        }
    }

    void DoEndScratch() {
        actualStatusTicket = StatusTicket.EndScratch;
    }

    /// <summary>
    /// The status passes through AutomaticScratch and reaches EndScratch within the same call.
    /// </summary>
    private void DoFinishScratchCard() {
        actualStatusTicket = StatusTicket.AutomaticScratch;
        for(int i = 0; i < winnerIndexes.Count; i++) {
            guiTicketFields[winnerIndexes[i]].SetWinner(true);
        }
        DoEndScratch();
    }

    void Update() {
        if(isFocused) {
            BaseUpdate();
            this.CardManager.Card.OnUpdate();
            this.CardManagerField.Card.OnUpdate();
            this.CardManagerMain.Card.OnUpdate();

            // Collecting is allowed only after scratching has ended; RecieveResult is also handed
            // to KeyManager as the callback for this binding.
            if(actualStatusTicket == StatusTicket.EndScratch && KeyManager.GetButtonDown("Cancel", "close", RecieveResult)) {
                RecieveResult();
            }
        }
    }

    public void RecieveResult() {
        if(winnerTicket != null) {
            Character.AddItemToInventory(winnerTicket);
            NotificationManager.RecieveItem(winnerTicket);
            // Cleared after awarding, so the same prize isn't given twice.
            this.winnerTicket = null;
        }
        else {
            BaseItem ticket = ItemDatabase.GetItem(USED_TICKET_ID);
            Character.AddItemToInventory(ticket);
        }
        WantCloseGUI();
    }

    public override void PermanentCloseGUI() {
        CloseGUI();
    }

    public void SetTicket() {
        this.Init();
        if(MainManager.config.language == StringsManager.Language.Czech) {
            yournum.text = "Vaše čísla";
            winnum.text = "Výherní čísla";
        }
        else {
            yournum.text = "Your numbers";
            winnum.text = "Winning numbers";
        }

        if(MainManager.config.language == StringsManager.Language.Czech) {
            yournum.text = "Vaše čísla";
            winnum.text = "Výherní čísla";
        }
        else {
            yournum.text = "Your numbers";
            winnum.text = "Winning numbers";
        }
        // Seven random digits from 0 to 9, used only as displayed text.
        string draretroKod = string.Empty;
        for(int i = 0; i < 7; i++) {
            draretroKod += UnityEngine.Random.Range(0, 10);
        }
        tmp_draretroKod.text = draretroKod;
        this.scratchAreaRectTransform.gameObject.SetActive(true);        
        // Must run before the loops below, which copy the generated arrays into the GUI fields.
        GenerateTicket();
        for(int i = 0; i < mainGUITicketFields.Length; i++) {
            mainGUITicketFields[i].SetField(mainTicketField[i].number);
        }
        for(int i = 0; i < SIZE; i++) {
            guiTicketFields[i].SetField(ticketFields[i].number, ticketFields[i].money);
        }
        this.gameObject.SetActive(true);
        // Runs after the object is activated, so that all three scratch layers are covered again
        // for the new ticket.
        HideAll();
        actualStatusTicket = StatusTicket.InScratch;
    }

    public void HideAll() {
        CardManager.SetActive(true);
        CardManager.OnHideAll();
        CardManagerMain.SetActive(true);
        CardManagerMain.OnHideAll();
        CardManagerField.SetActive(true);
        CardManagerField.OnHideAll();
    }

    public void GenerateTicket() {
       
        // Prize bands: under 50 gives no prize (50%), 50 to 90 a common prize (40%), 90 to 99.8 a
        // rarer one (9.8%), and the rest the rarest (0.2%).
        float chance = UnityEngine.Random.Range(0f, 100f);
        if(chance < 50){
            winnerTicket = null;
        }
        else if(chance < 90) {
            int rnd = UnityEngine.Random.Range(0, 3);
            winnerTicket = ItemDatabase.GetItem(SAZKARENTIER_WIN_IDS[rnd]);
        }
        else if(chance < 99.8f) {            
            int rnd = UnityEngine.Random.Range(3, 5);
            winnerTicket = ItemDatabase.GetItem(SAZKARENTIER_WIN_IDS[rnd]);
        }
        else {
            winnerTicket = ItemDatabase.GetItem(SAZKARENTIER_WIN_IDS[5]);
        }

        // Splits the prize price into at most three multiples of ten. Example: price 250 gives
        // total10 25; rnd1 might be 70 (totalActual10 7), rnd2 10*Range(0,18) might be 100 (17),
        // and the remainder adds 80, for 250 in all. A price of 255 is split the same way, because
        // the leftover below ten is not placed.
        int money = (winnerTicket == null) ? 0 : winnerTicket.price;
        List<int> moneys10 = new List<int>();

        int total10 = money / 10;
        int totalActual10 = 0;
        int rnd1 = 10 * UnityEngine.Random.Range(0, total10);
        if(rnd1 != 0) {
            moneys10.Add(rnd1);
            totalActual10 += rnd1 / 10;
        }

        int rnd2 = 10 * UnityEngine.Random.Range(0, total10 - totalActual10);
        if(rnd2 != 0) {
            moneys10.Add(rnd2);
            totalActual10 += rnd2 / 10;
        }

        if(totalActual10 < total10) {
            moneys10.Add((total10 - totalActual10) * 10);
        }

       
        // Draws three distinct numbers from 1 to 49; on a duplicate, i-- repeats the same slot.
        List<int> count = new List<int>();
        for(int i = 0; i < mainTicketField.Length; i++) {
            int rndNum = UnityEngine.Random.Range(1, 50);
            if(count.Contains(rndNum)) {
                i--;
                continue;
            }
            count.Add(rndNum);
            mainTicketField[i] = new TicketField(rndNum, 0);
        }
        // Each money chunk is paired with a randomly chosen winning number, and two chunks may
        // share the same number.
        TicketField[] winTickets = new TicketField[moneys10.Count];
        for(int i = 0; i < winTickets.Length; i++) {
            winTickets[i] = new TicketField(count[UnityEngine.Random.Range(0,count.Count)], moneys10[i]);
        }

        // Picks a distinct field position for each money chunk. There are at most three chunks
        // against SIZE positions, so the retry loop ends.
        winnerIndexes.Clear();        
        for(int i = 0; i < moneys10.Count; i++) {
            int rndNum = UnityEngine.Random.Range(0, SIZE);
            if(winnerIndexes.Contains(rndNum)) {
                i--;
                continue;
            }
            winnerIndexes.Add(rndNum);
        }

        // Winning positions take their ticket in the order of winnerIndexes. Every other field
        // gets a number outside the winning three, though such numbers may repeat among
        // themselves, plus a decoy amount.
        for(int i = 0; i < SIZE; i++) {
            if(winnerIndexes.Contains(i)) {
                ticketFields[i] = winTickets[winnerIndexes.IndexOf(i)];
                continue;
            }
            else {
                int rndNum = UnityEngine.Random.Range(1, 50);
                if(count.Contains(rndNum)) {
                    i--;
                    continue;
                }
                // chanceMoney is from 1 to 49: values up to 45 give a small decoy of 10 to 80, and
                // the rest give 200 to 490.
                int chanceMoney = UnityEngine.Random.Range(1, 50);
                int addMoney = 0;
                if(chanceMoney <= 45) {
                    addMoney = UnityEngine.Random.Range(1, 9) * 10;
                }
                else {
                    addMoney = UnityEngine.Random.Range(20, 50) * 10;
                }

                ticketFields[i] = new TicketField(rndNum, addMoney);
            }
        }
    }

    public override HelpPosition GetHelpPosition() {
        return helpPosition;
    }
}
