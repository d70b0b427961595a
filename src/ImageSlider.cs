/*
 * Image whose fill maps a value from 0 to 1 linearly onto startValue..endValue; 0 or less empties
 * it, and 1 or more gives endValue. Example: with start 0.2 and end 0.8, 0.5 fills 0.5.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ImageSlider : Image {
    
    public float startValue;
    public float endValue;

    public void SetSliderValue(float val) {
        if(val <= 0) { this.fillAmount = 0; }
        else if(val >= 1) {
            this.fillAmount = endValue;
        }
        else {
            fillAmount = val * (endValue - startValue) + startValue;
        }
    }
}
