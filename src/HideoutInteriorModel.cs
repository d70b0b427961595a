using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The model of a hideout interior in the hideout. While a player builds or relocates it, it
/// follows that player's aim (isMoving) and is shown only where it can stand (canBuild);
/// StopMoveNow puts it down under its new parent, the hideout or the model it stands on.
/// </summary>
public class HideoutInteriorModel : MonoBehaviour
{
    /// <summary>
    /// Sent in two bits, so there are four.
    /// </summary>
    public enum UseType
    {
        Nothing,
        Restplace,
        Fireplace,
        Poopplace
    }

    public UseType myUseType;
    [HideInInspector]
    public HO_RestDataSetter myRestSetter;
    [HideInInspector]
    public HO_PoopPlaceDataSetter myPoopSetter;
    public FirePlace myFire;

    [NonSerialized]
    public HideoutInterior myInterior;
    [NonSerialized]
    public Hideout actHideout;
    [NonSerialized]
    public uint codeId;

    [NonSerialized]
    public bool isMoving;
    [NonSerialized]
    public bool canBuild;
    /// <summary>
    /// True while a new item is being built, false while a built one is relocated.
    /// </summary>
    [NonSerialized]
    public bool isNewBuild;

    /// <summary>
    /// Where the model stands (local to its parent), as saved and sent; the parent is the model
    /// with that code, or the hideout itself for 0.
    /// </summary>
    [NonSerialized]
    public Vector3 myFinalPosition;
    [NonSerialized]
    public float myFinalRotationY;
    [NonSerialized]
    public int myFinalParentCodeID;

    /// <summary>
    /// The placement before a relocation started, restored when it is cancelled.
    /// </summary>
    [NonSerialized]
    public Vector3 oldLocalPosition;
    [NonSerialized]
    public Transform oldParent;
    [NonSerialized]
    public float oldRotationY;

    /// <summary>
    /// The models standing on this one: those placed under it, and those being relocated from it
    /// (which return to it when the relocation is cancelled). The list is made anew on each call.
    /// </summary>
    public List<HideoutInteriorModel> children
    {
        get
        {
            List<HideoutInteriorModel> list = new List<HideoutInteriorModel>();
            foreach (Transform child in transform)
            {
                HideoutInteriorModel childModel = child.GetComponent<HideoutInteriorModel>();
                if (childModel != null)
                {
                    list.Add(childModel);
                }
            }
            if (actHideout != null)
            {
                foreach (HideoutInterior interior in actHideout.builtInteriors.Values)
                {
                    HideoutInteriorModel model = interior.ActualModel;
                    if (model != null && model.isMoving && model.oldParent == transform && !list.Contains(model))
                    {
                        list.Add(model);
                    }
                }
            }
            return list;
        }
    }

    public float RotationY
    {
        get { return transform.localEulerAngles.y; }
        set { transform.localEulerAngles = new Vector3(0f, value, 0f); }
    }

    /// <summary>
    /// Only decorations can stand on other interiors.
    /// </summary>
    public bool isDecorable
    {
        get { return myInterior != null && myInterior.buildType == HideoutInterior.BuildType.Decorable; }
    }

    /// <summary>
    /// The ground area the model covers; a decoration stands only on a model with a larger one.
    /// </summary>
    public float contentBase
    {
        get
        {
            Vector3 size = GetSize();
            return size.x * size.z;
        }
    }

    /// <summary>
    /// The longer of the model's sides on the ground.
    /// </summary>
    public float maxSiteSize
    {
        get
        {
            Vector3 size = GetSize();
            return Mathf.Max(size.x, size.z);
        }
    }

    /// <summary>
    /// A new item cannot be built into a hideout that has no space left.
    /// </summary>
    public bool isHideoutFull
    {
        get { return isNewBuild && actHideout != null && actHideout.actualSpace >= actHideout.maxSpace; }
    }

    Vector3 GetSize()
    {
        Collider modelCollider = GetComponent<Collider>();
        return modelCollider != null ? modelCollider.bounds.size : Vector3.zero;
    }

    public bool YouCanBuild()
    {
        return canBuild && !isHideoutFull;
    }

    /// <summary>
    /// Takes up the setters of rest or poop places on this object and the use they give.
    /// </summary>
    public void OnReset()
    {
        myRestSetter = GetComponent<HO_RestDataSetter>();
        myPoopSetter = GetComponent<HO_PoopPlaceDataSetter>();
        if (myRestSetter != null)
        {
            myUseType = UseType.Restplace;
        }
        else if (myPoopSetter != null)
        {
            myUseType = UseType.Poopplace;
        }
    }

    /// <summary>
    /// The model leaves its parent for the hideout itself (so removing the parent does not take
    /// it along) and stays hidden until the aim finds a place. A relocated rest or poop place
    /// cannot be used meanwhile.
    /// </summary>
    public void StartMove(Hideout hideout, bool _isNewBuild)
    {
        actHideout = hideout;
        isNewBuild = _isNewBuild;
        isMoving = true;
        canBuild = false;
        oldParent = transform.parent;
        oldLocalPosition = transform.localPosition;
        oldRotationY = RotationY;
        transform.SetParent(hideout.PlaceForBuiltInteriors, true);
        SetAllMeshRenderer(false);
        if (!isNewBuild)
        {
            switch (myUseType)
            {
                case UseType.Restplace:
                    NetSyncManagerRest.Instance.Hideout_StartRelocateRestplaceHO(myRestSetter);
                    break;
                case UseType.Poopplace:
                    NetSyncManagerPoop.Instance.Hideout_StartRelocatePoopplaceHO(myPoopSetter);
                    break;
            }
        }
    }

    /// <summary>
    /// Puts the model down at position (local to parent) turned by rotationY and keeps that
    /// placement as the final one. A relocated rest or poop place serves again; a new build is
    /// registered by the hideout.
    /// </summary>
    public void StopMoveNow(Vector3 position, Transform parent, float rotationY, NetSyncManagerHideout.ActionBuildType type)
    {
        transform.SetParent(parent, false);
        transform.localPosition = position;
        RotationY = rotationY;
        HideoutInteriorModel parentModel = parent != null ? parent.GetComponent<HideoutInteriorModel>() : null;
        myFinalPosition = position;
        myFinalRotationY = rotationY;
        myFinalParentCodeID = parentModel != null ? (int)parentModel.codeId : 0;
        isMoving = false;
        canBuild = false;
        isNewBuild = false;
        SetAllMeshRenderer(true);
        if (type != NetSyncManagerHideout.ActionBuildType.BuildingBuild)
        {
            switch (myUseType)
            {
                case UseType.Restplace:
                    NetSyncManagerRest.Instance.Hideout_FinishRelocateRestplaceHO(myRestSetter);
                    break;
                case UseType.Poopplace:
                    NetSyncManagerPoop.Instance.Hideout_FinishRelocatePoopplaceHO(myPoopSetter);
                    break;
            }
        }
    }

    public void SetAllMeshRenderer(bool isVisible)
    {
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = isVisible;
        }
    }
}
