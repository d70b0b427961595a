/*
 * Shows one buff effect on the buffs page's right side. SetEffect fills the title, star sprite and
 * percent, or hides the row when given null. While an effect is set, Update rewrites its remaining
 * time as minutes and seconds every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUISheetStatusesBuffsRightSiteEffect : MonoBehaviour
{
    public TextMeshProUGUI txtTitle;

    public Image imgStar;

    public TextMeshProUGUI txtPercent;

    public TextMeshProUGUI txtTime;

    [Header("dont touch this")]
    public CharacterBuffEffect myEffect;

    public void SetEffect(CharacterBuffEffect _effect)
    {
        myEffect = _effect;
        if (myEffect == null)
        {
            base.gameObject.SetActive(false);
            return;
        }
        txtTitle.text = myEffect.otherInformation;
        imgStar.sprite = (myEffect.isSingleton ? SpriteDatabase.Instance.buffSprite_Star_Singleton : SpriteDatabase.Instance.buffSprite_Star_Normal);
        txtPercent.text = "+" + myEffect.finalPercent + "%";
        base.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (myEffect != null)
        {
            // Time is split into whole minutes and seconds with zero padding below 10. For
            // example, 65 gives "01:05".
            int num = (int)(myEffect.actualTime / 60f);
            int num2 = (int)(myEffect.actualTime % 60f);
            txtTime.text = ((num < 10) ? ("0" + num) : num.ToString()) + ":" + ((num2 < 10) ? ("0" + num2) : num2.ToString());
        }
    }
}
