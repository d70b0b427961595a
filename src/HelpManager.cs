/*
 * Collects help entries into fixed slots during a frame and shows them on the HUD. Callers fill
 * the next free slot with AddAction, AddHoldAction or AddUpAction. Update copies every slot into
 * its HUDHelpElement and then clears it, so an entry appears only if it was re-added since the
 * previous Update. Button sprites and icon strings come from two tables keyed by input action
 * name, which are rebuilt from player one's configuration whenever the input device changes.
 * SetPosition moves the whole bar to a HelpPosition or to the GUI sheet's default spot.
 */
using System.Collections.Generic;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.UI;

public class HelpManager : MonoBehaviour
{
    #region static_variables
    /// <summary>
    /// Slot count, equal to the number of HUDHelpElement children found in Awake. At most this many
    /// Add calls may happen between two Updates, because tempPosition indexes tempInfos without a
    /// bounds check.
    /// </summary>
    private static int MAXACTION;
    public static ButtonInfo[] tempInfos;
    private static int tempPosition;

    private static Dictionary<string, Sprite> dictionaryOfButtons;
    private static Dictionary<string, string> dictionaryOfBtnsString;
    #endregion

    public static HelpManager Instance;
    public static HelpPosition actualHelpPosition;

    [Header("helpelements")]
    public HorizontalLayoutGroup helps;
    public HUDHelpElement[] helpElements;

    /// <summary>
    /// When the target changes, the slots and their elements are blanked at once, so entries from
    /// the previous spot do not show at the new one. A null target uses the GUI sheet's default
    /// help position.
    /// </summary>
    public static void SetPosition(HelpPosition helpPos)
    {
        if (Instance == null)
        {
            return;
        }

        if (actualHelpPosition != helpPos)
        {
            for (int j = 0; j < MAXACTION; j++)
            {
                tempInfos[j].Reset();
                Instance.helpElements[j].MyUpdateH(tempInfos[j]);
                tempPosition = 0;
            }
        }

        actualHelpPosition = helpPos;

        if (helpPos == null)
        {
            Instance.helps.gameObject.SetActive(true);
            Instance.helps.transform.position = GUIManager.GUISheet.helpPosition.transform.position;
        }
        else
        {
            Instance.helps.gameObject.SetActive(true);
            Instance.helps.transform.position = helpPos.transform.position;
        }
    }

    #region MONOBEHAVIOR
    void Awake()
    {
        Instance = this;
        dictionaryOfButtons = new Dictionary<string, Sprite>();
        dictionaryOfBtnsString = new Dictionary<string, string>();

        // Passing true includes inactive children, so slots hidden in the hierarchy still count
        // toward MAXACTION.
        helpElements = helps.GetComponentsInChildren<HUDHelpElement>(true);
        for (int i = 0; i < helpElements.Length; i++)
        {
            helpElements[i].OnAwake();
        }

        MAXACTION = helpElements.Length;
        tempInfos = new ButtonInfo[MAXACTION];
        for (int ti = 0; ti < tempInfos.Length; ti++)
        {
            tempInfos[ti] = new ButtonInfo();
        }

        // Subscribes first and then fills the tables for the current device, so GetButton works
        // before any device change happens.
        TeamUtility.IO.InputAdapter.Instance.InputDeviceChanged += InitSpecificButtons;
        InitSpecificButtons(TeamUtility.IO.InputAdapter.inputDevice);
    }

    void Update()
    {
        // Shows what was added since the last Update and then clears it. Element i always mirrors
        // slot i.
        for (int i = 0; i < MAXACTION; i++)
        {
            helpElements[i].MyUpdateH(tempInfos[i]);
            tempInfos[i].Reset();
        }
        tempPosition = 0;
    }
    #endregion

    /// <summary>
    /// displays image stuf
    /// </summary>
    /// <param name="action"> - name of the action in TeamUtility Input manager</param>
    /// <param name="description"> Left string</param>
    public static void AddAction(string action, string description, ActionOnClickHelp actionOnClick)
    {
        // The leading space separates the description from the button sprite.
        tempInfos[tempPosition].button = GetButton(action);
        tempInfos[tempPosition].afterDescription = " " + StringsManager.Get(description);
        tempInfos[tempPosition].beforeDescription = string.Empty;
        tempInfos[tempPosition].onClick = actionOnClick;
        tempPosition++;
    }

    public static void AddHoldAction(string action, string description)
    {
        // Unlike AddAction, this sets no onClick, so the slot keeps the null left by the last
        // Reset and clicks on it do nothing.
        tempInfos[tempPosition].button = GetButton(action);
        tempInfos[tempPosition].afterDescription = " " + StringsManager.Get(description);
        tempInfos[tempPosition].beforeDescription = StringsManager.Get("GUIInput_hold");
        tempPosition++;
    }

    public static void AddUpAction(string action, string description)
    {
        tempInfos[tempPosition].button = GetButton(action);
        tempInfos[tempPosition].afterDescription = " " + StringsManager.Get(description);
        tempInfos[tempPosition].beforeDescription = StringsManager.Get("GUIInput_release");
        tempPosition++;
    }

    /// <summary>
    /// An empty action name yields the empty sprite. Any other name must be an axis name stored by
    /// InitSpecificButtons, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public static Sprite GetButton(string action)
    {
        if (action != string.Empty)
        {
            return dictionaryOfButtons[action];
        }
        return SpriteDatabase.Empty;
    }

    /// <summary>
    /// Same lookup and rules as GetButton, but it returns the icon string from the second table
    /// instead of a sprite.
    /// </summary>
    public static string TMP_GetButtonStringFromAction(string action)
    {
        if (action != string.Empty)
        {
            return dictionaryOfBtnsString[action];
        }
        return string.Empty;
    }

    /// <summary>
    /// Reads player one's current bindings. Each axis name is added or overwritten, so repeated
    /// calls refresh entries in place, and names no longer present keep their old values.
    /// </summary>
    public static void InitSpecificButtons(InputDevice device)
    {
        InputConfiguration input2Configuration = InputManager.GetInputConfiguration(PlayerID.One);

        foreach (var ac in input2Configuration.axes)
        {
            if(!dictionaryOfButtons.ContainsKey(ac.name))
            {
                dictionaryOfButtons.Add(ac.name, ac.GetBindIcon());
            }
            else
            {
                dictionaryOfButtons[ac.name] = ac.GetBindIcon();
            }

            if (!dictionaryOfBtnsString.ContainsKey(ac.name))
            {
                dictionaryOfBtnsString.Add(ac.name, SpriteDatabase.TMP_GetStringIconForInteracto(ac.TMP_GetBindIcon()));
            }
            else
            {
                dictionaryOfBtnsString[ac.name] = SpriteDatabase.TMP_GetStringIconForInteracto(ac.TMP_GetBindIcon());
            }
        }
    }

    /// <summary>
    /// Content of one slot. The field initializers and Reset produce the same empty state.
    /// </summary>
    public class ButtonInfo
    {
        public HelpManager.ActionOnClickHelp onClick;
        public Sprite button = SpriteDatabase.Empty;
        public string afterDescription = string.Empty;
        public string beforeDescription = string.Empty;

        public void Reset()
        {
            button = SpriteDatabase.Empty;
            afterDescription = string.Empty;
            beforeDescription = string.Empty;
            onClick = null;
        }

    };

    public delegate void ActionOnClickHelp();
}
