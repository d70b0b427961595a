/*
 * Downloads two asset bundles from a content server at startup and exposes them through read-only
 * properties. OnAwake must run first to set Instance and start the coroutine. The properties stay
 * null until the coroutine finishes. They also stay null if either request fails, or if
 * SteamGameManager.Instance exists once both downloads are done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Steamworks;

public class NetSyncManagerBundles : MonoBehaviour
{
    private AssetBundle textsBundle;
    private AssetBundle itemsBundle;

    public AssetBundle TextsBundle
    {
        get
        {
            return textsBundle;
        }
    }
    public AssetBundle ItemsBundle
    {
        get
        {
            return itemsBundle;
        }
    }

    public static NetSyncManagerBundles Instance;

    public void OnAwake()
    {
        Instance = this;
        StartCoroutine(DownloadBundles());
    }

    private IEnumerator DownloadBundles()
    {
        // Waits for Unity's cache system to be ready before any bundle request.
        while (!Caching.ready)
        {
            yield return null;
        }

        AssetBundle tBundle = null;
        AssetBundle iBundle = null;
        using (UnityWebRequest request = UnityWebRequest.GetAssetBundle("https://www.game-content.example/bundles/texts_bundle"))
        {
            yield return request.Send();
            // A failed text download ends the coroutine, so the items bundle is never requested.
            if (request.isError)
            {
                Debug.Log("Unable to download strings due to: " + request.error);
                yield break;
            }

            // The content is taken out before the using block disposes the request.
            tBundle = DownloadHandlerAssetBundle.GetContent(request);
        }

        using (UnityWebRequest request = UnityWebRequest.GetAssetBundle("https://www.game-content.example/bundles/items_bundle"))
        {
            yield return request.Send();
            if (request.isError)
            {
                Debug.Log("Unable to download items due to: " + request.error);
                yield break;
            }

            iBundle = DownloadHandlerAssetBundle.GetContent(request);
        }

        // Both fields are set together, and only on this path; otherwise the downloaded bundles
        // are not stored.
        if (SteamGameManager.Instance == null)
        { //load from url
            textsBundle = tBundle;
            itemsBundle = iBundle;
        }
    }
}
