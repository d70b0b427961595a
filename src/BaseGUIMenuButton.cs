/*
 * Abstract base for a menu label that turns pointer enter, exit and left click into subclass hooks
 * and an inspector event, and keeps its TextMeshPro text localized. BaseStart has to be called by
 * the subclass or owner. It finds the text component, subscribes to language changes and then
 * calls OnStart. Hover effects and clicks are ignored while isInteractable is false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;

public abstract class BaseGUIMenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
    [SerializeField]
    private string titleKey;
	public TextMeshProUGUI tmp_Text;

    public UnityEvent eventOnClick;
    public bool isInteractable = true;

    public void OnPointerClick(PointerEventData eventData) {
        if(eventData.button == PointerEventData.InputButton.Left) {
            if(eventOnClick != null && isInteractable) {
                Game.Audio.AudioEffects.instance.PlayUISound(Game.Audio.AudioHashDatabase.HashClicked);
                eventOnClick.Invoke();
                // After the click event fires, the hover styling is reset as if the pointer had
                // left.
                MyOnPointerExit();
            }
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData) {
        if(isInteractable)
            MyOnPointerEnter();
    }

    public void OnPointerExit(PointerEventData eventData) {
        if(isInteractable)
            MyOnPointerExit();
    }

    public abstract void MyOnPointerExit();
    public abstract void MyOnPointerEnter();

    public virtual void BaseStart() {
        this.tmp_Text = GetComponent<TextMeshProUGUI>();
        // The handler is subscribed only when a text component sits on the same object; removing a
        // handler that was never added, as OnDestroy may do, does nothing.
        if(tmp_Text != null) {
            StringsManager.LanguageChanged += StringsManager_LanguageChanged;
            StringsManager_LanguageChanged();
        }
        OnStart();
    }

    private void StringsManager_LanguageChanged() {
        tmp_Text.text = StringsManager.Get(titleKey);
    }

    private void OnDestroy() {
        StringsManager.LanguageChanged -= StringsManager_LanguageChanged;
    }

    protected abstract void OnStart();
}
