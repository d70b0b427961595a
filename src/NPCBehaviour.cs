/*
 * Base class for NPC behaviours. InitializeBehaviour caches the NPCAttributes_v2, computes the
 * first path and draws a walking speed between 3 and 4. Inside is a timed stop that hides the NPC
 * through Deactivate and brings it back turned around through Activate, both of which subclasses
 * override.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NPCAttributes_v2))]
public class NPCBehaviour : MonoBehaviour {

    protected NPCAttributes_v2 attributes;
    protected float speed;

    protected delegate bool ModeDelegate();
    protected ModeDelegate[] modes;

    protected void InitializeBehaviour(){
        attributes = GetComponent<NPCAttributes_v2>();

        attributes.calculatePath();
        speed = Random.Range(3f, 4f);
    }

    // Debug tools
    protected void DebugTools()
    {
    }

    // Essential modes for NPCs
    protected bool Basic(){
		return true;
    }

    // The developer must add a way to exit the Inside()
    float waitTime;
    /// <summary>
    /// Returns false while waiting and true once, on the call where the pause has ended. The
    /// integer Random.Range excludes 35, so the pause lasts 20 to 34 seconds.
    /// </summary>
    protected bool Inside(){
        if (!attributes.startedTransition)
        {
            waitTime = Time.time + Random.Range(20, 35);
            
            attributes.startedTransition = true;
            Deactivate();
            return false;
        }
        else if (Time.time > waitTime)
        {
            attributes.calculatePath();
            this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y+180, this.transform.eulerAngles.z);
            Activate();
            return true;
        }
        else
        {
            return false;
        }
    }

    protected virtual void Deactivate(){

    }

    protected virtual void Activate(){
    }
}
