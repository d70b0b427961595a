/*
 * One HUD icon for a range parameter, shown while the parameter is past stage 0. Set builds the
 * icon table, with index 0 for the parameter and 1 or 2 for its statuses, and starts the icon
 * hidden. Change then hides it at stage 0 or shows the icon for the stage. Show and Hide use the
 * animator when the object is active in the hierarchy. Otherwise they switch the object directly,
 * and a hide waits 0.3 seconds for its animation before deactivating.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HUDStatus : MonoBehaviour {

    public void Set(BaseParameter.Type _type) {
        this.transform.localScale = new Vector3(1, 1, 1);
        this.parType = _type;
        ParameterRange par = Character.GetParameter(parType) as ParameterRange;

        icons = new Sprite[par.statuses.Count + 1];

        icons[0] = SpriteDatabase.GetParameterIcon(par.type.ToString());
        icons[1] = CharacterDatabase.GetStatus(par.statuses[0]).icon;
        // The second status icon is filled only when the parameter has exactly two statuses.
        if (icons.Length == 3) {
            icons[2] = CharacterDatabase.GetStatus(par.statuses[1]).icon;
        }

        this.gameObject.SetActive(false);
    }

    public void Change(int newStage) {
        if (newStage == 0) {
            Hide();
        } else {
            // The stage indexes icons directly, so stage 2 requires a parameter with two statuses.
            iconImg.sprite = icons[newStage];
            Show();
        }
    }

    public BaseParameter.Type parType;

    public Sprite[] icons;
    public Image iconImg;
    public Animator anim;

    public bool isShowed = false;

    public void Show() {
        // Stopping a pending HideGameObject keeps a quick re-show from being switched off by an
        // earlier hide.
        StopAllCoroutines();
        iconImg.color = new Color(1, 1, 1, 0);
        isShowed = true;
        gameObject.SetActive(true);
        // With an inactive parent no animation can run, so the icon is made fully opaque at once
        // instead of fading in from alpha 0.
        if (!gameObject.activeInHierarchy) {
            iconImg.color = new Color(1, 1, 1, 1);
        } else {
            anim.SetTrigger("show");
        }
    }

    public void Hide() {
        if (gameObject.activeInHierarchy) {
            anim.SetTrigger("hide");
            StartCoroutine(HideGameObject());
        } else {
            gameObject.SetActive(false);
            isShowed = false;
        }
    }

    /// <summary>
    /// Waits for the hide animation, then deactivates the object and clears isShowed.
    /// </summary>
    public IEnumerator HideGameObject() {
        yield return new WaitForSeconds(0.3f);
        gameObject.SetActive(false);
        isShowed = false;
    }
}
