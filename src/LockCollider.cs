/*
 * Makes sure the object carries a trigger sphere collider, then sets its scale to 10 and its layer
 * to 8.
 */
using UnityEngine;

public class LockCollider : MonoBehaviour
{
    public Lock myLock;

    public void OnReset()
    {
        if (GetComponent<SphereCollider>() == null)
        {
            gameObject.AddComponent<SphereCollider>();
        }
        Collider _sphereCollider = GetComponent<SphereCollider>();
        _sphereCollider.isTrigger = true;
        transform.localScale = new Vector3(10, 10, 10);
        gameObject.layer = 8;
    }
}
