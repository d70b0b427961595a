/*
 * Drives the sun and scene lighting from the game clock each frame. The clock hour sets the sun's
 * pitch. How far the sun faces downward is mapped to 0..1 factors, which blend light and ambient
 * intensity, colours, fog and skybox atmosphere thickness between night and day values. Start
 * caches the skybox material that Update writes to.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class DayNightController : MonoBehaviour
{
    public Light sun;

    public float maxIntensity = 1.2f;
    public float minPoint = -0.2f;

    public float maxAmbient = 1f;

    public float minAmbient;

    public float minAmbientPoint = -0.2f;

    [Header("Sun settings")]
    public Gradient nightDayColor;

    public float fogScale = 1f;

    public Gradient nightDayFogColor;

    public AnimationCurve fogDensityCurve;

    public float dayAtmosphereThickness = 1f;
    public float nightAtmosphereThickness = 1.9f;

    [Range(0.0f, 24)]
    [Header("Time overview")]
    public float currentTimeOfDay;

    public float minIntensity = 0;

    [Header("Sun shafts")]
    public SunShafts sunShafts;

    Skybox sky;
    Material skyMat;

    void Start()
    {
        skyMat = RenderSettings.skybox;
        currentTimeOfDay = GameTime.getHourOfDay() + GameTime.getMinuteOfHour() / 60f + GameTime.getSecondOfMinute() / 3600f;
    }

    void Update()
    {
        // The rotation uses the time read on the previous frame, because it is refreshed only
        // after this line. For example, 6.0 gives a pitch of 0 and 12.0 gives a pitch of 90, so
        // the sun faces straight down.
        sun.transform.localRotation = Quaternion.Euler((currentTimeOfDay / 24.0f) * 360.0f - 90, 170, 0);

        currentTimeOfDay = GameTime.getHourOfDay() + GameTime.getMinuteOfHour() / 60f + GameTime.getSecondOfMinute() / 3600f;

        if (currentTimeOfDay >= 24)
        {
            currentTimeOfDay = 0;
        }

        float point = 1f - minPoint;
        // The dot product runs from -1 to 1, and minPoint..1 is mapped to 0..1. For example, with
        // minPoint -0.2 and a dot of 0.4, (0.4+0.2)/1.2 = 0.5.
        float pointVal = Mathf.Clamp01((Vector3.Dot(sun.transform.forward, Vector3.down) - minPoint)/point);
        float tVal = (maxIntensity - minIntensity) * pointVal + minIntensity;

        sun.intensity = tVal;

        point = 1f - minAmbientPoint;
        pointVal = Mathf.Clamp01((Vector3.Dot(sun.transform.forward, Vector3.down) - minAmbientPoint) / point);
        tVal = (maxAmbient - minAmbient) * pointVal + minAmbient;
        RenderSettings.ambientIntensity = tVal;

        // Colour, fog and atmosphere all use the ambient factor from the lines above, not the
        // intensity factor.
        sun.color = nightDayColor.Evaluate(pointVal);

        RenderSettings.ambientLight = sun.color;
        sunShafts.sunColor = sun.color;
        
        RenderSettings.fogColor = nightDayFogColor.Evaluate(pointVal);
        RenderSettings.fogDensity = fogDensityCurve.Evaluate(pointVal) * fogScale;

        // A factor of 0 gives the night thickness and 1 gives the day thickness.
        tVal = (dayAtmosphereThickness - nightAtmosphereThickness) * pointVal + nightAtmosphereThickness;
        skyMat.SetFloat("_AtmosphereThickness", tVal);
    }
}
