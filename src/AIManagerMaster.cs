/*
 * Drives the AI lifecycle for both roles. Awake prepares the Behavior Designer manager, the server
 * and client pools and the response system, then waits for the scene callback from
 * SteamGameManager. Entering scene 1 starts either the server or the client manager, chosen by
 * SteamP2PManager.isServer, together with a per-frame update loop. Entering any other scene stops
 * the loop and tears that manager down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using Steamworks;
using UnityEngine.AI;

public class AIManagerMaster : MonoBehaviour
{
    [Header("Managers")]
    [SerializeField] AIManagerServer server;
    [SerializeField] AIManagerClient client;
    [Header("Active/Inactive NPCs")]
    public Transform activeNPCParent;
    public Transform inactiveNPCParent;
    public Transform cacheNPCParent;
    public Transform modelsParent;
    [Header("Response")]
    [SerializeField]
   Transform responseCanvas;

    void Awake()
    {
        NavMesh.pathfindingIterationsPerFrame = 500;
        BehaviorManager manager = GetComponent<BehaviorManager>();
        manager.OnAwake();
        // The behavior manager stays disabled until scene 1 is entered.
        manager.enabled = false;

        server.OnAwake();
        client.OnAwake();

        ResponseManager.instance.OnAwake(responseCanvas);
        NPCModel.transparencyID = Shader.PropertyToID("_Transparency");

        SteamGameManager.Instance.OnSceneEntered += OnSceneEntered;
    }

    IEnumerator OnUpdate()
    {
        while (true)
        {
            // Yielding first delays the first update to the next frame; activeManager is set by
            // OnStart before this coroutine starts.
            yield return null;

            AIManager.activeManager.OnUpdate();
            ResponseManager.instance.OnUpdate();
        }
    }
    void OnSceneEntered(uint scene)
    {
        if (scene == 1u)
        {
            GetComponent<BehaviorManager>().enabled = true;
            if (SteamP2PManager.isServer)
            {
                server.OnStart();
            }
            else
            {
                client.OnStart();
            }

            StartCoroutine(OnUpdate());
        }
        else
        {
            StopAllCoroutines();

            GetComponent<BehaviorManager>().enabled = false;

            if (SteamP2PManager.isServer)
            {
                server.OnEnd();
            }
            else
            {
                client.OnEnd();
            }
        }
    }
}
