/*
 * Picks a random point in a rectangle that spans boundSizeX and boundSizeZ from the transform's
 * position along positive X and Z, at the transform's height.
 */
using UnityEngine;

public class POIArea : PlaceOfInterest
{
    [SerializeField]
    float boundSizeX;
    [SerializeField]
    float boundSizeZ;
    public override Vector3 GetPosition()
    {
        Vector3 pos = new Vector3(UnityEngine.Random.Range(transform.position.x, transform.position.x+boundSizeX), transform.position.y, UnityEngine.Random.Range(transform.position.z, transform.position.z + boundSizeZ));
        return pos;
    }
}
