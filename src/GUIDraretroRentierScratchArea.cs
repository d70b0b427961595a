/*
 * Sets the scratch-card cursor while the pointer is over the area, and swaps the area's image
 * between the Czech and English sprites on each language change. Awake caches the Image,
 * subscribes and applies the current language at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUIDraretroRentierScratchArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public GUIDraretroRentierManager guiDraretroMan;
    [HideInInspector]
    public Image image;

    public Sprite czechSprite;
    public Sprite enSprite;

    public void OnPointerEnter(PointerEventData eventData) {
        MouseController.Instance.SetTexture(MouseController.TypeCursor.ScratchCard);
    }

    public void OnPointerExit(PointerEventData eventData) {
        
    }

    public void Awake() {
        image = GetComponent<Image>();
        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        StringsManager_LanguageChanged();
    }

    private void StringsManager_LanguageChanged() {
        // If the image or either sprite is missing, nothing changes and the current sprite stays.
        if(image == null || czechSprite == null || enSprite == null) {
            return;
        }
        if(MainManager.config.language == StringsManager.Language.Czech) {
            image.sprite = czechSprite;
        }
        else {
            image.sprite = enSprite;
        }
    }
}
