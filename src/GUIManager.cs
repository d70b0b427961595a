/*
 * Central hub for the game's UI windows: a singleton MonoBehaviour whose Awake wakes the
 * sub-managers and hides the windows, plus static Create/Close pairs for each window. A typical
 * Create checks the window's active flag, stores the world object in a NetSync manager's static
 * field, adds the window's GameObject to UIObjects, gives it KeyManager focus and calls
 * CheckCursor. The matching Close reverses those steps, most also flush buffered experience and
 * set somethingWasClosed. CheckCursor derives isGUIActive from UIObjects and the decorate state,
 * pushes it to the player controller and raises GUILayoutChanged. Awake must run before any static
 * accessor, since they all read through Instance.
 */
using UnityEngine;
using Game.Audio;
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Static accessors dereference Instance without a check, so calling one before Awake or Init has
/// assigned Instance throws a NullReferenceException; only SetCamera, isGUIActive and
/// PermanentCloseAll guard against a missing Instance.
/// </summary>
public class GUIManager : MonoBehaviour
{
    [HideInInspector]
    public TempNPCManager tempNPCManager;

    /// <summary>
    /// Awake calls OnAwake on each of these references that is assigned and logs an error for each
    /// one that is missing; the interacto manager also gets OnReset first.
    /// </summary>
    [Header("ManagersToAwake")]
    public InteractoGlobalManager interactoGlobalManag;
    public KeyManager keyManager;
    public NotificationManager notifManager;
    public ConversationManager conversManager;
    [SerializeField]
    private ConversationObstacleManager obstacleManager;
    public BigNotificationManager bigNotifManager;
    public HUDQuickSlotManager hudQuickSlotManager;
    [Space]
    public HUDMainManager hudMainManager;
    public GameObject hudParts;
    public Canvas myCanvas;
    public DDManager ddManager;

    /// <summary>
    /// Awake overwrites this unconditionally, while Init assigns it only when it is still null.
    /// </summary>
    public static GUIManager Instance;

    /// <summary>
    /// Returns silently when there is no Instance; otherwise hands the camera to the interacto
    /// manager, its transform to the raycast manager, and the camera itself to all three card
    /// managers of the GUIDraretroRentier window. A null camera throws at _cam.transform, after the
    /// interacto manager has already received it.
    /// </summary>
    public static void SetCamera(Camera _cam)
    {
        if (Instance == null) return;
        Instance.interactoGlobalManag.SetCamera(_cam);
        Instance.keyManager.RaycastManag.SetCamera(_cam.transform);

        GUIDraretroRentier.CardManager.LoadManager(_cam);
        GUIDraretroRentier.CardManagerMain.LoadManager(_cam);
        GUIDraretroRentier.CardManagerField.LoadManager(_cam);
    }
    #region GUIControling
    [Header("GUI Controling")]
    public GUISheetItemDetailContent itemDetailContent;
    /// <summary>
    /// Static, so it persists across scene loads; once true, Init no longer assigns Instance.
    /// </summary>
    public static bool isInit = false;

    public float movingSensitivity;
    public static float MovingSensitivity
    {
        get { return Instance.movingSensitivity; }
    }

    public float defaultMoveDelay;
    public static float DefaultMoveDelay
    {
        get { return Instance.defaultMoveDelay; }
    }

    /// <summary>
    /// Raised at the end of every CheckCursor call, so subscribers hear about each opening or
    /// closing that goes through it.
    /// </summary>
    public static event System.Action GUILayoutChanged;
    public static void RaiseGUILayoutChangedEvent()
    {
        // The null check avoids invoking an event that has no subscribers, which would throw.
        if (GUILayoutChanged != null)
        {
            GUILayoutChanged();
        }
    }
    /// <summary>
    /// Set to true by most Close methods; within this class it is reset to false only in Awake.
    /// </summary>
    public static bool somethingWasClosed;
    /// <summary>
    /// Not assigned in this class. SetFPS skips its work when it is null, but StartConvOnPlayer and
    /// the conversation methods dereference it directly.
    /// </summary>
    public static PlayerController fpsScript;

    /// <summary>
    /// Pending experience per skill. Created in Awake, added to by RecieveExp, and turned into
    /// notifications by RecieveExpNotificate (all skills) or SkillLvlUp (one skill).
    /// </summary>
    public static Dictionary<Skill.Type, int> recievedExperiences;

    [SerializeField]
    private Transform inspectorHUDRubBinHidePrefab;
    /// <summary>
    /// Static copy of the inspector prefab, made in Awake so the static CreateHUDRubBinHide can
    /// instantiate it.
    /// </summary>
    static Transform HUDRubBinHidePrefab;
    [HideInInspector]
    public static HUDRubBinHideManager HUDRubBinHide;

    /// <summary>
    /// GameObjects of the windows that are currently open; isGUIActive treats any entry as open UI.
    /// List.Remove drops only the first match, so a GameObject added twice stays listed after a
    /// single removal.
    /// </summary>
    public List<GameObject> UIObjects = new List<GameObject>();

    public static void AddUIObjects(GameObject go)
    {
        Instance.UIObjects.Add(go);
    }

    public static void RemoveUIObjects(GameObject go)
    {
        Instance.UIObjects.Remove(go);
    }
    #endregion

    #region All GUISystem
    /// <summary>
    /// Init only assigns Instance when none exists, and only on the first call per session because
    /// isInit is static.
    /// </summary>
    public void Init()
    {
        if (!isInit)
        {
            if (Instance == null)
                Instance = this;
            isInit = true;
        }
    }

    /// <summary>
    /// One-time setup of window contents, run after Awake. If the cheat editor window is present it
    /// is destroyed at once; afterwards its accessor compares equal to null, so
    /// isGUICheatEditorActive reports false.
    /// </summary>
    public void FirstLoad()
    {
        ddManager.Init();

        GUIInside.Load();
        GUICloset.Load();
        GUIDraretroRentier.Load();
        GUIRestplace.Load();
        GUIPoopplace.Load();
        if (GUICheatEditor != null)
        {
            DestroyImmediate(GUICheatEditor.gameObject);
        }
        GUIUpgradeInterior.Load();
        GUIConversation.reactionManager.optionManager.Init();
        GUIRubBin.Load();

        GUISheet.invmanager.quickSlotArea.Init();
        // Finds the diary's secondary managers tagged DiaryTutor and wakes them. The cast throws
        // if a manager reports that category but is not a GUISheetDiaryTutor.
        for (int i = 0; i < GUISheet.diaryManager.secondaryManagers.Count; i++)
            if (GUISheet.diaryManager.secondaryManagers[i].GetSecondaryCategory() == GUISheetBaseSecondaryManager.Category.DiaryTutor)
                ((GUISheetDiaryTutor)GUISheet.diaryManager.secondaryManagers[i]).OnAwake();

        // The item detail content is hidden before the details are initialised, and CheckCursor
        // then sets the player controller's state for the freshly loaded UI.
        GUISheetItemDetail.Content.Hide();
        GUISheetItemDetail.InitAllDetails(gameObject);
        CheckCursor();
    }

    /// <summary>
    /// Loads the sheet and map contents and refreshes the list of statuses and buffs, then resyncs
    /// the cursor and player state.
    /// </summary>
    public void LoadGUI()
    {
        GUISheet.Load();
        GUISheetStatusesBuffs.Instance.ActualizeListAll();
        GUIMap.Load();
        CheckCursor();
    }

    void Awake()
    {

		// Assigned first because the window accessors used further down in Awake all read through
		// Instance.
		GUIManager.Instance = this;
        // OnReset runs before OnAwake on the interacto manager.
        if (interactoGlobalManag != null)
        {
            interactoGlobalManag.OnReset();
            interactoGlobalManag.OnAwake();
        }
		else
			Debug.LogError("nebyl nalezen InteractoGLobalManager!!");

        if (obstacleManager != null)
            obstacleManager.OnAwake();
        else
            Debug.LogError("nebyl nalezen ConversationObstacleManager!!");

        if (keyManager != null)
            keyManager.OnAwake();
        else
            Debug.LogError("nebyl nalezen keyManager vguimanageru!!");

        if (notifManager != null)
            notifManager.OnAwake();
        else
            Debug.LogError("nebyl nalezen NotificationManager v guimanageru!!");

        if (bigNotifManager != null)
            bigNotifManager.OnAwake();
        else
            Debug.LogError("nebyl nalezen BigNotificationManager v guimanageru!!");

        if (hudQuickSlotManager != null)
            hudQuickSlotManager.OnAwake();
        else
            Debug.LogError("nebyl nalezen HUDQUickSLotManager v guimanageru!!");

        if (itemDetailContent != null)
            itemDetailContent.OnAwake(true);
        else
            Debug.LogError("nebyl nalezen GUISheetItemDetailContent v guimanageru!!");

        // Unlike the managers above, this one has no null check, so a missing reference throws
        // here and the remaining steps of Awake do not run.
        conversManager.OnAwake();

        somethingWasClosed = false;

        Cursor.visible = true;
        // Every window GameObject starts inactive; each Create method then brings up its own
        // window.
        GUISheet.gameObject.SetActive(false);
        GUIRubBin.gameObject.SetActive(false);
        GUIDecorate.gameObject.SetActive(false);
        GUIConversation.gameObject.SetActive(false);
        GUIDialog.gameObject.SetActive(false);
        GUICoffer.gameObject.SetActive(false);
        GUILock.gameObject.SetActive(false);
        GUIInside.gameObject.SetActive(false);
        GUIRestplace.gameObject.SetActive(false);
        GUIPoopplace.gameObject.SetActive(false);

        HUDRubBinHidePrefab = inspectorHUDRubBinHidePrefab;

        // A new dictionary is created on every Awake, dropping any experience still pending from
        // before. RecieveExp called before the first Awake would throw on the null field.
        recievedExperiences = new Dictionary<Skill.Type, int>();
    }

    /// <summary>
    /// Plays the level-up sound and shows the big notification, then flushes only this skill's
    /// pending experience as a normal notification and removes it, so a later RecieveExpNotificate
    /// does not report it again. Example: RecieveExp(skill, 5) then RecieveExp(skill, 3) leaves 8
    /// pending; SkillLvlUp(skill, n) calls AddExp(skill, 8) and clears that entry.
    /// </summary>
    public static void SkillLvlUp(Skill.Type skillType, int newLvl)
    {
        AudioEffects.instance.PlayUISound(AudioHashDatabase.HashLevelUp);
        BigNotificationManager.SkillLvlUp(skillType, newLvl);
        if (recievedExperiences.ContainsKey(skillType))
        {
            NotificationManager.AddExp(skillType, recievedExperiences[skillType]);
            recievedExperiences.Remove(skillType);
        }
    }

    /// <summary>
    /// Adds to the existing total for the skill, or starts a new entry holding value.
    /// </summary>
    public static void RecieveExp(Skill.Type skillType, int value)
    {
        if (recievedExperiences.ContainsKey(skillType))
        {
            recievedExperiences[skillType] += value;

        } else
        {
            recievedExperiences.Add(skillType, value);
        }
    }

    /// <summary>
    /// Does nothing when nothing is pending. Otherwise it sends one notification per skill with its
    /// total, then clears the dictionary.
    /// </summary>
    public static void RecieveExpNotificate()
    {
        if (recievedExperiences.Count == 0)
            return;
        foreach (Skill.Type i in recievedExperiences.Keys)
        {
            NotificationManager.AddExp(i, recievedExperiences[i]);
        }
        // Clearing happens after the loop because changing a dictionary while enumerating its Keys
        // throws.
        recievedExperiences.Clear();
    }

    #region GUIVisibility

    /// <summary>
    /// False when there is no Instance or no open UI object. Otherwise it is true unless the
    /// decorate window is open while the hideout mode is not GUIChoosing and the upgrade interior
    /// window is closed. Example: decorate open in Normal mode with no upgrade window gives false,
    /// so CheckCursor gives the player controller back its normal control while building.
    /// </summary>
    public static bool isGUIActive
    {
        get
        {
            if (Instance == null) return false;

            if (Instance.UIObjects.Count <= 0) return false;

            if (
                  (isGUIDecorateActive && ((Character.hideoutMode == Hideout.Mode.GUIChoosing) || isGUIUpgradeInteriorActive))
                 || (!isGUIDecorateActive))
                return true;

            return false;
        }
    }

    /// <summary>
    /// Only marks the player controller as being in GUI mode; throws if fpsScript is null.
    /// </summary>
    public static void StartConvOnPlayer(ITalkable npc, bool isTempNPC)
    {
        fpsScript.isGUIActive = true;
    }

    /// <summary>
    /// active = true means the player has normal control, so the controller's isGUIActive flag is
    /// set to the opposite of active. isBuilding always mirrors whether the decorate window is
    /// open. Does nothing while fpsScript is null.
    /// </summary>
    public static void SetFPS(bool active)
    {
        if (fpsScript != null)
        {
            fpsScript.isBuilding = isGUIDecorateActive;

            if (active)
                fpsScript.isGUIActive = false;
            else
                fpsScript.isGUIActive = true;
        }
    }

    /// <summary>
    /// Call after every change to UIObjects. An open rubbish-bin hide HUD forces GUI mode even when
    /// isGUIActive is false, because the second SetFPS call overrides the first.
    /// </summary>
    public static void CheckCursor()
    {
        if (!isGUIActive)
            SetFPS(true);
        else
            SetFPS(false);
        if (isHUDHideActive)
            SetFPS(false);
        RaiseGUILayoutChangedEvent();
    }

    /// <summary>
    /// Ends any drag, stops the last minigame with a neutral result, and asks every BaseGUIManager
    /// under this object to close. The true argument includes inactive children. The map is then
    /// closed separately and focus is cleared. Returns silently when there is no Instance.
    /// </summary>
    public static void PermanentCloseAll()
    {
        if (Instance == null) return;

        DDManager.EndDrag();
        if (MiniGame.LastActiveMinigame != null)
        {
            MiniGame.LastActiveMinigame.stopMiniGame(MiniGame.Result.neutral);
            MiniGame.LastActiveMinigame = null;
        }
        BaseGUIManager[] all;
        all = Instance.GetComponentsInChildren<BaseGUIManager>(true);
        for (int i = 0; i < all.Length; i++)
        {
            all[i].WantPermanentCloseGUI();
        }

        if (isGUIMapActive)
            CloseGUIMap();
        KeyManager.SetFocusedGUI(null);
    }
    #endregion
    #endregion

    #region HUDRubBinHideManager
    /// <summary>
    /// Return true if HudRubBinHide is Active
    /// </summary>
    public static bool isHUDHideActive
    {
        get
        {
            return HUDRubBinHide != null;
        }
    }

    /// <summary>
    /// Create HUDRubBinHide
    /// </summary>
    public static void CreateHUDRubBinHide(RubbishBin bin)
    {

        // Only one hide HUD can exist at a time. It is added to UIObjects before CloseGUIRubBin
        // runs, so the CheckCursor inside that close still sees open UI.
        if (HUDRubBinHide == null)
        {
            Transform tranz = Instantiate(HUDRubBinHidePrefab);
            HUDRubBinHide = tranz.GetComponent<HUDRubBinHideManager>();
            AddUIObjects(HUDRubBinHide.gameObject);
            HUDRubBinHide.SetRubBin(bin);

            CloseGUIRubBin();

            CheckCursor();
        }
    }

    /// <summary>
    /// Removes the HUD from UIObjects and asks it to close. isHUDHideActive reads only the static
    /// reference, which this method does not change.
    /// </summary>
    public static void CloseHUDRubBinHide()
    {
        if (isHUDHideActive)
        {
            RemoveUIObjects(HUDRubBinHide.gameObject);
            HUDRubBinHide.CloseHUD();
            somethingWasClosed = true;
            CheckCursor();
        }
    }
    #endregion

    #region GUISheet
    /// <summary>
    /// The fireplace is stored first because the sheet's Fireplace category reads it. The sheet
    /// opens only for a non-null fireplace, and CloseGUISheet clears the stored value.
    /// </summary>
    public static void CreateGUIFirePlace(FirePlace fireT)
    {
        NetSyncManagerFireplace.myFireplace = fireT;
        if (NetSyncManagerFireplace.myFireplace != null)
        {
            CreateGUISheet(GUISheetBasePrimaryManager.Category.Fireplace);
        }
    }
    #endregion

    #region GUIRestplace
    public GUIRestplaceManager gUIRestplace;
    public static GUIRestplaceManager GUIRestplace
    {
        get { return Instance.gUIRestplace; }
    }
    public static bool isGUIRestplaceActive
    {
        get { return GUIRestplace.isActive; }
    }

    /// <summary>
    /// SetRestplace receives true when no rest object is given. The Full status is sent over the
    /// network only for a real rest place. While the window is open, the hideout behaviour tree HUD
    /// is given no hideout; CloseGUIRestplace gives it back.
    /// </summary>
    public static void CreateGUIRestplace(RestplaceNormal restT)
    {
        if (!isGUIRestplaceActive)
        {
            NetSyncManagerRest.myRest = restT;
            GUIRestplace.SetRestplace(restT == null);
            if (restT != null)
                NetSyncManagerRest.Instance.Action_ChangeStatus(NetSyncManagerRest.myRest, NetSyncManagerRest.RestStatus.Full);
            AddUIObjects(GUIRestplace.gameObject);
            KeyManager.SetFocusedGUI(GUIRestplace);



            if (Character.myHideout != null)
                HUDMainManager.Instance.HO_BehaviourTree.SetHideout(null);
            CheckCursor();
        }
    }

    /// <summary>
    /// Besides the usual teardown, this resets the interacto manager and reattaches the player's
    /// hideout to the behaviour tree HUD when there is one.
    /// </summary>
    public static void CloseGUIRestplace()
    {
        if (isGUIRestplaceActive)
        {
            GUIRestplace.gameObject.SetActive(false);
            RemoveUIObjects(GUIRestplace.gameObject);
            KeyManager.SetFocusedGUI(null);
            somethingWasClosed = true;
            InteractoGlobalManager.Instance.SetInteracto(-1, null);
            if (Character.myHideout != null)
                HUDMainManager.Instance.HO_BehaviourTree.SetHideout(Character.myHideout);
            CheckCursor();
        }
    }
    #endregion

    #region GUIPoopplace
    public GUIPoopplaceManager gUIPoopplace;
    public static GUIPoopplaceManager GUIPoopplace
    {
        get { return Instance.gUIPoopplace; }
    }
    public static bool isGUIPoopplaceActive
    {
        get { return GUIPoopplace.isActive; }
    }

    /// <summary>
    /// Unlike the rest place, the Full status is sent for whatever value is stored, including null.
    /// </summary>
    public static void CreateGUIPoopplace(Poopplace poopT)
    {
        if (!isGUIPoopplaceActive)
        {
            NetSyncManagerPoop.myPoop = poopT;
            GUIPoopplace.SetPoopplace(poopT == null);
            NetSyncManagerPoop.Instance.Action_ChangeStatus(NetSyncManagerPoop.myPoop, NetSyncManagerPoop.PoopStatus.Full);
            AddUIObjects(GUIPoopplace.gameObject);
            KeyManager.SetFocusedGUI(GUIPoopplace);
            CheckCursor();
        }
    }

    public static void CloseGUIPoopplace()
    {
        if (isGUIPoopplaceActive)
        {
            GUIPoopplace.gameObject.SetActive(false);
            RemoveUIObjects(GUIPoopplace.gameObject);
            KeyManager.SetFocusedGUI(null);
            somethingWasClosed = true;
            CheckCursor();
        }
    }
    #endregion

    #region GUIConversation

    public GUIConversationManager gUIConversation;
    public static GUIConversationManager GUIConversation
    {
        get { return Instance.gUIConversation; }
    }

    public static bool isGUIConversationActive
    {
        get
        {
            return GUIConversation.isActive;
        }
    }

    /// <summary>
    /// Marks the window active and stores the NPC before anything else. If no conversation is
    /// active a new one is added; a hobo conversation gets its tree reloaded from the NPC's
    /// archetype. The static placeType must be set before StartConversation. The camera focuses on
    /// the NPC's head bone only outside interiors and only for non-temporary NPCs.
    /// </summary>
    public static void CreateGUIConversation(ITalkable npc, bool isInside = false, bool isTempNPC = false)
    {
        if (!isGUIConversationActive)
        {
            GUIConversation.isActive = true;
            GUIConversation.npc = npc;

            AddUIObjects(GUIConversation.gameObject);

            KeyManager.SetFocusedGUI(GUIConversation);

            ConversationActive actConv = npc.GetActiveConversation();

            if (actConv != null && actConv.isHobo)
            {
                npc.GetActiveConversation().myConversationTree = ConversationManager.GetConversation(npc.Archetype());
            }
            else if (actConv == null)
            {
                actConv = npc.AddActiveConversation();
            }

            ConversationActive.placeType = npc.LastVisitedPlace(); 
            GUIConversation.StartConversation(actConv);

            if (!isInside && !isTempNPC)
                fpsScript.FocusOnCharacter(true, npc.GetAnimator().GetBoneTransform(HumanBodyBones.Head));
            CheckCursor();
        }
    }

    /// <summary>
    /// Ending the conversation goes to the server-side AI manager when this peer is the server, and
    /// to the client-side one otherwise. Inside an interior, focus returns to that window and the
    /// buffered experience is left for CloseGUIInside to flush; otherwise it is flushed here and
    /// focus is cleared.
    /// </summary>
    public static void CloseGUIConversation()
    {
        if (isGUIConversationActive)
        {
            RemoveUIObjects(GUIConversation.gameObject);

            fpsScript.enabled = true;
            fpsScript.FocusOnCharacter(false, null);
            ITalkable npc = GUIConversation.activeConversation.myNPC;
            if (SteamP2PManager.isServer)
            {
                AIManagerServer.instance.EndConversation(npc, SteamP2PManager.activeManager.LocalPlayer, null);
            } else
            {
                AIManagerClient.instance.EndConversation(npc);
            }
            GUIConversation.activeConversation.CloseConversation();
            if (isGUIInsideActive)
            {
                KeyManager.SetFocusedGUI(GUIInside);
                GUIInside.ClosedConversation();
            }
            else
            {
                RecieveExpNotificate();
                KeyManager.SetFocusedGUI(null);
            }
            somethingWasClosed = true;
            GUIConversation.gameObject.SetActive(false);
            CheckCursor();
        }
    }

    #endregion

    #region GUIDecorate

    public GUIDecorateManager gUIDecorate;
    public static GUIDecorateManager GUIDecorate
    {
        get { return Instance.gUIDecorate; }
    }
    public static bool isGUIDecorateActive
    {
        get { return GUIDecorate.isActive; }
    }

    /// <summary>
    /// Takes the hideout's interactos out of the interacto manager while decorating; requires
    /// Character.myHideout to be non-null.
    /// </summary>
    public static void CreateGUIDecorate()
    {
        if (!isGUIDecorateActive)
        {
            InteractoGlobalManager.RemoveHideoutInteractos(Character.myHideout.interactos, false);
            GUIDecorate.InitDecorate();
            AddUIObjects(GUIDecorate.gameObject);
            KeyManager.SetFocusedGUI(GUIDecorate);
            CheckCursor();
        }
    }

    /// <summary>
    /// Close GUIDecorate. Using at End of Hideout building.
    /// </summary>
    public static void CloseGUIDecorate()
    {
        // Teardown order: flush experience, release UI and focus, switch the hideout back to
        // Normal mode, restore its interactos, refresh its blockade, hide the window, and finally
        // resync the cursor and the behaviour tree HUD's opacity.
        if (isGUIDecorateActive)
        {
            RecieveExpNotificate();
            RemoveUIObjects(GUIDecorate.gameObject);
            KeyManager.SetFocusedGUI(null);
            Character.hideoutMode = Hideout.Mode.Normal;
            InteractoGlobalManager.AddHideoutInteractos(Character.myHideout.interactos, false);
            InteractoGlobalManager.Instance.SetInteracto(-1, null);
            Character.myHideout.ActualizeBlockade();
            GUIDecorate.gameObject.SetActive(false);

            CheckCursor();
            somethingWasClosed = true;
            HUD_HideoutBehaviourTree.ActualizeOpacity();
        }
    }

    #endregion

    #region GUIDialog
    public GUIDialogManager gUIDialog;
    public static GUIDialogManager GUIDialog
    {
        get { return Instance.gUIDialog; }
    }
    public static bool isGUIDialogActive
    {
        get { return GUIDialog.isActive; }
    }

    /// <summary>
    /// One slot, filled with the focused window when a dialog opens and given focus back on
    /// CloseDialog. The isGUIDialogActive guard keeps a second dialog from overwriting it.
    /// </summary>
    BaseGUIManager lastOpenGUIWindowBeforeDialog;
    /// <summary>
    /// The three dialog variants share this sequence; only the Create* call on the dialog manager
    /// differs. A request made while a dialog is already open is ignored.
    /// </summary>
    public static void CreateGUIDialogYesNo(string text, GUIDialogManager.YesNoListener yesNoListener)
    {
        if (!isGUIDialogActive)
        {
            Instance.lastOpenGUIWindowBeforeDialog = KeyManager.FocusedGUI;
            AddUIObjects(GUIDialog.gameObject);
            GUIDialog.CreateYesNo(text, yesNoListener);
            GUIDialog.gameObject.SetActive(true);
            KeyManager.SetFocusedGUI(GUIDialog);
            CheckCursor();
        }
    }

    /// <summary>
    /// The title comes from the string key for choosing an item count; the money flag and price
    /// coefficient are passed through to the dialog.
    /// </summary>
    public static void CreateGUIDialogSlider(BaseItem item, GUIDialogManager.IDialogForStockable stockableDial, bool wantShowMoney, float priceCoeficient)
    {
        if (!isGUIDialogActive)
        {
            Instance.lastOpenGUIWindowBeforeDialog = KeyManager.FocusedGUI;
            AddUIObjects(GUIDialog.gameObject);
            GUIDialog.CreateStockable(StringsManager.Get("GUIDialog_ChooseCountofItems"), item, stockableDial, wantShowMoney, priceCoeficient);
            GUIDialog.gameObject.SetActive(true);
            KeyManager.SetFocusedGUI(GUIDialog);
            CheckCursor();
        }
    }

    public static void CreateGUIDialogOk(string text, GUIDialogManager.OkListener OkListener)
    {
        if (!isGUIDialogActive)
        {

            Instance.lastOpenGUIWindowBeforeDialog = KeyManager.FocusedGUI;
            AddUIObjects(GUIDialog.gameObject);
            GUIDialog.CreateOk(text, OkListener);
            GUIDialog.gameObject.SetActive(true);
            KeyManager.SetFocusedGUI(GUIDialog);
            CheckCursor();
        }
    }

    /// <summary>
    /// Focus goes back to whichever window had it before the dialog, or to none if that was null.
    /// </summary>
    public static void CloseDialog()
    {
        if (isGUIDialogActive)
        {
            RemoveUIObjects(GUIDialog.gameObject);
            if (Instance.lastOpenGUIWindowBeforeDialog == null)
            {
                CheckCursor();
                KeyManager.SetFocusedGUI(Instance.lastOpenGUIWindowBeforeDialog);
            }
            else
            {
                CheckCursor();
                KeyManager.SetFocusedGUI(Instance.lastOpenGUIWindowBeforeDialog);
            }
            GUIDialog.gameObject.SetActive(false);
        }
    }


    #endregion
    #region GUIHideoutBehaviourManager

    public GUIHideoutBehaviourManager gUIHideoutBehaviour;
    public static GUIHideoutBehaviourManager GUIHideoutBehaviour
    {
        get { return Instance.gUIHideoutBehaviour; }
    }
    public static bool isGUIHideoutBehaviourActive
    {
        get { return GUIHideoutBehaviour.isActive; }
    }

    /// <summary>
    /// The behaviour tree HUD's opacity is refreshed after CheckCursor, both on opening and on
    /// closing.
    /// </summary>
    public static void CreateGUIHideoutBehaviour()
    {
        if (!isGUIHideoutBehaviourActive)
        {
            AddUIObjects(GUIHideoutBehaviour.gameObject);
            GUIHideoutBehaviour.Set();
            GUIHideoutBehaviour.gameObject.SetActive(true);
            KeyManager.SetFocusedGUI(GUIHideoutBehaviour);
            CheckCursor();
            HUD_HideoutBehaviourTree.ActualizeOpacity();
        }
    }

    public static void CloseGUIHideoutBehaviour()
    {
        if (isGUIHideoutBehaviourActive)
        {
            RemoveUIObjects(GUIHideoutBehaviour.gameObject);
            GUIHideoutBehaviour.gameObject.SetActive(false);
            KeyManager.SetFocusedGUI(null);
            CheckCursor();
            HUD_HideoutBehaviourTree.ActualizeOpacity();
        }
    }
    #endregion

    #region GUICoffer

    /// <summary>
    /// Note the field's triple f; the static accessor is spelled GUICoffer.
    /// </summary>
    public GUICofferManager gUICofffer;
    public static GUICofferManager GUICoffer
    {
        get { return Instance.gUICofffer; }
    }
    public static bool isGUICofferActive
    {
        get { return GUICoffer.isActive; }
    }

    /// <summary>
    /// Cleared when the coffer or interior window closes; not set anywhere in this class.
    /// </summary>
    public BaseLocker lastLocker;

    /// <summary>
    /// The locker is stored before CreateGUILocker(0), because that walk reads
    /// NetSyncManagerLocker.myLocker to go through the forced items.
    /// </summary>
    public static void CreateGUICoffer(Coffer _coffer, bool _isConfirmFromServer)
    {
        if (!isGUICofferActive)
        {
            NetSyncManagerLocker.myLocker = _coffer;
            GUICoffer.SetCoffer(_isConfirmFromServer);
            AddUIObjects(GUICoffer.gameObject);
            KeyManager.SetFocusedGUI(GUICoffer);
            CreateGUILocker(0);
            CheckCursor();
        }
    }

    /// <summary>
    /// Closing the coffer also hides and deactivates the closet window.
    /// </summary>
    public static void CloseGUICoffer()
    {
        if (isGUICofferActive)
        {
            RecieveExpNotificate();
            RemoveUIObjects(GUICoffer.gameObject);
            GUICoffer.gameObject.SetActive(false);
            GUICloset.Hide();
            GUICloset.gameObject.SetActive(false);
            KeyManager.SetFocusedGUI(null);
            somethingWasClosed = true;
            CheckCursor();
            Instance.lastLocker = null;
        }
    }
    #endregion
    #region GUIInside

    public GUIInsideManager gUIInside;
    public static GUIInsideManager GUIInside
    {
        get { return Instance.gUIInside; }
    }
    public static bool isGUIInsideActive
    {
        get { return GUIInside.isActive; }
    }

    /// <summary>
    /// Ambient sound hashes are computed once, when the class is first initialised.
    /// </summary>
    static int HashInsideChurch = Audio.StringToHash("amb_Church");
    static int HashInsideAnatoly = Audio.StringToHash("amb_ShopAnatoly");
    static int HashInsideShop = Audio.StringToHash("amb_Shop");
    static int HashInsidePub = Audio.StringToHash("amb_Pub");
    public static void CreateGUIInside(Inside _inside, bool _isCofirmFromServer)
    {
        if (!isGUIInsideActive)
        {

			// Church and Shop each have their own ambient, and Bar shares Pub's. For shops, locker
			// 323 plays a separate ambient and locker 324 plays none. Place types not listed play
			// nothing.
			switch (_inside.myPlaceType)
			{
                case PlaceOfInterest.PlaceType.Church:
                    AudioEffects.instance.PlayInsideAmbient(HashInsideChurch);
                break;
                case PlaceOfInterest.PlaceType.Shop:
                    if (_inside.lockerID == 323)
                        AudioEffects.instance.PlayInsideAmbient(HashInsideAnatoly);
                    else if (_inside.lockerID != 324)
                        AudioEffects.instance.PlayInsideAmbient(HashInsideShop);
                    break;
                case PlaceOfInterest.PlaceType.Bar:
                case PlaceOfInterest.PlaceType.Pub:
                    AudioEffects.instance.PlayInsideAmbient(HashInsidePub);
                    break;
			}
            NetSyncManagerLocker.myLocker = _inside;
            GUIInside.SetInside(_isCofirmFromServer);
            AddUIObjects(GUIInside.gameObject);
            KeyManager.SetFocusedGUI(GUIInside);
            CheckCursor();
        }
    }

    /// <summary>
    /// The ambient stops first. Experience buffered during conversations inside, which
    /// CloseGUIConversation left pending, is flushed here.
    /// </summary>
    public static void CloseGUIInside()
    {
        if (isGUIInsideActive)
        {
            AudioEffects.instance.StopInsideAmbient();
            RecieveExpNotificate();
            GUICloset.Hide();
            GUICloset.gameObject.SetActive(false);
            RemoveUIObjects(GUIInside.gameObject);
            GUIInside.gameObject.SetActive(false);
            KeyManager.SetFocusedGUI(null);
            somethingWasClosed = true;
            CheckCursor();
            Instance.lastLocker = null;
        }
    }
    #endregion
    #region GUIRubBin

    public GUIRubBinManager gUIRubBin;
    public static GUIRubBinManager GUIRubBin
    {
        get { return Instance.gUIRubBin; }
    }

    public static bool isGUIRubBinActive
    {
        get { return GUIRubBin.isActive; }
    }

    /// <summary>
    /// Large bins play the big opening sound, medium bins the M sound, and other sizes play
    /// nothing. The forced-item walk starts after the window has been registered and focused.
    /// </summary>
    public static void CreateGUIRubBin(RubbishBin bin, bool _isConfirmFromServer)
    {
        if (!isGUIRubBinActive)
        {
            if (bin.mySizeType == BaseLocker.SizeType.L)
                AudioEffects.instance.PlayUISound(AudioHashDatabase.HashOpenBinBig);
            else if (bin.mySizeType == BaseLocker.SizeType.M)
                AudioEffects.instance.PlayUISound(AudioHashDatabase.HashOpenBinM);
            GUIRubBin.isMoved = true;
            NetSyncManagerLocker.myLocker = bin;
            GUIRubBin.SetRubBin(_isConfirmFromServer);
            AddUIObjects(GUIRubBin.gameObject);
            KeyManager.SetFocusedGUI(GUIRubBin);
            CreateGUILocker(0);
			CheckCursor();
        }
    }

    public static void CloseGUIRubBin()
    {
        if (isGUIRubBinActive)
        {
            RecieveExpNotificate();
            RemoveUIObjects(GUIRubBin.gameObject);
            GUIRubBin.gameObject.SetActive(false);
            KeyManager.SetFocusedGUI(null);
            somethingWasClosed = true;
            CheckCursor();
        }
    }
    #endregion

    #region GUISheet
    public GUISheet gUISheet;
    public static GUISheet GUISheet
    {
        get { return Instance.gUISheet; }
    }
    public static bool isGUISheetActive
    {
        get { return GUISheet.isActive; }
    }

    /// <summary>
    /// Captured when the sheet opens and given focus back when it closes, so a sheet opened over
    /// another window returns to it.
    /// </summary>
    public  BaseGUIManager lastOpenGUIWindowBeforeSheet;
    static int HashOpenInventory = Audio.StringToHash("Inv_Open");
    static int HashCloseInventory = Audio.StringToHash("Inv_Close");
    public static void CreateGUISheet(GUISheetBasePrimaryManager.Category cat)
    {
        // The sheet does not open while the local player is immortal or the chat is active.
        if (!isGUISheetActive && !SteamP2PManager.activeManager.LocalPlayer.IsImmortal() && !ChatManager.IsActive)
        {
            HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.None);
            Instance.lastOpenGUIWindowBeforeSheet = KeyManager.FocusedGUI;
            // Fireplace refreshes its slots and opens without a sound. Shop and Diary open as
            // themselves, and any other category opens as the inventory.
            if (cat == GUISheetBasePrimaryManager.Category.Fireplace)
            {
                GUISheet.fireplaceManager.ActualizeSlots();
                GUISheet.Init(cat);
            }
            else if (cat == GUISheetBasePrimaryManager.Category.Shop)
            {
				AudioEffects.instance.PlayUISound(HashOpenInventory);
                GUISheet.Init(GUISheetBasePrimaryManager.Category.Shop);
            }
            else if (cat == GUISheetBasePrimaryManager.Category.Diary)
            {
				AudioEffects.instance.PlayUISound(HashOpenInventory);
                GUISheet.Init(GUISheetBasePrimaryManager.Category.Diary);
            } else
            {
				AudioEffects.instance.PlayUISound(HashOpenInventory);
                GUISheet.Init(GUISheetBasePrimaryManager.Category.Inv);
            }

            AddUIObjects(GUISheet.gameObject);
            KeyManager.SetFocusedGUI(GUISheet);
            CheckCursor();
			// The main HUD stays hidden while the sheet is open; CloseGUISheet shows it again.
			HUDMainManager.SetActive(false);
			HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.None);
        }
    }

    public static void CloseGUISheet()
    {
        if (isGUISheetActive)
        {
            // The current manager is cleared before Unchoose runs, so the sheet no longer reports
            // it as current during that call.
            if (GUISheet.actualManager != null)
            {
                GUISheetBasePrimaryManager actual = GUISheet.actualManager;
                GUISheet.actualManager = null;
                actual.Unchoose();
            }

            RecieveExpNotificate();
            RemoveUIObjects(GUISheet.gameObject);
            NetSyncManagerFireplace.myFireplace = null;
            GUISheet.gameObject.SetActive(false);
            somethingWasClosed = true;
            KeyManager.SetFocusedGUI(Instance.lastOpenGUIWindowBeforeSheet);
            CheckCursor();
			HUDMainManager.SetActive(true);
            GUISheetSelectableManager.ChangeSelectedArea(null, -50);
            AudioEffects.instance.PlayUISound(HashCloseInventory);
        }
    }
    #endregion
    #region GUILocker
    /// <summary>
    /// Ignored while the player is immortal or chat is active. A locked locker is unlocked directly
    /// if the inventory holds its key, otherwise unlocking starts if the lock is available. An
    /// unlocked locker asks the network layer to open it. Other statuses only log.
    /// </summary>
    public static void WantInteractWithLocker(BaseLocker locker)
    {
        if (SteamP2PManager.activeManager.LocalPlayer.IsImmortal() || ChatManager.IsActive) return;
        switch (locker.GetLockStatus())
        {
            case Lock.LockStatus.Locked:
                int idInInvForUnlock;
                if (Character.HasLockKey(locker.lockerID, out idInInvForUnlock))
                    NetSyncManagerLock.Instance.Action_Unlock(locker.myLock);
                else if (locker.myLock.isAvailable)
                    NetSyncManagerLock.Instance.Action_StartUnlocking(locker.myLock);
                else
                    Debug.LogError("Lock is not available");
                break;
            case Lock.LockStatus.Unlocked:
                NetSyncManagerLocker.Instance.Action_WantOpenLocker(locker, false);
                break;
            case Lock.LockStatus.InProgress:
                Debug.LogError("Lock is in progress");
                break;
        }
    }

    /// <summary>
    /// Walks the locker's forced items from forceItemIndex recursively. Any exception while reading
    /// the item, such as an index past the end, ends the walk by focusing the locker's own GUI.
    /// Example with [a (delete), b (hidden), c (showable)] from 0: a is removed and index 0 retried
    /// on [b, c]; b is skipped; c opens the forced-item window at index 1. Closing that window
    /// calls CreateGUILocker(2), which is out of range and focuses the locker.
    /// </summary>
    public static void CreateGUILocker(int forceItemIndex)
    {
        BaseLocker.ForceItem forcedItem;
        try
        {
            forcedItem = NetSyncManagerLocker.myLocker.forcedItems[forceItemIndex];
        } catch (System.Exception)
        {
            NetSyncManagerLocker.myLocker.GUI_Focus();
            return;
        }
        bool REALLY_DELETE_IT;
        bool isShowable = forcedItem.IsShowable(out REALLY_DELETE_IT);
        if (REALLY_DELETE_IT)
        {
            // After the removal, the next item moves down into this index, so the same index is
            // tried again instead of being incremented.
            NetSyncManagerLocker.myLocker.forcedItems.Remove(forcedItem);
            CreateGUILocker(forceItemIndex);
        }
        else if (isShowable)
        {
            CreateGUIForcem(forceItemIndex);
        }
        else
        {
            CreateGUILocker(++forceItemIndex);
        }
    }

    public GUIForcemManager gUIForcem;
    public static GUIForcemManager GUIForcem
    {
        get { return Instance.gUIForcem; }
    }
    /// <summary>
    /// Uses the GameObject's own active state rather than an isActive flag.
    /// </summary>
    public static bool isGUIForcemActive
    {
        get { return GUIForcem.gameObject.activeSelf; }
    }
    /// <summary>
    /// If the window is already active nothing opens, so the walk stops there.
    /// </summary>
    static void CreateGUIForcem(int forceItemIndex)
    {
        if (!isGUIForcemActive)
        {
            GUIForcem.SetForceItem(forceItemIndex);
            AddUIObjects(GUIForcem.gameObject);
            KeyManager.SetFocusedGUI(GUIForcem);
            CheckCursor();
        }
    }

    /// <summary>
    /// A permanent close ends the forced-item walk. Otherwise the pre-increment stores index + 1
    /// back into the window's field and resumes the walk from there.
    /// </summary>
    public static void CloseGUIForcem(bool isPermanentClose)
    {
        if (isGUIForcemActive)
        {
            RemoveUIObjects(GUIForcem.gameObject);
            GUIForcem.gameObject.SetActive(false);
            KeyManager.SetFocusedGUI(null);
            somethingWasClosed = true;
            CheckCursor();
            if (!isPermanentClose)
                CreateGUILocker(++GUIForcem.indexForceItem);
        }
    }

    #endregion
    #region GUILock

    public GUILockManager gUILock;
    public static GUILockManager GUILock
    {
        get { return Instance.gUILock; }
    }
    public static bool isGUILockActive
    {
        get { return GUILock.isActive; }
    }

    /// <summary>
    /// The lock is stored on the network manager while the window is open and cleared on close.
    /// </summary>
    public static void CreateGUILock(Lock _lock, bool _isConfirmFromServer)
    {
        if (!isGUILockActive)
        {
            NetSyncManagerLock.Instance.myLock = _lock;
            GUILock.SetLock(_isConfirmFromServer);
            AddUIObjects(GUILock.gameObject);
            KeyManager.SetFocusedGUI(GUILock);
            CheckCursor();
        }
    }

    public static void CloseGUILock()
    {
        if (isGUILockActive)
        {
            NetSyncManagerLock.Instance.myLock = null;
            RemoveUIObjects(GUILock.gameObject);
            GUILock.gameObject.SetActive(false);
            KeyManager.SetFocusedGUI(null);
            somethingWasClosed = true;
            CheckCursor();
        }
    }
    #endregion
    #region GUIUpgradeInterior
    public GUIUpgradeInteriorManager gUIUpgradeInterior;
    public static GUIUpgradeInteriorManager GUIUpgradeInterior
    {
        get { return Instance.gUIUpgradeInterior; }
    }
    public static bool isGUIUpgradeInteriorActive
    {
        get { return GUIUpgradeInterior.isActive; }
    }

    public static BaseGUIManager lastGUIManager_UpgradeInterior;
    /// <summary>
    /// The focused window is remembered in a static field and gets focus back on close. The
    /// behaviour tree HUD is hidden while this window is open.
    /// </summary>
    public static void CreateGUIUpgradeInterior(HideoutInterior _inter, uint slotIndex, Hideout ho = null)
    {
        if (!isGUIUpgradeInteriorActive)
        {
            lastGUIManager_UpgradeInterior = KeyManager.FocusedGUI;
            GUIUpgradeInterior.SetInterior(_inter, slotIndex, ho);
            AddUIObjects(GUIUpgradeInterior.gameObject);
            KeyManager.SetFocusedGUI(GUIUpgradeInterior);
            CheckCursor();
            HUDMainManager.Instance.HO_BehaviourTree.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Has no active check, so every call removes, hides and restores focus. The behaviour tree HUD
    /// comes back only when the player has a hideout.
    /// </summary>
    public static void CloseGUIUpgradeInterior()
    {
        RemoveUIObjects(GUIUpgradeInterior.gameObject);
        GUIUpgradeInterior.gameObject.SetActive(false);
        KeyManager.SetFocusedGUI(lastGUIManager_UpgradeInterior);
        somethingWasClosed = true;
        CheckCursor();
        if (Character.myHideout != null)
            HUDMainManager.Instance.HO_BehaviourTree.gameObject.SetActive(true);
    }
    #endregion
    #region GUIMinigame
    public GUIMinigameManager gUIMinigame;
    public static GUIMinigameManager GUIMinigame
    {
        get { return Instance.gUIMinigame; }
    }
    public static bool isGUIMinigameActive
    {
        get { return GUIMinigame.isActive; }
    }

    public static  void CreateGUIMinigame(int fieldDifficulty, int speedDificulty, MiniGame.OnMiniGameResultListener onMinigameResListener, string description, MiniGame.GameType gameType)
    {
        if (!isGUIMinigameActive)
        {
            GUIMinigame.SetMinigame(fieldDifficulty, speedDificulty, onMinigameResListener, description, gameType);
            AddUIObjects(GUIMinigame.gameObject);
            KeyManager.SetFocusedGUI(GUIMinigame);
            CheckCursor();
        }
    }
    /// <summary>
    /// Focus goes to the rubbish-bin window when a bin is stored on the locker manager, and to the
    /// sheet otherwise.
    /// </summary>
    public static void CloseGUIMinigame()
    {
        if (isGUIMinigameActive)
        {
            RemoveUIObjects(GUIMinigame.gameObject);
            GUIMinigame.gameObject.SetActive(false);
            if (NetSyncManagerLocker.myRubbin == null)
            {
                KeyManager.SetFocusedGUI(GUISheet);
            } else
            {
                KeyManager.SetFocusedGUI(GUIRubBin);
            }
            somethingWasClosed = true;
            CheckCursor();
        }
    }
    #endregion

    #region GUIClosetManager

    public GUIClosetManager gUICloset;
    public static GUIClosetManager GUICloset
    {
        get { return Instance.gUICloset; }
    }
    /// <summary>
    /// No Create or Close here; the closet is hidden when the coffer or interior window closes.
    /// </summary>
    public static bool isGUIClosetActive
    {
        get { return GUICloset.gameObject.activeSelf; }
    }
    #endregion
    #region GUIMapManager
    public GUIMapManager gUIMap;
    public static GUIMapManager GUIMap
    {
        get { return Instance.gUIMap; }
    }
    public static bool isGUIMapActive
    {
        get { return GUIMap.isActive; }
    }

    /// <summary>
    /// Without a map item, only a big notification is shown. Neither this method nor CloseGUIMap
    /// touches UIObjects, focus or CheckCursor.
    /// </summary>
    public static void CreateGUIMap()
    {
        if(!isGUIMapActive)
        {
            if (!Character.HasMap())
            {
                BigNotificationManager.ShowText("BigNotif_youMustHaveAMap", StringsManager.Get("BigNotif_youMustHaveAMap"));
                return;
            }
            GUIMap.Show();
        }
    }

    public static void CloseGUIMap()
    {
        if (isGUIMapActive)
        {
            GUIMap.gameObject.SetActive(false);
            GUIMap.isActive = false;
        }
    }
    #endregion
    #region GUIDraretroRentierManager

    public GUIDraretroRentierManager gUIDraretroRentier;
    public static GUIDraretroRentierManager GUIDraretroRentier
    {
        get { return Instance.gUIDraretroRentier; }
    }
    public static bool isGUIDraretroRentierActive
    {
        get { return GUIDraretroRentier.isActive; }
    }

    /// <summary>
    /// SetTicket prepares the window before it is registered and focused.
    /// </summary>
    public static void CreateGUIDraretroRentier()
    {
        if (!isGUIDraretroRentierActive)
        {
            GUIDraretroRentier.SetTicket();
            AddUIObjects(GUIDraretroRentier.gameObject);
            KeyManager.SetFocusedGUI(GUIDraretroRentier);
            CheckCursor();
        }
    }

    /// <summary>
    /// Focus returns to the sheet when it is open; otherwise no window keeps it.
    /// </summary>
    public static void CloseGUIDraretroRentier()
    {
        if (isGUIDraretroRentierActive)
        {
            RemoveUIObjects(GUIDraretroRentier.gameObject);
            GUIDraretroRentier.gameObject.SetActive(false);
            if (GUISheet.isActive)
            {
                KeyManager.SetFocusedGUI(GUISheet);
            }
            else
            {
                KeyManager.SetFocusedGUI(null);
            }
            somethingWasClosed = true;
            CheckCursor();
        }
    }
    #endregion
    #region GUICheatEditorManager
    public GUICheatEditorManager gUICheatEditor;
    public static GUICheatEditorManager GUICheatEditor
    {
        get { return Instance.gUICheatEditor; }
    }
    /// <summary>
    /// The null check covers the editor having been destroyed in FirstLoad.
    /// </summary>
    public static bool isGUICheatEditorActive
    {
        get
        {
            if (GUICheatEditor == null) return false;
            return GUICheatEditor.isActive;
        }
    }

    public BaseGUIManager lastActiveGUI_BeforeCheatEditor;
    public static void CreateGUICheatEditor()
    {
    }

    public static void CloseGUICheatEditor()
    {
    }
    #endregion
}
