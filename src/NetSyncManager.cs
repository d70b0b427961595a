/*
 * Keeps one persistent coordinator that starts the per-feature sync components and runs the
 * per-frame ones. Start claims the static slot and starts the bundle download at once. It then
 * sets up the other components one frame after either startup, when SteamGameManager already
 * exists, or the first scene load. After that, scene-entered events from SteamGameManager switch
 * the component's enabled flag, which controls whether Update runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

public class NetSyncManager : MonoBehaviour
{
    [SerializeField]
    private NetSyncManagerArea netSyncArea;
    [SerializeField]
    private NetSyncManagerHideout netSyncHideout;
    [SerializeField]
    private NetSyncManagerFireplace netSyncFireplace;
    [SerializeField]
    private NetSyncManagerRest netSyncRest;
    [SerializeField]
    private NetSyncManagerLocker netSyncLocker;
    [SerializeField]
    private NetSyncManagerPoop netSyncPoop;
    [SerializeField]
    private NetSyncManagerItem netSyncItem;
    [SerializeField]
    private NetSyncManagerBundles netSyncBundles;

    /// <summary>
    /// Holds the first instance; any later copy removes its own component in Start and does nothing
    /// else.
    /// </summary>
    private static NetSyncManager Instance;

    private void Start()
    {
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        // Update stays off until scene 1 is entered, so the three per-frame managers are not
        // ticked in the menu.
        enabled = false;

        // The bundle download starts here on both launch paths, before the other managers are set
        // up.
        netSyncBundles.OnAwake();

        DontDestroyOnLoad(gameObject);
        if (SteamGameManager.Instance != null)
        { // Launch from steam.          
            StartCoroutine(AwakeGameManagers());
        }
        else
        { // Launch from main menu.
            SceneManager.sceneLoaded += MainSceneLoaded;
        }
    }

    private void MainSceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        // Unsubscribing first makes this run only for the first scene load after startup.
        SceneManager.sceneLoaded -= MainSceneLoaded;
        StartCoroutine(AwakeGameManagers());
    }

    private IEnumerator AwakeGameManagers()
    {
        yield return null; // Skip frame to let SteamGameManager load.
        
        netSyncArea.OnAwake();
        netSyncHideout.OnAwake();
        netSyncFireplace.OnAwake();
        netSyncRest.OnAwake();
        netSyncPoop.OnAwake();
        netSyncItem.OnAwake();
        netSyncLocker.OnAwake();

        // Subscribing after the seven OnAwake calls means each manager has already registered its
        // own scene handler.
        SteamGameManager.Instance.OnSceneEntered += new System.Action<uint>(Instance_OnSceneEntered);
    }

    private void Update()
    {
        netSyncHideout.OnUpdate();
        netSyncFireplace.OnUpdate();
        netSyncLocker.OnUpdate();
    }

    private void Instance_OnSceneEntered(uint sceneID)
    {
        // Scene IDs other than 0 and 1 leave the enabled state as it is.
        if (sceneID == 1)
        {
            enabled = true;
        }
        else if (sceneID == 0)
        {
            enabled = false;
        }
    }
}
