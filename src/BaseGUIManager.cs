/*
 * Base for Unity GUI windows whose open and close state lives in public flags that BaseUpdate
 * reads on each call. Init shows the window: with an Animator it starts at zero scale, off to the
 * side and with startAnimationEnd false, and without one it appears at full scale with
 * startAnimationEnd already true. WantCloseGUI either fires the Animator's Close trigger or sets
 * canBeClosed directly, and BaseUpdate then calls the subclass CloseGUI while the window is
 * focused. WantPermanentCloseGUI skips the animation and goes straight to PermanentCloseGUI.
 */
using UnityEngine;



public abstract class BaseGUIManager : MonoBehaviour {

    public bool inEndAnimation;

    public bool isFocused;

    public bool startAnimationEnd;

    public bool canBeClosed;

    public bool isActive;

    public Animator anim;

    public abstract void CloseGUI();

    /// <summary>
    /// Shared teardown for subclasses: it marks the window inactive, clears the help position with
    /// null and resets the interaction with -1 and null.
    /// </summary>
    public void BaseCloseGUI() {
        isActive = false;
        HelpManager.SetPosition(null);
        InteractoGlobalManager.Instance.SetInteracto(-1, null);
    }

    /// <summary>
    /// Use this to close GUI when you want to explecity remove it now !
    /// </summary>
    public void WantPermanentCloseGUI() {
        // Acts only on an active window, and sets the flags as if a close animation had already
        // finished before it calls PermanentCloseGUI.
        if (isActive) {
            canBeClosed = true;
            isFocused = false;
            inEndAnimation = true;
            this.PermanentCloseGUI();
        }
    }
    public abstract void PermanentCloseGUI();

    public abstract HelpPosition GetHelpPosition();
    public void OpenGUI() {
        this.inEndAnimation = false;
        this.startAnimationEnd = false;
    }
    /// <summary>
    /// Use this to close GUI animation and then automatically close it !
    /// </summary>
    public void WantCloseGUI() {
        // With an Animator, canBeClosed stays false here, so the close waits until something else
        // sets it after the Close trigger. Without one, BaseUpdate closes the window on its next
        // call while focused.
        if (anim != null) {
            inEndAnimation = true;
            anim.SetTrigger("Close");
        } else {
            inEndAnimation = true;
            canBeClosed = true;
        }
    }
    /// <summary>
    /// Unity Update
    /// </summary>
    public void BaseUpdate() {
        // Does nothing unless isFocused is set. OpenGUI clears startAnimationEnd, so the open step
        // and the help-position check run once each time that flag is set.
        if (isFocused) {
            if (canBeClosed) {
                CloseGUI();
            }
            if (startAnimationEnd) {
                OpenGUI();
                if (HelpManager.actualHelpPosition != GetHelpPosition()) {
                    HelpManager.SetPosition(GetHelpPosition());
                }
            }
        }
    }
    public void Init() {
        isActive = true;
        if (anim != null) {
            this.canBeClosed = false;
            // Zero scale and x -2000 keep the window out of view until the animation runs.
            this.transform.localScale = Vector3.zero;
            this.gameObject.SetActive(true);
            this.startAnimationEnd = false;
            this.transform.position = new Vector3(-2000, this.transform.position.y, this.transform.position.z);
        } else {
            this.canBeClosed = false;
            this.gameObject.SetActive(true);
            this.transform.localScale = Vector3.one;
            this.startAnimationEnd = true;
        }
    }
}
