/*
 * Start destroys this whole game object, while Init calls Init on every BaseTempNPC in its
 * children.
 */
using UnityEngine;

public class TempNPCManager : MonoBehaviour
{
    [SerializeField]
    private bool useTempNPC = false;

    private void Start()
    {

            Destroy(this.gameObject);
    }

    public void Init()
    {
        BaseTempNPC[] baseNPCs = this.gameObject.GetComponentsInChildren<BaseTempNPC>();

        foreach (BaseTempNPC npc in baseNPCs)
            npc.Init();
    }
}
