/*
 * Holds fireplace settings (ID, permanence, warming level and a list of buff effects) on a scene
 * object. When the component is reset, it picks a setter index so that each FireDataSetter gets a
 * small number that no other one in the scene uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FireDataSetter : BaseDataSetter
{
    public int setterIndex;
    public uint firePlaceID;
    public bool isPermanent;
    public CharacterBuff.Level buffWarmingLevel;
    public List<FireplaceBuffEffectSetter> buffEffects;

    private void Reset()
    {
        OnReset();
    }

    /// <summary>
    /// A nonzero index is kept as it is; only zero leads to a search for a new one.
    /// </summary>
    public override int FindNewSetterIndex()
    {
        if (setterIndex != 0)
        { 
            return setterIndex;
        }

        var allSetters = FindObjectsOfType<FireDataSetter>();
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
            // Returns the lowest value from 1 to 19999 that no FireDataSetter found by
            // FindObjectsOfType holds; with indices 1, 2 and 4 in use it returns 3. If every value
            // is taken, it falls through and returns the current index.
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

    public override int GetSetterIndex()
    {
        return setterIndex;
    }

    public override void OnReset()
    {
        setterIndex = FindNewSetterIndex();
    }

    [Serializable]
    public class FireplaceBuffEffectSetter
    {
        public CharacterBuff.BuffType buffType;
        public CharacterBuff.Level myLvl;
    }
}
