/*
 * One prompt slot holding a button image and a label. Set and Reset can be called before Start, so
 * both run Init first, and the isInit flag makes the child lookup happen only once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDInteractiveElement : MonoBehaviour {


    private TextMeshProUGUI descrTxt;
    private Image imgBtn;

    private bool isInit = false;

	void Start () {
        Init();
    }

    internal void Set(Sprite sprite, string descrs) {
        if (!isInit) {Init(); }
        imgBtn.sprite = sprite;
        descrTxt.text = descrs;
    }

    internal void Reset() {
        if (!isInit) {Init();}
        imgBtn.sprite = SpriteDatabase.Empty;
        descrTxt.text = string.Empty;
    }

    private void Init() {
        if (!isInit) {
            // GetComponentInChildren also searches this object, so the first TextMeshProUGUI and
            // the first Image found are used.
            this.descrTxt = this.GetComponentInChildren<TextMeshProUGUI>();
            this.imgBtn = this.GetComponentInChildren<Image>();
            isInit = true;
        }
    }
}
