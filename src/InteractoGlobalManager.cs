/*
 * Tracks every interactive object and chooses the one the player is looking at. A CullingGroup
 * holds one sphere per entry of allInteractos and reports three distance bands: band 0 is inside
 * InteractoReactDistance, band 1 is up to InteractoShowDistance, and band 2 is beyond.
 * StateChangedMethod reacts to band and visibility changes by lending or returning label canvases
 * from the freeCanvases pool and keeping nearInteractos in step. MyUpdate, called from outside
 * each frame, turns labels toward the camera, picks the best-aligned candidate among near objects
 * and the player's hideout objects, and hands it to SetInteracto, which updates actualInteracto
 * and the help display. OnReset must run before OnAwake, and MyUpdate does nothing until
 * myCameraTransform is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;


public class InteractoGlobalManager : MonoBehaviour
{
    public static InteractoGlobalManager Instance; 

    public InteractoHelp interactoHelp;
    public GameObject objForCanvas;
    /// <summary>
    /// Owned here: OnAwake creates it and Dispose releases it.
    /// </summary>
    CullingGroup group;


    #region list
    BoundingSphere[] spheres;
    public BaseInteracto[] allInteractos;
    /// <summary>
    /// Indexes into allInteractos that currently hold a canvas after entering band 0 or 1 while in
    /// view. Only these are candidates in MyUpdate's first pass.
    /// </summary>
    public List<int> nearInteractos;
    #endregion list

    #region Raycast
    [Header("Raycast")]
    public Transform myCameraTransform;
    /// <summary>
    /// -1 means nothing is selected, -2 means a hideout interacto is held in actualInteracto, and
    /// any other value is an index into allInteractos.
    /// </summary>
    public int actualInteractoIndex;
    public BaseInteracto actualInteracto;
    /// <summary>
    /// Best dot product found so far during MyUpdate. It starts each frame at angl, so angl is the
    /// minimum alignment a candidate needs.
    /// </summary>
    public float minAngle;
    /// <summary>
    /// Hideout candidate chosen this frame. When set, it outranks any near object.
    /// </summary>
    public BaseInteracto interFromHO;
    #endregion Raycast

    #region stringsManager

    /// <summary>
    /// These prompts are static and shared by all interactos. StringsManager_LanguageChanged
    /// rebuilds every one of them together.
    /// </summary>
    public static string strInteractoLockerLocked_NotEnoughPins;
    public static string strInteractoLockerLocked_NeedExpert;
    public static string strInteractoLockerLocked_NeedMaster;
    public static string strInteractoLockerLocked_Unlockable;
    public static string strInteractoLockerLocked_InProgress;
    public static string strInteractoLockerLocked_CanUnlock;
    public static string strInteractoHelpRubbin;
    public static string strInteractoHelpInside;
    public static string strInteractoHelpRest;
    public static string strInteractoHelpRestFull;
    public static string strInteractoHelpFireplace;

    public static string strInteractoHelpForCoffer;
    public static string strInteractoHelpVendingMachine;
    public static string strInteractoHelpVendingMachine_Checked; 

    public static string strInteractoHelpPoop;
    public static string strInteractoHelpPoopFull;
    #endregion stringsManager

    /// <summary>
    /// Alignment threshold. For example, a dot product of 0.9 accepts objects within about 26
    /// degrees of the camera's forward direction.
    /// </summary>
    public float angl;
    public InteractoCanvas[] allCanvases;
    /// <summary>
    /// Indexes into allCanvases that are not lent to any interacto. Lending always takes the first
    /// entry, and returned indexes are appended.
    /// </summary>
    public List<int> freeCanvases;

    [Header("local")]
    public int interactoIndex = -1;

    /// <summary>
    /// Collects every InteractoCanvas under objForCanvas, including inactive ones. OnAwake builds
    /// the free pool from this array, so this must run first.
    /// </summary>
    public void OnReset()
    {
        allCanvases = objForCanvas.GetComponentsInChildren<InteractoCanvas>(true);
    }

    public void OnAwake()
    {
        DontDestroyOnLoad(this.gameObject);

        allInteractos = Props_Manager.GetAllInteractos();
        freeCanvases = new List<int>();
        for (int i = 0; i < allCanvases.Length; i++)
        {
            freeCanvases.Add(i);
        }

        Instance = this;
        group = new CullingGroup();
        // The group stays without a camera until SetCamera runs or the main-menu scene assigns
        // one.
        group.targetCamera = null;
        // Two thresholds give three bands: 0 within InteractoReactDistance, 1 up to
        // InteractoShowDistance, and 2 beyond. StateChangedMethod reads these bands as
        // currentDistance.
        group.SetBoundingDistances(new float[] { GameConfiguration.goldenConfig.InteractoReactDistance, GameConfiguration.goldenConfig.InteractoShowDistance });

        BoundingSphere[] spheres = new BoundingSphere[allInteractos.Length];
        for (int i = 0; i < allInteractos.Length; i++)
        {
            // Each sphere sits at its object's pivotPosition with the react distance as radius.
            // Spheres keep allInteractos order, so event indexes map straight into allInteractos.
            // Positions are copied once here, so later changes to pivotPosition do not move the
            // spheres.
            spheres[i] = new BoundingSphere(allInteractos[i].pivotPosition, GameConfiguration.goldenConfig.InteractoReactDistance);
        }

        group.onStateChanged = StateChangedMethod;

        group.SetBoundingSpheres(spheres);
        // SetBoundingSpheres only hands over the array; this count decides how many of its spheres
        // are processed.
        group.SetBoundingSphereCount(spheres.Length);

        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        // Builds the prompts once now, because no language event has fired yet.
        StringsManager_LanguageChanged();

        TeamUtility.IO.InputAdapter.Instance.InputDeviceChanged += Instance_InputDeviceChanged;
        Instance_InputDeviceChanged(TeamUtility.IO.InputAdapter.inputDevice);

        interactoHelp.Init();

        Steamworks.SteamGameManager.Instance.OnSceneEntered += Instance_OnSceneEntered;
    }

    private void Instance_OnSceneEntered(uint sceneID)
    {
        // For scene 0, the menu camera becomes the culling camera, and distances are measured from
        // the fixed point (8000, 8000, 8000) instead of from the player.
        if (sceneID == 0) // main menu
        {
            group.targetCamera = GUIMenuManager.Instance.menuCamera;
            group.SetDistanceReferencePoint(new Vector3(8000, 8000, 8000));
        }
    }

    /// <summary>
    /// A device change alters the Interact button icon, so all prompts are rebuilt.
    /// </summary>
    private void Instance_InputDeviceChanged(TeamUtility.IO.InputDevice obj)
    {
        StringsManager_LanguageChanged();
    }

    private void StringsManager_LanguageChanged()
    {
        // Actionable prompts start with the Interact button's icon string and three spaces.
        // Blocked states get no button and are wrapped in a red rich-text colour tag.
        // HelpManager's table must already hold an Interact entry, or this lookup throws.
        var btn = HelpManager.TMP_GetButtonStringFromAction("Interact");
        var seed = "   ";
        strInteractoHelpFireplace = btn + seed + StringsManager.Get("GUIInteractoHelp_Fireplace");
        strInteractoHelpRest = btn + seed + StringsManager.Get("GUIInteractoHelp_Rest");
        strInteractoHelpRestFull = "<color=#ff6868>" + StringsManager.Get("GUIInteractoHelp_RestFull") + "</color>";
        strInteractoLockerLocked_NotEnoughPins = "<color=#ff6868>" + StringsManager.Get("GUIInteractoHelp_LockerLocked_NotEnoughPins") + "</color>";
        strInteractoLockerLocked_NeedExpert = "<color=#ff6868>" + StringsManager.Get("GUIInteractoHelp_LockerLocked_NeedExpert") + "</color>";
        strInteractoLockerLocked_NeedMaster = "<color=#ff6868>" + StringsManager.Get("GUIInteractoHelp_LockerLocked_NeedMaster") + "</color>";
        strInteractoLockerLocked_Unlockable = "<color=#ff6868>" + StringsManager.Get("GUIInteractoHelp_LockerLocked_Unlockable") + "</color>";
        strInteractoLockerLocked_InProgress = "<color=#ff6868>" + StringsManager.Get("GUIInteractoHelp_LockerLocked_InProgress") + "</color>";
        strInteractoHelpRubbin = btn + seed + StringsManager.Get("GUIInteractoHelp_Rubbin");
        strInteractoHelpInside = btn + seed + StringsManager.Get("GUIInteractoHelp_Inside");
        strInteractoHelpForCoffer = btn + seed + StringsManager.Get("GUIInteractoHelp_Coffer");
        strInteractoLockerLocked_CanUnlock = btn + seed + StringsManager.Get("GUIInteractoHelp_Locked_CanUnlock");
        strInteractoHelpVendingMachine = btn + seed + StringsManager.Get("GUIInteractoHelp_VendingMachine");
        strInteractoHelpVendingMachine_Checked = "<color=#ff6868>" + StringsManager.Get("GUIInteractoHelp_VendingMachine_Checked") + "</color>";

        strInteractoHelpPoop = btn + seed + StringsManager.Get("GUIInteractoHelp_Poop");
        strInteractoHelpPoopFull = "<color=#ff6868>" + StringsManager.Get("GUIInteractoHelp_PoopFull") + "</color>";
    }

    /// <summary>
    /// A canvas is lent while a sphere in view is at band 0 or 1 and holds none, and returned when it
    /// leaves view. The area is entered at band 0 or 1 but left only at band 2, so band 1 keeps whichever
    /// state is current.
    /// </summary>
    private void StateChangedMethod(CullingGroupEvent evt)
    {
        // Leaving view returns the canvas and drops the index from the near list, whatever the
        // band.
        if (evt.hasBecomeInvisible)
        {
            RemoveIInteracto(evt.index);
        }
        else if (evt.isVisible)
        {
            // The indexCanvas check stops a second canvas from being lent when a visible sphere
            // moves between bands 0 and 1.
            if (evt.currentDistance <= 1 && Instance.allInteractos[evt.index].indexCanvas == -1)
            {
                AddInteracto(evt.index);
            }
        }

        // Area membership is updated independently of visibility, so an object out of view can
        // still enter or leave the area.
        BaseInteracto inter = Instance.allInteractos[evt.index];
        if (!inter.inArea && evt.currentDistance <= 1)
        {
            inter.InInteractiveArea();
        }
        else if (inter.inArea && evt.currentDistance == 2)
        {
            inter.OutOfInteractiveArea();
        }
    }

    public void MyUpdate()
    {
        if (myCameraTransform == null)
        {
            return;
        }

        // While any of these GUI states holds, an NPC icon is shown, or the local player is
        // immortal, no new target is picked. A hideout target from an earlier frame is kept as -2;
        // otherwise the selection is cleared.
        if (GUIManager.isGUIActive || GUIManager.isGUIDecorateActive || GUIMenuManager.isActive || HUDInteractiveIcon.Instance.type == HUDInteractiveIcon.IconType.NPC || Steamworks.SteamP2PManager.activeManager.LocalPlayer.IsImmortal())
        {
            // jsme v menu
            SetInteracto(interFromHO != null ? -2 : -1, interFromHO);

            // Hideout labels still turn toward the camera in this state, but near labels are not
            // updated.
            if (Character.myHideout != null)
            {
                for (int i = 0; i < Character.myHideout.interactos.Count; i++)
                {
                    BaseInteracto inte = Character.myHideout.interactos[i];
                    if (inte.myCanvas != null)
                        inte.ActualizeCanvas(myCameraTransform);
                }
            }
        }
        else
        {
            //To default
            minAngle = angl;
            // Clears last frame's picks. Because minAngle also restarts at angl, nothing is
            // selected unless some candidate's dot product reaches angl.
            interactoIndex = -1;
            interFromHO = null;

            // from Generated Interaction Objects
            for (int i = 0; i < nearInteractos.Count; i++)
            {
                // Every entry received a canvas through AddInteracto, so ActualizeCanvas has one
                // to turn.
                BaseInteracto inte = allInteractos[nearInteractos[i]];

                inte.ActualizeCanvas(myCameraTransform);

                // Only band-0 objects, those inside the react distance, can be selected; band-1
                // objects just show their label. On a tie the later entry wins, because the test
                // uses >=.
                if (group.GetDistance(nearInteractos[i]) == 0)
                {
                    float dot = Vector3.Dot(myCameraTransform.forward, (inte.pivotPosition - myCameraTransform.position).normalized);
                    if (dot >= minAngle)
                    {
                        interactoIndex = nearInteractos[i];
                        minAngle = dot;
                    }
                }
            }

            // from  HideOut Interaction Objects
            if (Character.myHideout != null)
            {
                for (int i = 0; i < Character.myHideout.interactos.Count; i++)
                {
                    BaseInteracto inte = Character.myHideout.interactos[i];
                    if (inte.myCanvas != null)
                        inte.ActualizeCanvas(myCameraTransform);

                    // Hideout objects are not in the culling group, so their distance is checked
                    // directly against InteractoReactDistance. minAngle carries over from the near
                    // pass, so a hideout object must be at least as well aligned as the best near
                    // object to win.
                    float dot = Vector3.Dot(myCameraTransform.forward, (inte.pivotPosition - myCameraTransform.position).normalized);
                    float magnitude = (inte.pivotPosition - myCameraTransform.position).magnitude;
                    if (dot >= minAngle && magnitude <= GameConfiguration.goldenConfig.InteractoReactDistance)
                    {
                        interFromHO = inte;
                        minAngle = dot;
                    }
                }
            }

            // A hideout pick takes priority over any near pick. SetInteracto runs only when the
            // choice changed, so the help display is not reset every frame.
            if (interFromHO != null)
            {
                if (actualInteracto != interFromHO)
                {
                    SetInteracto(-2, interFromHO); // smyslem -2 je stav, kdy je prazdna inter a prazny actualInteracto. to se pouziva jen jako informace, aby se nenastavilo v inter canvas nic
                }
            }
            else
            {
                if (interactoIndex != actualInteractoIndex)
                {
                    SetInteracto(interactoIndex, null);
                }
            }

            if (actualInteracto != null)
            {
                // Called on every frame a selection exists, not only when a button is pressed; the
                // override decides what, if anything, to do.
                actualInteracto.OnButtonDown();
                interactoHelp.RotateText();
            }
        }
    }

    /// <summary>
    /// For a negative index, inter itself becomes the selection (null clears it) and the index is
    /// stored as given. For a non-negative index, inter is ignored and the object is looked up in
    /// allInteractos. In both cases interactoHelp is updated.
    /// </summary>
    public void SetInteracto(int index, BaseInteracto inter = null)
    {
        #region -1

        if (index < 0)
        {
            if (inter != null)
            {
                actualInteracto = inter;
                actualInteractoIndex = index;
                interactoHelp.Set(actualInteracto);
            }
            else
            {
                actualInteracto = null;
                actualInteractoIndex = index;
                interactoHelp.Set(actualInteracto);
            }
        }
        else
        {
            actualInteracto = allInteractos[index];
            actualInteractoIndex = index;
            interactoHelp.Set(actualInteracto);
        }

        #endregion -1
    }

    public static void AddInteracto(int _interactoIndex)
    {
        // If the pool is empty, the object is logged and skipped. It gets no canvas and is not
        // added to nearInteractos, so it cannot be selected until a later culling event retries.
        if (Instance.freeCanvases.Count == 0)
        {
            Debug.LogError("Nejsou volne canvasy pro " + Instance.allInteractos[_interactoIndex].iconString + " s interactoindexem " + _interactoIndex);
            return;
        }

        // The order matters: the first free index is lent, then removed from the pool, and then
        // the object becomes a selection candidate.
        Instance.allInteractos[_interactoIndex].SetCanvas(Instance.freeCanvases[0]);

        Instance.freeCanvases.RemoveAt(0);

        Instance.nearInteractos.Add(_interactoIndex);
    }

    /// <summary>
    /// Lends one canvas per hideout object with no empty-pool check, so running out throws
    /// ArgumentOutOfRangeException at freeCanvases[0]. These objects are not added to
    /// nearInteractos; MyUpdate scans hideout objects through Character.myHideout instead.
    /// </summary>
    public static void AddHideoutInteractos(List<BaseInteracto> hideoutInteractos, bool needActualizeInteractiveArea)
    {
        for (int i = 0; i < hideoutInteractos.Count; i++)
        {
            BaseInteracto inta = hideoutInteractos[i] as BaseInteracto;
            inta.SetCanvas(Instance.freeCanvases[0]);

            if(needActualizeInteractiveArea)
            {
                inta.InInteractiveArea();
            }

            Instance.freeCanvases.RemoveAt(0);
        }
    }

    public static void AddHideoutInteracto(Hideout hideout, BaseInteracto hideoutInteracto, bool needActualizeInteractiveArea)
    {
        BaseInteracto interac = hideoutInteracto;

        // Acts only for the player's own hideout. The area is entered regardless of GUI state, but
        // no canvas is lent while the decorate GUI is active.
        if (Character.myHideout != null && hideout.hideoutID == Character.myHideout.hideoutID)
        {
            interac.InInteractiveArea();
            if (!GUIManager.isGUIDecorateActive)
            {
                interac.SetCanvas(Instance.freeCanvases[0]);

                Instance.freeCanvases.RemoveAt(0);
            }
        }
    }

    public static void RemoveHideoutInteractos(List<BaseInteracto> hideoutInteractos, bool wantoutOfInteractiveArea)
    {
        for (int i = 0; i < hideoutInteractos.Count; i++)
        {
            BaseInteracto inta = hideoutInteractos[i] as BaseInteracto;

            // Only a lent canvas goes back to the pool, so objects that never had one do not add
            // -1 to it.
            if (inta.indexCanvas != -1)
            {
                Instance.freeCanvases.Add(inta.indexCanvas);
            }

            inta.RemoveCanvas();

            if (wantoutOfInteractiveArea)
            {
                inta.OutOfInteractiveArea();
            }
        }

        // Clears the selection unconditionally, even if it was not one of these objects.
        Instance.SetInteracto(-1, null);
    }

    public static void RemoveHideoutInteracto(BaseInteracto hideoutInteracto)
    {
        BaseInteracto inta = hideoutInteracto;

        if (inta.indexCanvas != -1)
        {
            Instance.freeCanvases.Add(inta.indexCanvas);
        }

        inta.RemoveCanvas();
        inta.OutOfInteractiveArea();
        Instance.SetInteracto(-1, null);
    }

    #region mainthread fce
    /// <summary>
    /// get the main thread manager script for interacto objects,
    /// looks it up in the scene when the static instance is not set
    /// </summary>
    /// <returns>InteractoGlobalManager</returns>
    public static InteractoGlobalManager GetGlobalManager()
    {
        // A manager found by the scene search is not stored in Instance, so every call made before
        // OnAwake repeats the search.
        InteractoGlobalManager manager = Instance;
        if (manager == null)
        {
            manager = FindObjectOfType<InteractoGlobalManager>();
            if (manager == null)
            {
                Debug.LogError("scena neobsahuje InteractoGlobalManager");
                return null;
            }
        }
        return manager;
    }
    #endregion mainthread fce

    #region Void fce

    public static void RemoveIInteracto(int _interactoIndex)
    {
        // Reads indexCanvas before RemoveCanvas resets it to -1; an object seen only from afar has none.
        if (Instance.allInteractos[_interactoIndex].indexCanvas != -1)
            Instance.freeCanvases.Add(Instance.allInteractos[_interactoIndex].indexCanvas);
        Instance.allInteractos[_interactoIndex].RemoveCanvas();

        // Drops the selection only if it was this object; a hideout selection (-2) is unaffected.
        if (Instance.actualInteractoIndex == _interactoIndex)
        {
            Instance.SetInteracto(-1, null);
        }

        // Removes by value; an index that is not in the list is ignored.
        Instance.nearInteractos.Remove(_interactoIndex);
    }

    /// <summary>
    /// group is null afterwards, and both MyUpdate and SetCamera use it, so neither may run after
    /// this.
    /// </summary>
    public static void Dispose()
    {
        if (Instance == null)
            return;

        Instance.group.Dispose();
        Instance.group = null;
    }


    public void SetCamera(Camera _camera)
    {
        myCameraTransform = _camera.transform;
        group.targetCamera = _camera;
        // Band distances are now measured from the camera's transform and follow it as it moves.
        group.SetDistanceReferencePoint(_camera.transform);
    }
    #endregion void fce
}
