/*
 * Holds one lock slot's required move (typeSlot) from the combination. TryUnlock succeeds only
 * when the given move equals it. Init mirrors the result image on Y for any type other than 0 and
 * clears both result images. SetSuccess and Restart toggle the result image and wrong arrow.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUILockSlot : MonoBehaviour {
    public int id;
    public Animator anim;
    public bool inAnimation;
    public bool animationStatusChanged;

    public bool isSelected;

    public int typeSlot;

    public Image imgOutline;
    public Image imgBlackCover;
    public Image imgResult;
    public Image imgWrongArrow;

    internal void Init(int _typeSlot) {
        typeSlot = _typeSlot;
        if (_typeSlot == 0) {
            imgResult.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        } else {
            imgResult.transform.eulerAngles = new Vector3(0f, 180f, 0f);
        }
        Restart();
    }

    internal bool TryUnlock(int typeMove) {
        if (typeMove == typeSlot) {
            return true;
        }
        return false;
    }
    public void Restart() {
        imgResult.gameObject.SetActive(false);
        imgWrongArrow.gameObject.SetActive(false);
    }

    internal void SetSuccess() {
        imgResult.gameObject.SetActive(true);
        imgWrongArrow.gameObject.SetActive(false);
    }

    public enum TypeResult {
        WrongWithChance,
        Success,
        Bad
    }
}
