/*
 * Reads player-one input each frame and turns it into game actions. It also registers on-screen
 * help prompts with HelpManager whenever a wrapper with a description argument is polled. Update
 * runs a fixed chain of gates in order: awake check, global HUD updates, the quick-slot bar and
 * Escape, the pause menu, death, chat, then map, decorate, inventory/diary and finally NPC
 * interaction through RaycastManag. Most branches that open a screen return at once, so at most
 * one of those screens opens per frame. SetFocusedGUI owns the static FocusedGUI, and any focused
 * GUI blocks everything after the chat key.
 */
using UnityEngine;
using TeamUtility.IO;
using Steamworks;

/// <summary>
/// SINGLETON
/// 
/// Handle the inputs
/// </summary>
public class KeyManager : MonoBehaviour {
	/// <summary>
	/// Names handed straight to InputManager, so each value has to match a configured input name,
	/// including the spaces in Mouse X and Mouse Y.
	/// </summary>
	public class TypeAction {
		public const string Horizontal = "Horizontal";
		public const string Vertical = "Vertical";
		public const string MouseX = "Mouse X";
		public const string MouseY = "Mouse Y";
		public const string Interact = "Interact";
		public const string Jump = "Jump";
		public const string Inventory = "Inventory";
		public const string Run = "Run";
		public const string StartDecorate = "StartDecorate";
		public const string Cancel = "Cancel";
		public const string Help = "Help";
		public const string DecorateInteractRemove = "DecorateInteractRemove";
		public const string DecorateInteractRelocate = "DecorateInteractRelocate";
		public const string DecorateInteractInspect = "DecorateInteractInspect";
		public const string DecorateHoldToChoose = "DecorateHoldToChoose";
		public const string DecorateChangeModel = "DecorateChangeModel";
		public const string DecorateChooseHorizontal = "DecorateChooseHorizontal";
		public const string DecorateChooseVertical = "DecorateChooseVertical";
		public const string DecorateBuildItem = "DecorateBuildItem";
		public const string DecorateRotate = "DecorateRotate";
		public const string RubbinPickItem = "RubbinPickItem";
		public const string RubbinChooseHorizontal = "RubbinChooseHorizontal";
		public const string RubbinChooseVertical = "RubbinChooseVertical";
		public const string GUIScrollListHorizontal = "GUIScrollListHorizontal";
		public const string GUIScrollListVertical = "GUIScrollListVertical";
		public const string GUISheetNextPrimary = "GUISheetNextPrimary";
		public const string GUISheetPreviousPrimary = "GUISheetPreviousPrimary";
		public const string GUIChooseSecondaryCategory = "GUIChooseSecondaryCategory";
		public const string GUIChoosePrimaryCategory = "GUIChoosePrimaryCategory";
		public const string GUISheetSlotPressA = "GUISheetSlotPressA";
		public const string GUISheetSlotPressX = "GUISheetSlotPressX";
		public const string GUISheetSlotPressY = "GUISheetSlotPressY";
		public const string GUIConversationSkipReaction = "GUIConversationSkipReaction";
		public const string GUIConversationChoseOption = "GUIConversationChoseOption";
		public const string GUIConversationStopMinigame = "GUIConversationStopMinigame";
		public const string GUIConversationCancel = "GUIConversationCancel";
		public const string GUIConversationChooseItem = "GUIConversationChooseItem";
		public const string GUISheetScrollWheel = "GUISheetScrollWheel";
		public const string GUIDialogConfirm = "GUIDialogConfirm";
		public const string GUIDialogCancel = "GUIDialogCancel";
		public const string Map = "Map";
		public const string QuickSlot1 = "QuickSlot1"; 
		public const string QuickSlot2 = "QuickSlot2"; 
		public const string QuickSlot3 = "QuickSlot3"; 
		public const string QuickSlot4 = "QuickSlot4"; 
	}

	/// <summary>
	/// Assigned in OnAwake, not in Awake, so it stays null until something calls OnAwake.
	/// </summary>
	public static KeyManager Instance;
	/// <summary>
	/// Its target is read by Update, so OnAwake must run first to build the layer mask it casts
	/// with.
	/// </summary>
	public RaycastManager RaycastManag;
	public static BaseGUIManager FocusedGUI;

	/// <summary>
	/// Sums the axes named act plus an index from 0 to count-1; for count 3 it adds act0, act1 and
	/// act2, and for count 0 or less it returns 0.
	/// </summary>
	public static float GetMultipleAxis(string act, int count) {
		float retF = 0f;
		for (int a = 0; a < count; a++) {
			retF += InputManager.GetAxis(act + a, PlayerID.One);
		}
		return retF;
	}

	public static bool IsHotSlotPressed(int hotSlotID) {
		// Slots 3 and 4 answer to the Map axis at exactly -1, and slots 1 and 2 answer to it at
		// exactly +1.
		int dir = (hotSlotID == 3 || hotSlotID == 4) ? -1 : 1;
		// Only exact values of the Map axis count, so a partly tilted axis presses no slot.
		return InputManager.GetButtonDown("HotSlot"+hotSlotID.ToString(), PlayerID.One) || InputManager.GetAxis("Map", PlayerID.One) == dir;
	}

	/// <summary>
	/// Returns the lowest pressed slot from 1 to 4, or 0 if none. A Map axis of +1 therefore gives
	/// 1 and -1 gives 3, unless a lower slot's own button is down.
	/// </summary>
	public static int GetHotSlotPressedIndex() {
		for (int a = 1; a <= 4; a++) {
			if (IsHotSlotPressed(a)) {
				return a;
			}
		}
		return 0;
	}

	/// <summary>
	/// The help entry is registered on every call, whether the button is pressed or not. The key is
	/// Input_ plus the action, plus _ and the description when one is given; Interact with Open
	/// gives Input_Interact_Open.
	/// </summary>
	public static bool GetButtonDown(string btnAction, string description, HelpManager.ActionOnClickHelp actionOnClick) {
		bool isOn = InputManager.GetButtonDown(btnAction, PlayerID.One);
			if (description == string.Empty) {
				HelpManager.AddAction(btnAction, "Input_" + btnAction, actionOnClick);
			} else {
				HelpManager.AddAction(btnAction, "Input_" + btnAction + "_" + description, actionOnClick);
			}
		return isOn;
	}

	/// <summary>
	/// Polls the button's release while registering its help entry with AddUpAction, using the same
	/// key rule as GetButtonDown.
	/// </summary>
	public static bool GetButtonUp(string btnAction, string description) {
		bool isOn  = InputManager.GetButtonUp(btnAction, PlayerID.One);
			if (description == string.Empty) {
				HelpManager.AddUpAction(btnAction, "Input_" + btnAction);
			} else {
				HelpManager.AddUpAction(btnAction, "Input_" + btnAction + "_" + description);
			}
		return isOn;
	}

	public static bool GetButtonDown(string btnAction) {
		return InputManager.GetButtonDown(btnAction, PlayerID.One);
	}

	/// <summary>
	/// Detection is still a plain button-down, and only the help entry is registered as a hold
	/// action.
	/// </summary>
	public static bool GetButtonDownHold(string btnAction, string description) {
		bool isOn = InputManager.GetButtonDown(btnAction, PlayerID.One);
			if (description == string.Empty) {
				HelpManager.AddHoldAction(btnAction, "Input_" + btnAction);
			} else {
				HelpManager.AddHoldAction(btnAction, "Input_" + btnAction + "_" + description);
			}
		return isOn;
	}

	/// <summary>
	/// Registers the axis as a help action with no click callback before returning its raw value.
	/// </summary>
	public static float GetAxis(string axisAction, string description) {
		float retFloat = InputManager.GetAxis(axisAction, PlayerID.One);
			if (description == string.Empty) {
				HelpManager.AddAction(axisAction, "Input_" + axisAction, null);
			} else {
				HelpManager.AddAction(axisAction, "Input_" + axisAction + "_" + description, null);
			}
		return retFloat;
	}

	public static float GetAxis(string axisAction) {
		float retFloat = InputManager.GetAxis(axisAction, PlayerID.One);
		return retFloat;
	}


	/// <summary>
	/// Clears isFocused on the previous GUI before switching, so only the newest GUI passed here
	/// stays marked.
	/// </summary>
	public static void SetFocusedGUI(BaseGUIManager focus) {
		if (FocusedGUI != null) {
			FocusedGUI.isFocused = false;
		}
		
		// With no focus the pointer icon comes back and help is reset, and with a focus the help
		// moves to that GUI and the icon is hidden.
		if (focus == null) {
			FocusedGUI = null;
			HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.NoneWithPointer);
			HelpManager.SetPosition(null);
		} else {
			FocusedGUI = focus;
			FocusedGUI.isFocused = true;
			HelpManager.SetPosition(FocusedGUI.GetHelpPosition());
			HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.None);
		}
	}
	
	public void OnAwake() {
		Instance = this;
		RaycastManag.OnAwake();
	}

	/// <summary>
	/// The order of checks matters: each return ends the frame, so input matched early takes
	/// priority over everything below it.
	/// </summary>
	private void Update() {
		if (!Character.isAwake) return;
		if (Input.GetKeyDown(KeyCode.F10)) GUIManager.PermanentCloseAll();
		// These three managers and the HUD update every awake frame, even while menus are open.
		GUIManager.Instance.interactoGlobalManag.MyUpdate();
		GUIManager.Instance.notifManager.MyUpdate();
		GUIManager.Instance.bigNotifManager.MyUpdate();

		if (HUDMainManager.isActive) {
			HUDMainManager.MyUpdate ();
		}

		// The quick-slot bar only runs when no menu, GUI, decorate screen, map or chat is open and
		// the local player is not immortal; Escape opens the escape menu only in this state.
		if (!GUIMenuManager.isActive && !GUIManager.isGUIActive && !GUIManager.isGUIDecorateActive && !GUIManager.isGUIMapActive && !ChatManager.IsActive && Steamworks.SteamP2PManager.activeManager.LocalPlayer.IsImmortal() == false) {
			if (!GUIManager.Instance.hudQuickSlotManager.isActive) {
				GUIManager.Instance.hudQuickSlotManager.SetActive(true);
			}
			GUIManager.Instance.hudQuickSlotManager.MyUpdate();
			if (Input.GetKeyDown(KeyCode.Escape)) {
				GUIMenuManager.Instance.OnCreateEscape();
				return;
			}
		} else {
			// While chat is open the bar keeps its current visibility and is not hidden.
			if (GUIManager.Instance.hudQuickSlotManager.isActive && !ChatManager.IsActive) {
				GUIManager.Instance.hudQuickSlotManager.SetActive(false);
			}
		}
		

		// Everything after this point is skipped while the pause menu is open.
		if (GUIMenuManager.isActive) {
			return;
		}
		
		// A health of exactly 0 triggers Die every frame this is reached.
		if (Character.Instance.health.GetValue() == 0) {
			Character.Instance.Die();
			return;
		}

		if (Input.GetKeyDown(KeyCode.T)){
			ChatManager.ChatActive(true);
		}

		// All further input needs no focused GUI and a closed map.
		if (FocusedGUI == null && !GUIManager.isGUIMapActive) {
			// The Map axis opens the map only at exactly +1, the same value IsHotSlotPressed
			// treats as slot 1 or 2.
			if (InputManager.GetAxis("Map", PlayerID.One) == 1f || InputManager.GetButtonDown("Map", PlayerID.One)) {
				if (!ChatManager.IsActive) {
					GUIManager.CreateGUIMap();
					return;
				}
			}

			// Decorating needs the player's hideout, no fight mode, a mortal player and closed
			// chat.
			if (Character.myHideout != null && !GUIManager.fpsScript.InFightMode() && Steamworks.SteamP2PManager.activeManager.LocalPlayer.IsImmortal() == false && !ChatManager.IsActive) {
				// Opening the decorate GUI does not end the frame, so the checks below still run.
				if (GetButtonDown(TypeAction.StartDecorate, string.Empty, null)) {
					GUIManager.CreateGUIDecorate();
				}
				if (Character.hideoutMode == Hideout.Mode.Normal && !GUIManager.isGUIHideoutBehaviourActive) {
					HUDMainManager.Instance.goDecorateHelp_AddBehaviour.SetActive(true);
					// In Normal mode the add-behaviour hint is shown, and X asks the network
					// manager for behaviours.
					if (GetButtonDown(TypeAction.GUISheetSlotPressX)) {
						NetSyncManagerHideout.Instance.Action_WantBehaviours();
						return;
					}
				} else {
					HUDMainManager.Instance.goDecorateHelp_AddBehaviour.SetActive(false);
				}
			}

			if (Character.hideoutMode == Hideout.Mode.Normal && !GUIManager.isHUDHideActive && !GUIManager.isGUIConversationActive && !ChatManager.IsActive) {
				
				if (InputManager.GetAxis("Inventory", PlayerID.One) == 1f || InputManager.GetButtonDown("Inventory", PlayerID.One)) {
					GUIManager.CreateGUISheet(GUISheetBasePrimaryManager.Category.Inv);
					return;
				} else if (MainManager.config.tutorialWasFound && InputManager.GetButtonDown("Help", PlayerID.One)) {
					GUIManager.CreateGUISheet(GUISheetBasePrimaryManager.Category.Diary);
					return;
				} else if (!MainManager.config.tutorialWasFound && GetButtonDown("Help", string.Empty, null)) {
					GUIManager.CreateGUISheet(GUISheetBasePrimaryManager.Category.Diary);
					MainManager.config.tutorialWasFound = true;
					MainManager.ChangedOptions();
					return;
				}

			}

			// After something was closed, raycasting and interaction wait one frame, and the flag
			// is cleared at the end of this block.
			if (!GUIManager.somethingWasClosed && !GUIManager.fpsScript.InFightMode() && !ChatManager.IsActive) {
				RaycastManag.MyUpdate();
				if (RaycastManag.target != null && !GUIManager.isGUIActive) {
					// NPC interaction needs the NPC tag and the player standing on the ground.
					if (RaycastManag.target.CompareTag("NPC") && !GUIManager.isGUIActive && GUIManager.fpsScript.OnGround) {
						
						// The server gets the conversation state at once from AIManagerServer,
						// while a client only starts the request and registers a listener for the
						// reply.
						if (SteamP2PManager.isServer) {
							BehaviorServer script = RaycastManag.target.GetComponent<BehaviorServer>();
							ITalkable npc = script;
							HUDInteractiveIcon.SetType(HUDInteractiveIcon.IconType.NPC, null, "Interact", string.Empty, string.Empty);
							if (GetButtonDown("Interact") == true) {
								// The NPC refuses if the player is not tolerated by its archetype,
								// or if it is a plain NPC with 0 patience; then patience is forced
								// to 0 and a reaction plays at its head bone.
								if (!Character.IsTolerant(npc.Archetype()) || (npc.GetPatiencePoints() == 0 && npc.GetCharType() == NPCAttributes.CharType.NPC)) {
									npc.SetPatiencePoints(0);
									ResponseManager.instance.StartResponse(npc.GetAnimator ().GetBoneTransform (HumanBodyBones.Head));
								} else {
									GUIManager.StartConvOnPlayer(npc, false);
									ConversationState _msg = AIManagerServer.instance.StartConversation(script, SteamP2PManager.activeManager.LocalPlayer);
									if (_msg == ConversationState.ready) {
										GUIManager.fpsScript.LookAt(npc);
										GUIManager.CreateGUIConversation(npc, false, false);
									} else {
										// If the conversation is not ready, the player's
										// GUI-active flag is cleared again.
										GUIManager.fpsScript.isGUIActive = false;
									}
								}
							}
						} else {
							if (GUIManager.fpsScript.enabled) {
								BehaviorClient script = RaycastManag.target.GetComponent<BehaviorClient>();
								ITalkable npc = script;
								HUDInteractiveIcon.SetType(HUDInteractiveIcon.IconType.NPC, null, "Interact", string.Empty, string.Empty);
								if (GetButtonDown("Interact") == true) {
									if (!Character.IsTolerant(npc.Archetype()) || (npc.GetPatiencePoints() == 0 && npc.GetCharType() == NPCAttributes.CharType.NPC)) {
										npc.SetPatiencePoints(0);
										ResponseManager.instance.StartResponse(npc.GetAnimator().GetBoneTransform(HumanBodyBones.Head));
									} else {
										GUIManager.StartConvOnPlayer(npc, false);
										AIManagerClient.instance.StartConversation(script);
										AIManagerClient.instance.RegisterConversationListener(script);
									}
								}
							}
						}
					}
				} else {
					// The pointer icon is restored when nothing is hit or a GUI is active.
					HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.NoneWithPointer);
				}
			}
			// The flag is only reset while this block is reached, so it stays set as long as a GUI
			// is focused or the map is open.
			GUIManager.somethingWasClosed = false;
		}
	}
}
