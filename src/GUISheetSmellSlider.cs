/*
 * Shows the character's smell as a bar and as text. Start caches the bar's full height, and Update
 * scales the mask to the smell percentage each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISheetSmellSlider : MonoBehaviour
{
  public RectTransform mask;
  public RectTransform defaultRect;
  public float defHeight;
  public Text smellTxt;

  private void Start()
  {
    this.defHeight = this.defaultRect.rect.height;
  }

  private void Update()
  {
    if (Character.Instance.smell == null)
      return;
    // For example, a full height of 200 at 25 percent gives 50.
    this.mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, defHeight * Character.Instance.smell.GetPercent() / 100f);
    if (!(this.smellTxt != null))
      return;
    // Both values are truncated to integers and shown as smell over resistance.
    this.smellTxt.text = ((int) Character.Instance.smell.GetValue()).ToString() + "/" + (int) Character.Instance.smellResistance.GetValue();
  }
}
