/*
 * Trigger volume that tells its FirePlace when a player controller enters or leaves. It sets the
 * fireplace's inArea flag and, for a fireplace whose isVisible is false, asks
 * NetSyncManagerFireplace to add or remove the player from the area.
 */
using UnityEngine;

// Class for colliders, when player enters the area
public class FireplaceCollider : MonoBehaviour
{
    private FirePlace myFireplace;

    public FirePlace FirePlace { get { return myFireplace; } set { myFireplace = value; } }

    /// <summary>
    /// Unity calls this when the component is added or reset in the editor; it ensures a trigger
    /// sphere, scales it 50 by 10 by 50 and puts it on layer 8.
    /// </summary>
    private void Reset()
    {
        if (GetComponent<SphereCollider>() == null)
        {
            gameObject.AddComponent<SphereCollider>();
        }

        Collider collider = gameObject.GetComponent<SphereCollider>();
        collider.isTrigger = true;
        collider.transform.localScale = new Vector3(50f, 10f, 50f);
        gameObject.layer = 8;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<PlayerController>() != null)
        {
            myFireplace.inArea = true;

            if (!myFireplace.isVisible)
            {
                 NetSyncManagerFireplace.Instance.Action_AddInAreaPlayer(myFireplace);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<PlayerController>() != null)
        {
            myFireplace.inArea = false;

            if (!myFireplace.isVisible)
            {
                NetSyncManagerFireplace.Instance.Action_DeleteInAreaPlayer(myFireplace);
            }
        }
    }
}
