/*
 * Base for notification headers that show and hide by firing Animator triggers, plus an enum of
 * header kinds.
 */
using UnityEngine;

public abstract class BaseNotificationHeader : MonoBehaviour
{
    public Animator myAnimator;

    public void Show() {
        myAnimator.SetTrigger("show");
    }
    public void Hide() {
        myAnimator.SetTrigger("hide");
    }

    public enum HeaderType {
        Skill,
        Diary,
        Normal
    }
}
