/*
 * Defines the shared state and contract of interactive world objects. InteractoGlobalManager lends
 * each one a label canvas through SetCanvas and takes it back through RemoveCanvas. It also calls
 * InInteractiveArea and OutOfInteractiveArea as distance changes, and calls OnButtonDown while the
 * object is selected. Subclasses supply the type, help text, serialization and hideout hooks.
 * HO_BaseOnBuild and HO_BaseOnRemove keep the owning hideout's list keyed by HO_interiorCodeID,
 * and BaseInteractoData with the Editor_ helpers carries per-category editor data.
 */
using UnityEngine;

#region InteractoBase

[System.Serializable]
public abstract class BaseInteracto
{
    public enum CategoryInteracto
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not any named category.
        /// </summary>
        Locker = 1,
        Fireplace,
        RestplaceNormal,
        VendingMachine,
        Poopplace
    }

    public enum TypeInteracto
    {
        /// <summary>
        /// Member names double as icon keys: BaseInit and BaseOnReset look icons up by
        /// GetTypeInteracto().ToString(), so renaming a member changes its key.
        /// </summary>
        Bin = 0,
        Binhide,
        Coffer,
        Fireplace,
        Inside,
        NOTHING,
        RestplaceNormal,
        VendingMachine,
        Poopplace
    }

    [SerializeField]
    public string nameForEditor;

    public string iconString;
    /// <summary>
    /// Serves as the culling sphere centre and as the point InteractoGlobalManager uses to measure
    /// selection alignment.
    /// </summary>
    public Vector3 pivotPosition; // hlavni objekt
    public Vector3 iconPosition; // jak ocekava, ze bude canvas s iconu umistena v prostoru po inicializaci
    /// <summary>
    /// The distance from this point to the camera drives the label fade in ActualizeCanvas.
    /// </summary>
    public Vector3 actualPosition; // kde si misto vytvori pozici pro canvas

    public bool inArea; // zjisteno unitci jestli je v audio rangi
    /// <summary>
    /// Stays -1 while no canvas is lent. The manager reads it to know which pool index to return.
    /// </summary>
    internal int indexCanvas = -1;
    [System.NonSerialized]
    public InteractoCanvas myCanvas;
    public uint HO_interiorCodeID;

    public Hideout HO_hideout;

    public abstract void GetHelpString(ref string[] strings, out int count);
    public abstract bool IsInteractive();
    public abstract void Serialize(ref BitWriter bw, bool isMainThread);
    public abstract void Deserialize(ref BitReader br);
    public abstract string GetUniqueNameForCanvas();
    public abstract bool isFromHO();
    public abstract void SetMyPositions(); // maly nejasny pojem. kdyz ma urcity objekt tuto funkci, ma ji i potomek

    // virtual
    public virtual void InInteractiveArea()
    {
    }

    public virtual void OutOfInteractiveArea()
    {
    }

    // to na co budu spolehat, kdyz neco budu kopirovat pro potomky
    public abstract void OnReset();

    // cokoliv se stane, kdyz je tento objekt zmacnut
    public abstract void OnButtonDown();

    // typ interacta
    public abstract TypeInteracto GetTypeInteracto();
    public abstract CategoryInteracto GetCategorynteracto();

    // on Build, kde se objekt nastavi v databazi v HO
    public abstract void HO_OnBuild(Hideout _hideout);

    public abstract void HO_OnRemove();

    #region fceNotSetVOID

    // void fce
    public void BaseInit()
    {
        iconString = SpriteDatabase.TMP_GetStringIcon(GetTypeInteracto().ToString());
    }

    public void BaseOnReset()
    {
        nameForEditor = GetUniqueNameForCanvas();
        iconString = SpriteDatabase.TMP_GetStringIcon(GetTypeInteracto().ToString());
        nameForEditor = GetUniqueNameForCanvas();
        SetMyPositions();
    }

    /// <summary>
    /// myCanvas must be set. The distance passed on is measured from actualPosition, not from
    /// pivotPosition.
    /// </summary>
    public void ActualizeCanvas(Transform camTransform) // zavolana v Unity LateUpdate
    {
        myCanvas.LookAt(camTransform, Vector3.Distance(actualPosition, camTransform.position));
    }

    #endregion

    /// <summary>
    /// Only RubbishbinDataSetter supplies data. Other objects return null, which Editor_LoadData
    /// treats as nothing to load.
    /// </summary>
    public static BaseInteractoData Editor_GetData(GameObject obj)
    {
        if (obj.GetComponent<RubbishbinDataSetter>() != null)
        {
            return obj.GetComponent<RubbishbinDataSetter>().Editor_GetData();
        }

        return null;
    }

    public static void Editor_LoadData(GameObject obj, BaseInteractoData data)
    {
        if (data == null)
        { return; }

        // Locker data is passed on after a cast to InteractoDataLocker, while Fireplace and other
        // categories load nothing here. obj's BaseDataSetter is reset in every case, so obj must
        // carry one.
        switch (data.GetCategoryInteracto())
        {
            case CategoryInteracto.Locker:
                Editor_LoadData(obj, (InteractoDataLocker)data);
                break;

            case CategoryInteracto.Fireplace:
                break;
        }

        BaseDataSetter inter = obj.GetComponent<BaseDataSetter>();
        inter.OnReset();
    }

    public void SetCanvas(int v) // nastaveni ob canvasu
    {
        // v must be a valid allCanvases index. Binding moves the canvas to iconPosition and shows
        // iconString.
        myCanvas = InteractoGlobalManager.Instance.allCanvases[v];
        indexCanvas = v;
        myCanvas.SetRealtimeInteracto(this);
    }

    public void RemoveCanvas()
    {
        if (myCanvas != null)
            myCanvas.SetRealtimeInteracto(null);
        indexCanvas = -1;
    }

    // void fce
    public void HO_BaseOnBuild()
    {
        #region old

        // Adds this object to its hideout unless an entry with the same HO_interiorCodeID is
        // already there, so each code ID is listed at most once. HO_hideout must be set before
        // this is called.
        bool s = false;
        for (int i = 0; i < HO_hideout.interactos.Count; i++)
        {
            if (HO_interiorCodeID == HO_hideout.interactos[i].HO_interiorCodeID)
            {
                s = true;
                break;
            }
        }

        if (!s)
        {
            HO_hideout.interactos.Add(this);
        }

        #endregion old
    }

    public void HO_BaseOnRemove()
    {
        if (HO_hideout != null)
        {
            // Removes the first entry with a matching code ID, which may be a different instance
            // that shares that ID.
            for (int i = 0; i < HO_hideout.interactos.Count; i++)
            {
                if (HO_interiorCodeID == HO_hideout.interactos[i].HO_interiorCodeID)
                {
                    HO_hideout.interactos.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
#endregion InteractoBase

#region Interacto Custom Xml Data
/// <summary>
/// Editor-side data whose category chooses the loading path in BaseInteracto.Editor_LoadData.
/// </summary>
public abstract class BaseInteractoData
{
    public abstract BaseInteracto.CategoryInteracto GetCategoryInteracto();
}
#endregion InteractoCustomXmlData
