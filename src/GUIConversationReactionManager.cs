/*
 * Shows the active conversation's current reaction text and feeds its current options to the
 * scroll list. Each frame while the conversation GUI is focused, it handles Cancel and drives the
 * list. The option mask is pinned to the shown position once the open slide is done and no slide
 * runs. Hide clears the reaction, which stops that per-frame work.
 */
using UnityEngine;
using TMPro;

public class GUIConversationReactionManager : MonoBehaviour
{
    public TextMeshProUGUI txtMessage;

    public ConversationNodeReaction actReaction;

    public GUIConversationScrollListOptions optionManager;

    public bool isInteractive = false;

    /// <summary>
    /// Zobrazi Message
    /// </summary>
    public bool Show(int index)
    {
        // Takes the reaction and the options from the active conversation, resets the font size to
        // 25, selects the first option and always returns true.
        isInteractive = true;

        gameObject.SetActive(true);

        actReaction = GUIManager.GUIConversation.activeConversation.currentReaction;

        txtMessage.text = actReaction.showText;
        txtMessage.fontSize = 25;
        optionManager.Load(GUIManager.GUIConversation.activeConversation.currentOptions.ToArray());
        optionManager.Select(0);

        return true;
    }

    /// <summary>
    /// Skryje gui s reakcemi a optionami
    /// </summary>
    public void Hide()
    {
        // Clearing actReaction makes Update skip all its work until the next Show.
        gameObject.SetActive(false);
        actReaction = null;
        isInteractive = false;
        txtMessage.text = string.Empty;
        optionManager.Hide();
    }

    void Update()
    {
        // Does nothing before Show sets actReaction or after Hide clears it.
        if (GUIManager.GUIConversation.isFocused && actReaction != null)
        {
            if (KeyManager.GetButtonDown("Cancel", "close", new HelpManager.ActionOnClickHelp(WantCloseConversationWithEscape)))
            {
                WantCloseConversationWithEscape();
                return;
            }

            // Pins the mask at the shown position between slides, so it returns there after any
            // other move; z is forced to 0.
            if (!GUIManager.GUIConversation.isInAnimation && GUIManager.GUIConversation.startAnimationEnd)
                optionManager.maskArea.transform.position = new Vector3(GUIManager.GUIConversation.leftSiteX, GUIManager.GUIConversation.leftSiteY, 0);

            if (isInteractive)
            {
                optionManager.MyUpdate();
            }

        }
    }

    /// <summary>
    /// Escape picks the first option that leads to another node; failing that, the first one marked
    /// isLast or isFinal. With neither, nothing happens.
    /// </summary>
    private void WantCloseConversationWithEscape()
    {
        for (int i = 0; i < GUIManager.GUIConversation.activeConversation.currentOptions.Count; i++)
        {
            if (GUIManager.GUIConversation.activeConversation.currentOptions[i].nextNodeID != null)
            {
                GUIManager.GUIConversation.activeConversation.SelectOption(GUIManager.GUIConversation.activeConversation.currentOptions[i].index);
                return;
            }
        }

        for (int i = 0; i < GUIManager.GUIConversation.activeConversation.currentOptions.Count; i++)
        {
            if (GUIManager.GUIConversation.activeConversation.currentOptions[i].isLast || GUIManager.GUIConversation.activeConversation.currentOptions[i].isFinal)
            {
                GUIManager.GUIConversation.activeConversation.SelectOption(GUIManager.GUIConversation.activeConversation.currentOptions[i].index);
                return;
            }
        }
    }


}
