using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blood over the screen. BloodAmount is how much shows (0 none, 1 full); LastBloodAmount is the
/// amount the player's health stood for last time, so that only a fresh wound shows new blood.
/// While autoFadeOut is set the blood fades away; stun and death keep it on the screen.
/// </summary>
public class BleedBehavior : MonoBehaviour
{
    public static float BloodAmount;
    public static float LastBloodAmount;
    public static bool autoFadeOut = true;

    [SerializeField]
    Image bloodImage;
    // Amount that fades per second.
    [SerializeField]
    float fadeOutSpeed = 0.2f;

    void Update()
    {
        if (autoFadeOut && BloodAmount > 0f)
        {
            BloodAmount = Mathf.Max(0f, BloodAmount - fadeOutSpeed * Time.deltaTime);
        }
        Color color = bloodImage.color;
        color.a = Mathf.Clamp01(BloodAmount);
        bloodImage.color = color;
    }
}
