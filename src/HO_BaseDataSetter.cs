/*
 * Base for hideout interior setters that build an interacto from their interior model.
 */
using UnityEngine;

public abstract class HO_BaseDataSetter : MonoBehaviour
{
    public HideoutInteriorModel myHOModel;
    public uint interiorCodeID => myHOModel.codeId;

    public abstract BaseInteracto GetInteracto();
}
