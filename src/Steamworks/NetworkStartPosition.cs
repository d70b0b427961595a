/*
 * Registers the object's transform with SteamGameManager on Awake and removes it on destroy. Only
 * one such component is allowed per object.
 */
using Steamworks;
using UnityEngine;

namespace Steamworks
{
    [DisallowMultipleComponent]
    public class NetworkStartPosition : MonoBehaviour
    {
        void Awake()
        {
            SteamGameManager.Instance.RegisterStartPosition(transform);
        }

        void OnDestroy()
        {
            SteamGameManager.Instance.UnregisterStartPosition(transform);
        }
    }
}
