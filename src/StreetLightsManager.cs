/*
 * Caches every Light on this object and its children when Start runs; Update does nothing.
 */
using UnityEngine;

public class StreetLightsManager : MonoBehaviour
{
    private Light[] streetLights;
    private MeshRenderer[] emissionLights;

    private bool lightsOn;

    // Start is called before the first frame update
    void Start()
    {
        streetLights = GetComponentsInChildren<Light>();
    }

    // Update is called once per frame
    void Update()
    {
    }


}
