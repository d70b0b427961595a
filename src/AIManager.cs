/*
 * Holds what the server and client NPC managers share: the static current manager, spawn prefabs,
 * pool parking positions, density limits, and an empty per-frame update hook that subclasses
 * override.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIManager : MonoBehaviour
{
    public static AIManager activeManager;

    public POIManager poiManager;
    public NPCAttributes Attributes;
    [SerializeField]
    protected Transform npcPrefab;
    [SerializeField]
    protected Transform hoboPrefab;

    protected Vector3 nullPosition = new Vector3(80000f, 80000f, 80000f);
    protected Vector3 awakePosition = new Vector3(-676f, -62.89756f, 300);
    protected string managerVarName = "AIManager";
    public const int MaxDensityPerPlayer = 30;
    public const int HoboCount = 3;
    [HideInInspector]
    public int maxDensity;

    public virtual void OnUpdate()
    {
    }
}
