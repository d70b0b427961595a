/*
 * Runs the lockpicking minigame for the lock held by NetSyncManagerLock. SetLock shows one slot
 * per combination entry. Once the server confirms, Update reads a horizontal axis and tries move 1
 * for left or move 0 for right against the current slot. A correct move slides the pointer to the
 * next slot over 15 frames, and a correct last slot grants lockpicking experience by lock type and
 * requests the unlock. A wrong move either keeps progress, with a chance that rises with skill
 * level, or costs a bobby pin and restarts from the first slot. actualLockSlotAnim acts as a busy
 * marker: while it is set, no new attempt starts, and the result coroutines clear it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Audio;
using TMPro;

public class GUILockManager : BaseGUIManager {
    public Transform pointerGO;
    public float pointerLeftX;
    public float pointerRightX;

    public float pointerMoveDirection;
    /// <summary>
    /// Distance added to the pointer's x each frame during a slide, set by MovePointer.
    /// </summary>
    public float pointerMoveStep;

    public bool pointerIsInMove;
    public int pointerCountSteps;
    /// <summary>
    /// Frames per slide; MovePointer divides the slot distance by this.
    /// </summary>
    public int pointerMaxCountSteps = 15;

    public float pointerTargetX;

    public const uint BOBBYPIN_ITEMID = 208;
    public int actualPins;

    public TextMeshProUGUI bobbyPinTitleTxt;
    public TextMeshProUGUI bobbyPinValueTxt;
    public TextMeshProUGUI txtShowNotEnoughPins;

    public GUILockSlot[] allSlots;
    public List<GUILockSlot> slots;

    /// <summary>
    /// Edge detection: after an attempt, input is ignored until the axis returns to 0, so holding
    /// the stick counts once.
    /// </summary>
    private bool wasMoved;
    public int actualSlotIndex;

    public bool confirmFromServer;
    public bool outofPins;


    private float actualMove;
    /// <summary>
    /// Non-null while a wrong-move animation plays; TryUnlockSlot and SetSlotResult return early
    /// while it is set.
    /// </summary>
    public Animator actualLockSlotAnim;

    public GUILockSlot.TypeResult actualResult;

    [Header("HelpPosition")]
    public HelpPosition helpPosition;
    public void EndLockGUI(bool isPermanent) {
        GUIManager.GUILock.CloseGUI();
    }

    public override void CloseGUI() {
        // Resetting the index and busy marker lets the next SetLock start at the first slot.
        actualSlotIndex = 0;
        actualLockSlotAnim = null;
        GUIManager.CloseGUILock();
        BaseCloseGUI();
    }

    public override void PermanentCloseGUI() {
        NetSyncManagerLock.Instance.Action_CancelUnlocking(true);
    }
    public void SetLock(bool _isConfirmFromServer) {
        outofPins = false;
        bobbyPinTitleTxt.text = StringsManager.Get("GUILock_bobbyPins_Title") + ":";

        confirmFromServer = _isConfirmFromServer;
        txtShowNotEnoughPins.gameObject.SetActive(false);

        Init();

        actualPins = Character.GetCountPins();

        slots.Clear();
        // Each combination value becomes the slot's required move. Slots past the lock's SIZE are
        // hidden, and combination entries past allSlots are never used.
        for (int i = 0; i < allSlots.Length;i++) {
            if (i < NetSyncManagerLock.Instance.myLock.SIZE) {
                allSlots[i].Init(NetSyncManagerLock.Instance.myLock.combination[i]);
                allSlots[i].gameObject.SetActive(true);
                slots.Add(allSlots[i]);
            } else {
                allSlots[i].gameObject.SetActive(false);
            }
        }
        pointerGO.position = slots[actualSlotIndex].transform.position;
        pointerGO.gameObject.SetActive(true);
        bobbyPinValueTxt.text = actualPins.ToString();
        bobbyPinValueTxt.gameObject.SetActive(true);
        this.gameObject.SetActive(true);
        actualSlotIndex = 0;
    }

    public void ConfirmFromServer() {
        // Reapplies the combination and clears any busy marker and slide, so play resumes from a
        // clean state.
        ActualizeSlots();
        actualLockSlotAnim = null;
        pointerIsInMove = false;

        confirmFromServer = true;
    }

    public void ActualizeSlots() {
        slots.Clear();
        for (int i = 0; i < allSlots.Length; i++) {
            if (i < NetSyncManagerLock.Instance.myLock.SIZE) {
                allSlots[i].Init(NetSyncManagerLock.Instance.myLock.combination[i]);
                allSlots[i].gameObject.SetActive(true);
                slots.Add(allSlots[i]);
            } else {
                allSlots[i].gameObject.SetActive(false);
            }
        }
    }

    private void Awake() {
        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        // Called once after subscribing so the texts are filled immediately.
        StringsManager_LanguageChanged();
    }

    private void StringsManager_LanguageChanged() {
        bobbyPinTitleTxt.text = StringsManager.Get("GUILock_bobbyPins_Title") + ":";
        txtShowNotEnoughPins.text = StringsManager.Get("GUILock_bobbyPins_Outof");
    }

    void Update() {
        BaseUpdate();
        if (isFocused) {
            if (confirmFromServer) {
                if (!outofPins) {
                    if (pointerIsInMove) {
                        // Slide: after each step the count rises, and once it passes
                        // pointerMaxCountSteps, StopPointer snaps to the target. With a step of 10
                        // toward 150 from 0, x reaches 160 on the 16th frame and is snapped back
                        // to 150.
                        pointerGO.position = new Vector3(pointerGO.position.x + pointerMoveStep, pointerGO.position.y, 0f);
                        pointerCountSteps++;
                        if (pointerCountSteps > pointerMaxCountSteps) {
                            StopPointer();
                        }
                    } else {
                        // Between slides the pointer is pinned to the current slot.
                        pointerGO.position = slots[actualSlotIndex].transform.position;

                        if (actualLockSlotAnim == null) {
                            actualMove = KeyManager.GetMultipleAxis("RubbinChooseHorizontal", 2);
                            if (!wasMoved) {
                                // Negative axis tries move 1 and positive tries move 0. The return
                                // skips the Cancel check for that frame.
                                if (actualMove < 0f) {
                                    TryUnlockSlot(1);
                                    return;
                                } else if (actualMove > 0f) {
                                    TryUnlockSlot(0);
                                    return;
                                }
                            } else {
                                if (actualMove == 0f) {
                                    wasMoved = false;
                                }
                            }
                        }

                        // Cancel is read only when no slide is running, pins remain and the server
                        // has confirmed.
                        if (KeyManager.GetButtonDown("Cancel")) {
                            NetSyncManagerLock.Instance.Action_CancelUnlocking();
                        }
                    }
                }
            }
        }
    }

    public void TryUnlockSlot(int typeMove) {
        if (actualLockSlotAnim != null) {
            return;
        }

        wasMoved = true;

        // The slot compares the move with its required type from the combination.
        bool result = slots[actualSlotIndex].TryUnlock(typeMove);

        if (result) {
            // Success on the last slot, e.g. index 3 when SIZE is 4, finishes the lock.
            // SetSlotResult is not called, so the index never moves past the last slot.
            if (actualSlotIndex == NetSyncManagerLock.Instance.myLock.SIZE - 1) {
                int exp;
                // Type L uses the hard-lock amount, M the medium, and any other type the easy one.
                if (NetSyncManagerLock.Instance.myLock.myLockType == Lock.LockType.L) {
                    exp = GameConfiguration.goldenConfig.skill.lockpick_expForHardLock;
                } else if (NetSyncManagerLock.Instance.myLock.myLockType == Lock.LockType.M) {
                    exp = GameConfiguration.goldenConfig.skill.lockpick_expForMediumLock;
                } else {
                    exp = GameConfiguration.goldenConfig.skill.lockpick_expForEasyLock;
                }

                Character.GetSkill(Skill.Type.LockPicking).AddExp(exp);
                GUIManager.RecieveExp(Skill.Type.LockPicking, exp);
                NetSyncManagerLock.Instance.Action_Unlock(NetSyncManagerLock.Instance.myLock);
            } else {
                AudioEffects.instance.PlayUISound(AudioHashDatabase.HashLockpickGood);
                SetSlotResult(GUILockSlot.TypeResult.Success);
            }
        } else {
            // Random.Range(int, int) excludes the maximum, so ran is 0 to 9. At skill level 3,
            // values 0 to 2 pass, a 30% chance. Level 0 never passes and level 10 or more always
            // does.
            int ran = Random.Range(0, 10);
            if (ran < Character.GetSkill(Skill.Type.LockPicking).actualLvl) {
                AudioEffects.instance.PlayUISound(AudioHashDatabase.HashLockpickRetry);
                SetSlotResult(GUILockSlot.TypeResult.WrongWithChance);
            } else {
                AudioEffects.instance.PlayUISound(AudioHashDatabase.HashLockpickBad);
                // The pin is spent first. At zero pins the out-of-pins coroutine starts, but the
                // Bad result below still runs.
                Character.RemovePin();
                actualPins = Character.GetCountPins();
                if (actualPins == 0) {
                    StartCoroutine(ShowNotEnoughPins());
                }
                bobbyPinValueTxt.text = actualPins.ToString();

                SetSlotResult(GUILockSlot.TypeResult.Bad);
            }
        }
    }

    public void SetSlotResult(GUILockSlot.TypeResult _result) {
        if (actualLockSlotAnim != null) {
            return;
        }

        actualResult = _result;
        switch (actualResult) {
            case GUILockSlot.TypeResult.Bad:
                // The wrong arrow is mirrored on Y when the slot expects move 0 and unrotated when
                // it expects 1.
                if (slots[actualSlotIndex].typeSlot == 1) {
                    slots[actualSlotIndex].imgWrongArrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);
                } else {
                    slots[actualSlotIndex].imgWrongArrow.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                }
                // The busy marker and animation are set only while the slot is active;
                // ShowNotEnoughPins hides slots, and ResultBad still runs either way.
                if (slots[actualSlotIndex].gameObject.activeInHierarchy) {
                    actualLockSlotAnim = slots[actualSlotIndex].anim;
                    slots[actualSlotIndex].imgResult.gameObject.SetActive(false);
                    slots[actualSlotIndex].imgWrongArrow.gameObject.SetActive(true);
                    slots[actualSlotIndex].anim.SetTrigger("result_bad");
                } 

                StartCoroutine(ResultBad());
                break;
            case GUILockSlot.TypeResult.WrongWithChance:
                if (slots[actualSlotIndex].typeSlot == 1) {
                    slots[actualSlotIndex].imgWrongArrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);
                } else {
                    slots[actualSlotIndex].imgWrongArrow.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                }
                actualLockSlotAnim = slots[actualSlotIndex].anim;
                slots[actualSlotIndex].imgResult.gameObject.SetActive(false);
                slots[actualSlotIndex].imgWrongArrow.gameObject.SetActive(true);
                actualLockSlotAnim.SetTrigger("result_bad");
                StartCoroutine(ResultWrongWithChance());
                break;
            case GUILockSlot.TypeResult.Success:
                slots[actualSlotIndex].SetSuccess();
                // slots[actualSlotIndex + 1] exists here because success on the last slot is
                // handled in TryUnlockSlot and never reaches this case.
                MovePointer(1, slots[actualSlotIndex].transform.position.x, slots[actualSlotIndex + 1].transform.position.x);
                actualSlotIndex++;
                break;
            default:
                break;
        }
    }

    public void MovePointer(int direction, float leftX, float rightX) {
        if (direction > 0) {
            pointerGO.position = new Vector3(leftX, pointerGO.position.y, 0f);
            pointerTargetX = rightX;
        } else {
            pointerGO.position = new Vector3(rightX, pointerGO.position.y, 0f);
            pointerTargetX = leftX;
        }

        // Step = direction × distance / frames. With left 100, right 250 and 15 frames, the step
        // is 10 moving right, or -10 moving left when the slide starts at right.
        pointerMoveStep = (direction * (rightX - leftX)) / pointerMaxCountSteps;
        pointerCountSteps = 0;

        pointerIsInMove = true;
    }

    public void StopPointer() {
        pointerIsInMove = false;
        pointerGO.position = new Vector3(pointerTargetX, pointerGO.position.y, 0f);
    }

    public IEnumerator ResultBad() {
        yield return new WaitForSecondsRealtime(1f);
        // After one realtime second, clears the busy marker, restarts every slot and slides the
        // pointer from the current slot back to the first.
        actualLockSlotAnim = null;
        for (int i = 0; i < slots.Count; i++) {
            slots[i].Restart();
        }
        if (actualSlotIndex != 0) {
            MovePointer(-1, slots[0].transform.position.x, slots[actualSlotIndex].transform.position.x);
        }   
        actualSlotIndex = 0;
    }

    public IEnumerator ResultWrongWithChance() {
        yield return new WaitForSecondsRealtime(1f);
        // A lucky miss keeps the index, so only the current slot is reset.
        actualLockSlotAnim = null;
        slots[actualSlotIndex].Restart();
    }
    public IEnumerator ShowNotEnoughPins() {
        // outofPins stops all input handling in Update while the message shows.
        outofPins = true;
        pointerGO.gameObject.SetActive(false);
        txtShowNotEnoughPins.gameObject.SetActive(true);
        for (int i = 0; i < allSlots.Length; i++) {
            allSlots[i].gameObject.SetActive(false);
        }
        bobbyPinTitleTxt.text = string.Empty;
        bobbyPinValueTxt.gameObject.SetActive(false);
        yield return new WaitForSecondsRealtime(2f);
        // After two realtime seconds the GUI hides, the slots are reactivated for the next lock
        // and unlocking is cancelled.
        this.gameObject.SetActive(false);
        txtShowNotEnoughPins.gameObject.SetActive(false);
        for (int i = 0; i < allSlots.Length; i++) {
            allSlots[i].gameObject.SetActive(true);
        }
        NetSyncManagerLock.Instance.Action_CancelUnlocking();
    }
    public override HelpPosition GetHelpPosition() {
        return helpPosition;
    }
}
