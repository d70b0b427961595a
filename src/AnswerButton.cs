/*
 * Drives the hover and press feedback of one answer text. A shared highlight object is moved onto
 * the answer under the pointer, stretched on press, and sent away on exit or release. The text
 * color switches between a hover color and a fixed default.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class AnswerButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,IPointerUpHandler, IPointerDownHandler
{

    public int value;
    public GameObject ChooseAnswer=null;
    RectTransform rectChooseAnswerTransform;
    RectTransform rectTransform;
    Text AnswerTxt;
    public Color afterHoverAnswerColor;

    void Start()
    {
                
        
    }

    /// <summary>
    /// Must run before any pointer event, because Start caches nothing and every handler uses these
    /// cached references.
    /// </summary>
    public void InitChooseAnswer(GameObject cho,Color afterHoverAnswerColo)
    {
        ChooseAnswer = cho;
        
        afterHoverAnswerColor = afterHoverAnswerColo;
        rectChooseAnswerTransform = (RectTransform)ChooseAnswer.transform;
        rectTransform = (RectTransform)this.transform;
        AnswerTxt = GetComponent<Text>();
    }

    void Update()
    {

    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // The highlight takes this answer's width plus 20 and keeps its own height, so an answer
        // 180 wide gives a highlight 200 wide.
        rectChooseAnswerTransform.sizeDelta = new Vector2(rectTransform.rect.width+20, rectChooseAnswerTransform.rect.height);
        ChooseAnswer.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
        // Clears any vertical stretch left from an earlier press.
        ChooseAnswer.transform.localScale = new Vector3(1, 1);
        AnswerTxt.color = afterHoverAnswerColor;


    }

    public void OnPointerExit(PointerEventData eventData)
    {       
        // Exit and release both park the highlight at a fixed distant position and restore the
        // default text color.
        ChooseAnswer.transform.position = new Vector3(-1000, -500, this.transform.position.z);
        AnswerTxt.color = new Color(18.0f / 255.0f, 21.0f / 255.0f, 116.0f / 255.0f); 
    }

    public void OnPointerUp(PointerEventData eventData)
    {        
        ChooseAnswer.transform.position = new Vector3(-1000, -500, this.transform.position.z);
        AnswerTxt.color = new Color(18.0f / 255.0f, 21.0f / 255.0f, 116.0f / 255.0f);

    }
    public void OnPointerDown(PointerEventData eventData)
    {

        ChooseAnswer.transform.localScale = new Vector3(1, 1.1f);

    }
}
