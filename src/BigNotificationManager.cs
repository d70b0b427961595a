/*
 * Queues large on-screen text notifications and shows them one at a time, each for five seconds.
 * Static entry points for hideout discovery, skill level-up and arbitrary text each build a key
 * and text pair and pass it to AddBigNotification. That method shows the pair at once when idle,
 * or enqueues it unless the same key is already showing or queued. ShowNext sets the text, fires
 * the animator trigger and starts a coroutine that holds isInNotification true for five seconds.
 * MyUpdate, which its owner must call each frame, dequeues the next entry once that flag clears.
 * OnAwake must run before any entry point, since they all reach the manager through Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Game.Audio;

public class BigNotificationManager : MonoBehaviour {
    public TextMeshProUGUI tmp_Text;

    public bool isInNotification;
    
    public static BigNotificationManager Instance;

    public BigNotificationOne actualBigNotifiactionOne;

    public Animator anim;

    public static Queue<BigNotificationOne> qeueStrings = new Queue<BigNotificationOne>();

    public void OnAwake() {
        isInNotification = false;
        Instance = this;
        // Keeps the text's RGB and sets alpha to 0, so nothing is visible until a notification is
        // shown.
        tmp_Text.color = new Color(tmp_Text.color.r, tmp_Text.color.g, tmp_Text.color.b, 0f);
    }
    public void HideNow() {
        actualBigNotifiactionOne = null;
        isInNotification = false;
        tmp_Text.color = new Color(tmp_Text.color.r, tmp_Text.color.g, tmp_Text.color.b, 0f);
        // The queue is static and shared, so clearing it here drops every pending entry.
        qeueStrings.Clear();
    }
    public void MyUpdate() {
        if (!isInNotification) {
            if (qeueStrings.Count != 0) {
                ShowNext(qeueStrings.Dequeue());
            }
        }
    }

    static void AddBigNotification(string key, string str) {
        // The fast path needs both an empty queue and nothing showing, so a new entry never jumps
        // ahead of queued ones.
        if (qeueStrings.Count == 0 && !Instance.isInNotification) {
            Instance.ShowNext(new BigNotificationOne(key, str));
        } else {
            // canAdd becomes true when the key matches the showing entry or a queued one; in that
            // case nothing is enqueued, so duplicate keys are dropped.
            bool canAdd = false;
            if (Instance.actualBigNotifiactionOne != null) {
                if (Instance.actualBigNotifiactionOne.key == key) {
                    canAdd = true;
                }
            }
            if (!canAdd) {
                foreach (var i in qeueStrings) {
                    if (i.key == key) {
                        canAdd = true;
                    }
                }
            }

            if (!canAdd) {
                qeueStrings.Enqueue(new BigNotificationOne(key, str));
            }
        }
    }

    public class BigNotificationOne {
        public string key;
        public string showText;
        
        public BigNotificationOne(string _key, string _showText) {
            this.key = _key;
            this.showText = _showText;
        }
    }

    private void ShowNext(BigNotificationOne bigOne) {
        // StartCoroutine needs an active object, so an inactive manager returns here and the
        // passed entry is not shown.
        if (!gameObject.activeInHierarchy) {
            return;
        }

        actualBigNotifiactionOne = bigOne;
        tmp_Text.text = bigOne.showText;
        
        anim.SetTrigger("showNext");

        StartCoroutine(ShowAnimation());
    }





    public static void EnterToHideout(Hideout ho) {
        // Only the first discovery of a hideout plays the sound, stores its id, saves the options
        // and notifies.
        if (!MainManager.config.foundedHO.Contains(ho.hideoutID)) {
            AudioEffects.instance.PlayUISound(AudioHashDatabase.HashLevelUp);
            MainManager.config.foundedHO.Add(ho.hideoutID);
            MainManager.ChangedOptions();
            AddBigNotification("BigNotif_YouFindHO", StringsManager.Get("BigNotif_YouFindHO"));
        }
    }

    public static void SkillLvlUp(Skill.Type skType, int newLvl) {
        Skill sk = Character.GetSkill(skType);
        // The key includes the skill type and the new level, so for one skill, reaching level 4
        // after level 3 gives a different key and is not dropped as a duplicate.
        AddBigNotification("BigNotif_skillLvlUp_newLvl_" + skType.ToString() + "_" + newLvl.ToString(), StringsManager.Get("BigNotif_skillLvlUp_newLvl") + "\n<b>" + sk.globalTitle + " - " + newLvl.ToString() + "</b>");
    }

    public static void ShowText(string key, string text) {
        AddBigNotification(key, text);
    }




    public IEnumerator ShowAnimation() {
        // StartCoroutine runs this up to the first yield at once, so the flag is already true when
        // ShowNext returns.
        isInNotification = true;

        yield return new WaitForSeconds(5f);
        isInNotification = false;
        actualBigNotifiactionOne = null;
    }
}
