using UnityEngine;

/// <summary>
/// Holds the umbrella prefab that NPCBehaviourInRain instantiates for pedestrians given an
/// umbrella.
/// </summary>
public class NPCPropsLegacy : MonoBehaviour
{
    public GameObject umbrella;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
