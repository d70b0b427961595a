/*
 * One pooled world-space label that shows an interacto's icon string. InteractoGlobalManager binds
 * and unbinds it through SetRealtimeInteracto. Each frame, LookAt turns it toward the camera and
 * sets its alpha: the selected interacto's label stays fixed, and the others fade by distance.
 * Init does nothing, and Reset prepares the TextMeshPro component in the editor.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class InteractoCanvas : MonoBehaviour
{
    public BaseInteracto myInteracto;

    public bool isInDistance;

    public TextMeshPro m_textMeshPro;

    internal void SetVisibility(bool _isInDistance)
    {
        isInDistance = _isInDistance;
        gameObject.SetActive(isInDistance);
    }

    internal void Init()
    {
        return;
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It reuses an existing
    /// TextMeshPro or adds one, then sets centred text at one tenth scale.
    /// </summary>
    void Reset()
    {
        if (gameObject.GetComponent<TextMeshPro>() == null)
        {
            m_textMeshPro = gameObject.AddComponent<TextMeshPro>();
        }
        else
        {
            m_textMeshPro = gameObject.GetComponent<TextMeshPro>();
        }

        m_textMeshPro.alignment = TextAlignmentOptions.Center;
        m_textMeshPro.fontSize = 20;
        m_textMeshPro.autoSizeTextContainer = true;
        m_textMeshPro.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        m_textMeshPro.rectTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
    }

    /// <summary>
    /// rotates canvas to camera
    /// </summary>
    /// <param name="camTransform">Tranfrorm of the Camera</param>
    public void LookAt(Transform camTransform, float distance)
    {
        // Points the canvas's forward axis away from the camera, which is the orientation in which
        // the text faces the viewer.
        transform.forward = transform.position - camTransform.position;
        // The selected interacto's label stays at alpha 200, and the others scale with distance.
        // For example, distance 5 with InteractoShowDistance 10 gives 200 * 5 / 10 = 100; from the
        // show distance on, alpha is clamped to 200.
        if (InteractoGlobalManager.Instance.actualInteracto == myInteracto)
        {
            Color32 hovno = m_textMeshPro.color;
            m_textMeshPro.color = new Color32(hovno.r, hovno.g, hovno.b, 200);
        }
        else
        {
            Color32 hovno = m_textMeshPro.color;
            m_textMeshPro.color = new Color32(hovno.r, hovno.g, hovno.b, GameConfiguration.goldenConfig.InteractoIconFade);

            float r = 200F;
            float space = 0F;
            r = Mathf.Clamp(r * distance / GameConfiguration.goldenConfig.InteractoShowDistance + space, 0, 200);

            m_textMeshPro.color = new Color32(hovno.r, hovno.g, hovno.b, (byte)r);
        }
    }

    /// <param name="baseInteracto">null is for reset, clean the canvas object</param>
    internal void SetRealtimeInteracto(BaseInteracto baseInteracto)
    {
        // Null parks the canvas at the world origin and marks it out of range. myInteracto and the
        // text are left as they were.
        if (baseInteracto == null)
        {
            gameObject.transform.position = Vector2.zero;

            isInDistance = false;
        }
        else
        {
            myInteracto = baseInteracto;

            gameObject.transform.localPosition = myInteracto.iconPosition;
            m_textMeshPro.text = myInteracto.iconString;
            isInDistance = true;
        }
    }
}
