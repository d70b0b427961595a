/*
 * Holds a locker's placement data (type, setter index, ID, size and lock settings) and always
 * reports the Locker category.
 */
using UnityEngine;

public class InteractoDataLocker : BaseInteractoData
{
    public BaseLocker.TypeLocker typeLocker;
    public int setterIndex;
    public uint lockerID;
    public BaseLocker.SizeType sizeType;

    public Lock.LockType lockType;
    public bool wantLock; 
    

    public override BaseInteracto.CategoryInteracto GetCategoryInteracto()
    {
        return BaseInteracto.CategoryInteracto.Locker;
    }
}
