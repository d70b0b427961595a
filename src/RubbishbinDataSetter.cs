/*
 * Stores a rubbish bin's locker settings on a scene object, with a setter index picked on reset in
 * the same way as FireDataSetter. Reset also records the bin's rendered height and world position.
 * Editor_GetData packs the locker fields into InteractoDataLocker, the shape that
 * BaseDataSetter.Editor_LoadData reads back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RubbishbinDataSetter : BaseDataSetter
{
    public int setterIndex;
    public float height;
    public Vector3 actualPosition;
    public uint lockerID;
    public BaseLocker.SizeType sizeType;
    public Lock.LockType lockType;
    public bool wantLock;

    private void Reset()
    {
        OnReset();
    }
    public override void OnReset()
    {
        setterIndex = FindNewSetterIndex();
        // Height is the vertical extent of the world-space bounds of the first MeshRenderer found
        // on this object or its children.
        height = GetComponentInChildren<MeshRenderer>().bounds.size.y;
        // Captured only when OnReset runs; later moves of the object do not update it.
        actualPosition = transform.position;
    }

    public override int GetSetterIndex()
    {
        return setterIndex;
    }

    public override int FindNewSetterIndex()
    {
        if (setterIndex != 0)
        {
            return setterIndex;
        }

        RubbishbinDataSetter[] allSetters = FindObjectsOfType<RubbishbinDataSetter>();
        bool hasIt = false;
        for (int i = 0; i < allSetters.Length; i++)
        {
            if (allSetters[i].setterIndex == setterIndex && allSetters[i] != this)
            {
                hasIt = true;
                break;
            }
        }
        if (setterIndex == 0)
        {
            hasIt = true;
        }

        if (hasIt)
        {
            // Lowest free index from 1 to 19999 among all RubbishbinDataSetter objects found; if
            // none is free, the current index is returned.
            for (int i = 1; i < 20000; i++)
            {
                bool speci = false;
                foreach (var inStr in allSetters)
                {
                    if (inStr.setterIndex == i)
                    {
                        speci = true;
                        break;
                    }
                }
                if (speci)
                {
                    continue;
                }
                else
                {
                    return i;
                }
            }
        }
        return setterIndex;
    }
    public BaseInteractoData Editor_GetData()
    {
        // Height and actualPosition are not part of the returned data.
        return new InteractoDataLocker()
        {
            typeLocker = BaseLocker.TypeLocker.Rubbin,
            lockerID = this.lockerID,
            setterIndex = setterIndex,
            lockType = this.lockType,
            sizeType = this.sizeType,
            wantLock = this.wantLock,
        };
    }
}
