/*
 * Wraps the locker grid screen as a focusable GUI: SetCoffer lays out and shows the grid, and
 * input reaches the grid only after the server confirms the locker.
 */
using UnityEngine;

public class GUICofferManager : BaseGUIManager
{
    public bool confirmFromServer = false;

    [Header("HelpPosition")]
    public HelpPosition helpPosition;
    public override void CloseGUI()
    {
        // The grid is hidden and deactivated before the coffer GUI itself closes.
        GUIManager.GUICloset.Hide();
        GUIManager.GUICloset.gameObject.SetActive(false);
        
		GUIManager.CloseGUICoffer();
		BaseCloseGUI();
    }

    public override void PermanentCloseGUI()
    {
        NetSyncManagerLocker.Instance.Action_WantCloseLocker(true);
    }

    internal void SetCoffer(bool _isConfirmFromServer)
    {
        Init();
        confirmFromServer = _isConfirmFromServer;
        
        gameObject.SetActive(true);
        
        
        GUIManager.GUICloset.SetLocker(confirmFromServer);
        GUIManager.GUICloset.Show();
    }

    public void ConfirmFromServer()
    {
        GUIManager.GUICloset.ConfirmFromServer();
        confirmFromServer = true;
    }

    void Update()
    {
        if (isFocused)
        {
            BaseUpdate();
            // Until confirmation the grid shows empty slots and ignores input.
            if (confirmFromServer) GUIManager.GUICloset.OnUpdate();
        }
    }

    public override HelpPosition GetHelpPosition()
    {
        return helpPosition;
    }
}
