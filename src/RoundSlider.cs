/*
 * Round gauge that clamps value into minValue to maxValue, maps it linearly from angle AngleO at
 * the minimum to Angle100 at the maximum, and places the handle on a circle of radius SliderRadius
 * at that angle. With the defaults, range 0 to 100 and value 50, the angle is 105 + (25 − 105) ×
 * 0.5 = 65.
 */
using UnityEngine;

public class RoundSlider : MonoBehaviour {

    public float minValue;
    public float maxValue = 100;
    public float value;

    public float SliderRadius = 60;

    [SerializeField]
    private Transform handler;
    [SerializeField]
    private float Angle100 = 25;
    [SerializeField]
    private float AngleO = 105;

    public void MyUpdate() {
        if (value <= minValue) {
            value = minValue;
        } else if (value >= maxValue) {
            value = maxValue;
        }
        actAngle = AngleO + GetAngle(value);
        handler.transform.localEulerAngles = new Vector3(0f, 0f, actAngle);
        // The angle in degrees is turned into radians, and (−sin, cos) measures it from the top of
        // the circle.
        handler.transform.localPosition = new Vector3(-Mathf.Sin(0.017453292f * actAngle) * SliderRadius, Mathf.Cos(0.017453292f * actAngle) * SliderRadius, 0f);
    }

    float actAngle;
    private float GetAngle(float value) {
        float result = (Angle100 - AngleO) * ((value - minValue) * 1f / (maxValue - minValue));
        return result;
    }
}
