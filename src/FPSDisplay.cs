using TMPro;
using UnityEngine;

/// <summary>
/// Frames per second and frame time, smoothed so that the value does not flicker. The cheat
/// console switches it on and off.
/// </summary>
public class FPSDisplay : MonoBehaviour
{
    public static FPSDisplay instance;

    [SerializeField]
    TextMeshProUGUI txtFps;

    float deltaTime;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Update()
    {
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        if (deltaTime > 0f)
        {
            txtFps.text = string.Format(GameCultureInfo.CurrentCulture, "{0:0.0} ms ({1:0} fps)", deltaTime * 1000f, 1f / deltaTime);
        }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
