using UnityEngine;

/// <summary>
/// The prop an NPC carries (its umbrella), handed to NPCPropsBehavior by the behaviour tree. The
/// prop is rendered by the MeshRenderer that NPCPropsBehavior shows and hides.
/// </summary>
[CreateAssetMenu(fileName = "NPCProps", menuName = "AI/NPCProps")]
public class NPCProps : ScriptableObject
{
    [SerializeField]
    MeshRenderer prefab;

    public GameObject GetPrefab()
    {
        return prefab.gameObject;
    }
}
