/*
 * Menu button that colours its text from the menu manager's palette: the hover colour plus a
 * rollover sound on enter, the available colour on exit and at start, and the non-interactable
 * colour when disabled.
 */
using UnityEngine;

public class GUIMenuButton_Central : BaseGUIMenuButton {

	public override void MyOnPointerEnter() {
        Game.Audio.AudioEffects.instance.PlayUISound(Game.Audio.AudioHashDatabase.HashRollover);
		this.tmp_Text.color = GUIMenuManager.Instance.button_central_color_hover;
	}

	public override void MyOnPointerExit () {
		this.tmp_Text.color = GUIMenuManager.Instance.button_central_color_available;
	}

    protected override void OnStart() {
        this.tmp_Text.color = GUIMenuManager.Instance.button_central_color_available;
    }

    /// <summary>
    /// While this is false, the base class skips the enter and exit hooks, so the greyed colour
    /// isn't overwritten by hovering.
    /// </summary>
    public void SetInteractable(bool v) {
        this.isInteractable = v;
        if(this.isInteractable) {
            this.tmp_Text.color = GUIMenuManager.Instance.button_central_color_available;
        }      
        else {
            this.tmp_Text.color = GUIMenuManager.Instance.button_central_color_notinteractable;
        }
    }
}
