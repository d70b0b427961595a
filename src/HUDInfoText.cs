/*
 * Lets callers set the text of the Text component on this object; the setter needs Start to have
 * run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDInfoText : MonoBehaviour {

    private Text textObj;

    public string text { set { textObj.text = value; } }

	void Start () {
        this.textObj = this.gameObject.GetComponent<Text>();
	}
}
