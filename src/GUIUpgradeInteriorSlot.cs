/*
 * Shows one interior stage. A null interior hides the slot. Otherwise the slot shows the icon and
 * the stage's colour sprite, hiding the colour frame for stage 0, plus a one-based label, so stage
 * 2 shows the localized stage word and 3.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIUpgradeInteriorSlot : MonoBehaviour {
    public Image imgItem;
    public Image imgColor;
	public int myStage = 0;
    public TextMeshProUGUI tmpStageName;
    public void Set(HideoutInterior inter, int stage = 0) {
        if(inter == null) {
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);
        imgItem.sprite = inter.icon;

        imgColor.gameObject.SetActive(stage != 0);
        imgColor.sprite = SpriteDatabase.Instance.slotColorSprites[stage];
        
        tmpStageName.text = StringsManager.Get("GUIHideoutInterior_Stage") + " " + (stage+1).ToString();
    }
}
