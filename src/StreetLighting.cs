/*
 * Switches street lights and emissive materials when GameTime reports a new part of day. Awake
 * registers the listener. Each notification starts a coroutine that sets the emission keyword on
 * every material at once. It then enables or disables lights and renderers together, pausing a
 * frame every ten items. Part 0 turns everything off and part 1 turns it on. Any other value
 * leaves the keywords alone and turns lights and renderers off, because state starts false.
 */
using UnityEngine;
using System.Collections;

public class StreetLighting : MonoBehaviour, GameTime.PartOfDayListener {

    [SerializeField]
    private Light[] lights;

    [SerializeField]
    private MeshRenderer[] emissions;

    [SerializeField]
    private Material[] emisiveMaterials;

    public void NewPartOfDay(int newPartOfDay)
    {      
        // Stopping the earlier pass keeps an unfinished one from later overwriting the new state.
        StopAllCoroutines();
        StartCoroutine(UpdateLighting(newPartOfDay));
    }

    IEnumerator UpdateLighting(int partOfDay)
    {        
        bool state = false;

        switch (partOfDay)
        {
            case 0:
                state = false;

                for (int i = 0; i < emisiveMaterials.Length; i++)
                {
                    emisiveMaterials[i].DisableKeyword("_EMISSION");
                }

                break;

            case 1:
                state = true;

                for(int i = 0; i < emisiveMaterials.Length; i++)
                {
                    emisiveMaterials[i].EnableKeyword("_EMISSION");                        
                }
                break;
        }
        
        // The loop runs over the longer array and guards the index into the shorter one.
        if (lights.Length > emissions.Length)
        {
            int eL = emissions.Length;
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].enabled = state;

                if (i < eL)
                {
                    emissions[i].enabled = state;
                }

                // The check is also true at i = 0, so the first item changes this frame before a
                // pause. For example, 25 lights pause at 0, 10 and 20.
                if (i%10 == 0)
                {
                    yield return null;
                }
            }
        }
        else
        {
            int lL = lights.Length;
            for (int i = 0; i < emissions.Length; i++)
            {
                emissions[i].enabled = state;
                
                if (i < lL)
                {
                    lights[i].enabled = state;
                }
                
                if (i % 10 == 0)
                {
                    yield return null;
                }
            }
        }
    }

    void Awake()
    {
        GameTime.AddNewPartOfDayListener(this);
    }
}
