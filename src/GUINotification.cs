/*
 * Shows one small notification from NotificationData, merging new data into what it already shows
 * when possible, and hides once a deadline passes. TryShow reports through wasMerged whether the
 * data was taken. Show and Hide keep NotificationManager.Instance.countShowNotif in step with
 * isShowed. MyUpdate must be called each frame for the timed hide.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUINotification : MonoBehaviour {
    public GameObject wrapperGO;

    [Header("Nastavit:")]
    public Animator myAnimator;
    public Image imgIcon;
    public TextMeshProUGUI txtMain;
    public TextMeshProUGUI txtValue;

    public bool isShowed;

    [Header("ActualValues")]
    public NotificationData notifData;

    /// <summary>
    /// Static, so every instance shares one deadline, and the latest ActualizeGUI sets the time
    /// that all shown notifications compare against.
    /// </summary>
    public static float time_hide;
    public float time_showed;

    public void TryShow(NotificationData _data, out bool wasMerged) {
        // Merging is tried only while showing; wasMerged is false when the data could not be
        // combined, and the GUI is left unchanged.
        if (isShowed && notifData != null) {
            wasMerged = notifData.Merge(_data);
            if (wasMerged) {
                ActualizeGUI();
            }
        } else {
            // A hidden slot always accepts the data.
            wasMerged = true;
            notifData = _data;
            ActualizeGUI();
            Show();
        }
    }

    public void Hide(bool permanent) {
        // The guard keeps the shared counter from dropping twice for one shown notification.
        if (isShowed) {
            isShowed = false;
            NotificationManager.Instance.countShowNotif--;
        }
        notifData = null;
        if (gameObject.activeInHierarchy) {
            myAnimator.SetTrigger("hide");
        }
        
        // Only a permanent hide resets the wrapper position.
        if (permanent) {
            wrapperGO.transform.localPosition = Vector3.zero;
        }
    }

    public void Show() {
        if (!isShowed) {
            isShowed = true;
            NotificationManager.Instance.countShowNotif++;
            myAnimator.SetTrigger("show");
        }
        time_showed = Time.time;
    }
    public void MyUpdate() {
        if (isShowed) {
            if (notifData == null) {
                return;
            }
            if (Time.time >= time_hide) {
                Hide(false);
            }
        }
    }

    public void ActualizeGUI() {
        if (notifData == null) {
            // With no data the object is deactivated.
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        imgIcon.sprite = notifData.spriteIcon;
        txtMain.text = notifData.strMain;
        txtValue.text = notifData.strValue;

        if (notifData.isPositive) {
            txtValue.color = SpriteDatabase.ColorParameterGreen;
        } else {
            txtValue.color = SpriteDatabase.ColorParameterRed;
        }
        // Deadline = now + the configured duration, e.g. 12 s + 3 s = 15 s, checked in MyUpdate.
        time_hide = Time.time + GameConfiguration.goldenConfig.notificationHowLongShowed_RS;
    }
}
