/*
 * Base for scene components that carry a per-type integer index, plus a static editor helper that
 * rebuilds a rubbish-bin setter from saved locker data by copying the fields that
 * RubbishbinDataSetter.Editor_GetData writes out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class BaseDataSetter : MonoBehaviour
{
    public abstract int GetSetterIndex();
    public abstract int FindNewSetterIndex();
    public virtual void OnReset() { }
    public static void Editor_LoadData(GameObject obj, InteractoDataLocker _data)
    {
        BaseDataSetter setter = null;
        var typeLocker = _data.typeLocker;
        // Only the rubbish-bin locker type is handled; for any other type no component is added.
        if (typeLocker == BaseLocker.TypeLocker.Rubbin)
        {
            setter = obj.AddComponent<RubbishbinDataSetter>();
            ((RubbishbinDataSetter)setter).setterIndex = _data.setterIndex;
            ((RubbishbinDataSetter)setter).lockerID = _data.lockerID;
            ((RubbishbinDataSetter)setter).sizeType = _data.sizeType;
            ((RubbishbinDataSetter)setter).wantLock = _data.wantLock;
            ((RubbishbinDataSetter)setter).lockType = _data.lockType;

        }
    }
}
