/*
 * Shows or hides the system cursor and a blocking image depending on whether the player is
 * steering with the mouse or with keys or another device. A single instance, claimed in Start,
 * subscribes Actualize to input-device changes, GUI layout changes and scene loads. Update flips
 * isInteractable when movement keys are pressed or the mouse moves again. Actualize is the one
 * place that turns isInteractable and the open GUI state into cursor visibility, the interacto
 * selection and the mouseBarier image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TeamUtility.IO;

/// <summary>
/// Reseni pro aktualizovani kurzoru mysi podle pouziti akci
/// </summary>
public class MouseController : MonoBehaviour
{
    public enum TypeCursor
    {
        Normal,
        ScratchCard
    }
    
    /// <summary>
    /// Set by the first Start to run; later instances destroy themselves, so static readers only
    /// ever see that one.
    /// </summary>
    public static MouseController Instance;

    public Image mouseBarier;
    /// <summary>
    /// Mouse position recorded when a movement key made the cursor non-interactable; Update
    /// compares against it to notice the mouse moving again.
    /// </summary>
    public static Vector2 lastMousePosition;

    public Texture2D cursorTexture;
    public Texture2D cursorTextureForScratchCard;

    /// <summary>
    /// isActive mirrors whether Actualize last showed the cursor, while isInteractable is the input
    /// that Update and Actualize toggle.
    /// </summary>
    public bool isActive = true;
    public bool isInteractable = true;

    //Vraci, jeslti je mys interaktivni
    public bool GetInteractable()
    {
        // Reads the singleton rather than this instance, so any MouseController reports the shared
        // state.
        return Instance.isInteractable;
    }

    public void Actualize()
    {
        // Mys nazacatek
        if ( InputAdapter.inputDevice == InputDevice.keyboardMouse )
        {
            // When the cursor is already non-interactable this block is skipped and only the
            // barrier and slot flags below are refreshed.
            if ( isInteractable )
            {
                //Interaktivita urcuje, kde se muze mys viditelna pohybovat
                if ( GUIMenuManager.isActive ||
                    GUIManager.isGUIActive && !GUIManager.isGUIRubBinActive && !GUIManager.isGUILockActive && !GUIManager.isGUIForcemActive && (!GUIManager.isGUIClosetActive || (GUIManager.isGUIClosetActive && GUIManager.GUICloset.actualPhase == GUIClosetManager.ClosetPhase.Choosing)) ||
                    !Steamworks.SteamGameManager.Instance.InTheGame() || 
                    Character.hideoutMode == Hideout.Mode.GUIChoosing || 
                    Character.hideoutMode == Hideout.Mode.NeutralDecorating && GUIManager.isGUIUpgradeInteriorActive )
                {
                    // The cursor stays usable only while a menu or a pointing GUI is open, the
                    // game manager reports not being in the game, or the hideout is choosing or
                    // decorating with the upgrade GUI open; otherwise the else branch hands
                    // control to keys.
                    isActive = true;

                    SetVisibility( true );
                    
                    //Deslektuje interacto
                    //Zabrani tomu, aby se aktivoval pri opusteni okna
                    InteractoGlobalManager.Instance.SetInteracto( -1, null );

                    // Scaling the interacto help to zero keeps its prompt out of view while the
                    // mouse is in use.
                    InteractoGlobalManager.Instance.interactoHelp.transform.localScale = Vector3.zero;
                }
                else
                {
                    // Clearing isInteractable here enables the barrier below, and Update then
                    // waits for mouse movement before the cursor can return.
                    isInteractable = false;
                    isActive = false;

                    SetVisibility( false );

                    if ( GUIManager.isGUIDecorateActive )
                    {
                        InteractoGlobalManager.Instance.SetInteracto( -1, null );
                        InteractoGlobalManager.Instance.interactoHelp.transform.localScale = Vector3.zero;
                    }

                    InteractoGlobalManager.Instance.interactoHelp.transform.localScale = Vector3.one;
                }

                // Leaves the selectable area when there is no manager, no current area, or the
                // area permits exit, so an area that refuses exit keeps its pointer focus.
                if ( GUISheetSelectableManager.Instance == null || GUISheetSelectableManager.Instance.actualSelectableArea == null || GUISheetSelectableManager.Instance.actualSelectableArea.CanPointExit( ) )
                {
                    GUISheetSelectableManager.PointerExitFromSelectableArea( null );
                }

            }

            // While the mouse is non-interactable the selectable slot highlight and the blocking
            // image take over, so both follow the inverse of isInteractable.
            GUISheetSelectableManager.wantShowSelectableSlot = !isInteractable;
            mouseBarier.gameObject.SetActive( !isInteractable );
            return;
        }
        else
        {
            // Any device other than keyboard-and-mouse always hides the cursor and enables the
            // barrier, regardless of isInteractable.
            isActive = false;
            GUISheetSelectableManager.wantShowSelectableSlot = true;
            SetVisibility( false );

            mouseBarier.gameObject.SetActive(true);
        }

    }

    public static void SetVisibility(bool visible)
    {
        Cursor.visible = visible;
    }

    private void Start()
    {
        // A second MouseController removes only its own component and returns before subscribing,
        // so the events never call Actualize twice.
        if ( Instance == null )
        {
            Instance = this;
        }
        else
        {
            DestroyImmediate( this );
            return;
        }

        SetTexture(TypeCursor.Normal);

        // Confined keeps the cursor inside the game window.
        Cursor.lockState = CursorLockMode.Confined;

        InputAdapter.Instance.InputDeviceChanged += Instance_InputDeviceChanged;
        GUIManager.GUILayoutChanged += Actualize;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        Actualize( );
    }

    public void SetTexture( TypeCursor typeCursor)
    {
        switch ( typeCursor )
        {
            case TypeCursor.Normal:
                // The second argument is the hotspot, the click point in pixels from the texture's
                // top-left corner.
                Cursor.SetCursor( cursorTexture, new Vector2( 2.0f, 2.0f ), CursorMode.Auto );
                break;

            case TypeCursor.ScratchCard:
                Cursor.SetCursor( cursorTextureForScratchCard, new Vector2( 30.0f, 30.0f ), CursorMode.Auto );
                break;

            default:
                break;
        }
    }

    private void SceneManager_sceneLoaded( Scene arg0, LoadSceneMode arg1 )
    {
        Actualize();
    }

    private void Instance_InputDeviceChanged( InputDevice obj )
    {
        Actualize();
    }

    private void Update()
    {
        if ( InputAdapter.Instance != null && InputAdapter.inputDevice == InputDevice.keyboardMouse )
        {

            if ( isInteractable )
            {
                // Any of WASD or the arrow keys switches to keyboard steering and stores the mouse
                // position as the reference for switching back.
                if ( InputManager.GetKeyDown( KeyCode.A ) || 
                    InputManager.GetKeyDown( KeyCode.W ) || 
                    InputManager.GetKeyDown( KeyCode.S ) || 
                    InputManager.GetKeyDown( KeyCode.D ) || 
                    InputManager.GetKeyDown( KeyCode.UpArrow ) || 
                    InputManager.GetKeyDown( KeyCode.DownArrow) || 
                    InputManager.GetKeyDown( KeyCode.LeftArrow ) || 
                    InputManager.GetKeyDown( KeyCode.RightArrow ) 
                    ) 
                {
                    isInteractable = false;
                    lastMousePosition = InputManager.mousePosition;
                    Actualize( );
                }
            }
            else
            {
                // Any difference from the stored position, even one pixel, restores mouse control
                // and lets Actualize decide visibility again.
                if ( lastMousePosition != InputManager.mousePosition )
                {
                    isInteractable = true;
                    Actualize( );
                }

            }
        }
    }
}
