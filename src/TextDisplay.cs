/*
 * Shows a message that fades in when TextBegin is called, stays for displayTime seconds and then
 * fades out. Each frame the text copies the rotation of the Player-tagged object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextDisplay : MonoBehaviour {

    public float actualTime;
    public float fadeTime = 20;
    public float displayTime = 5;
    public Text text;
    public RectTransform rectTransform;

    private GameObject player;

	// Use this for initialization
	void Start () {
        this.text.color = new Color(1, 1, 1, 0);
        this.player = GameObject.FindGameObjectWithTag("Player");
        this.rectTransform.rotation = player.transform.rotation;
    }
	
	// Update is called once per frame
	void Update () {
        if (this.actualTime > Time.time) {
            // Color.Lerp clamps t to 1. With fadeTime 20 at 60 frames per second, t is about 0.33,
            // so each frame closes a third of the remaining gap.
            this.text.color = Color.Lerp(this.text.color, Color.white, this.fadeTime * Time.deltaTime);
            this.rectTransform.rotation = this.player.transform.rotation;
        }
        else {
            this.text.color = Color.Lerp(this.text.color, new Color(1, 1, 1, 0), this.fadeTime * Time.deltaTime);
            this.rectTransform.rotation = this.player.transform.rotation;
        }
    }

    public void TextBegin(string str) {
        this.actualTime = Time.time + displayTime;
        this.text.text = str;
    }
}
