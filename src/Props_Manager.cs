/*
 * Keeps the scene's registries of interactive props (hideouts, bins, insides, coffers, rests,
 * poops, fires and vending machines), looked up by setter index or ID and merged into arrays for
 * callers that treat them uniformly. Awake builds an insider lookup from the insides, wakes each
 * vending machine and leaves the object inactive until a nonzero scene is entered. While active,
 * Update runs two periodic refreshes on intervals from GameConfiguration and polls used vending
 * machines until each reports it has restarted. Static helpers reach the manager through
 * GetPropsManager, and vending machine state goes through a paired save and load that must read
 * values in the order they were written.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;


public class Props_Manager : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake without a check, so the most recently awakened manager wins; static
	/// helpers fall back to a scene search while it is still null.
	/// </summary>
	public static Props_Manager Instance;

    /// <summary>
    /// Insiders keyed by insiderCode, built once in Awake from the insides present at that time;
    /// insides added later through AddInside are not entered here.
    /// </summary>
    public Dictionary<string, InsiderNPC> allInsiders;

    /// <summary>
    /// Time.time stamps of the last insider refresh and shop refresh, reset on scene entry and
    /// compared in Update against the configured intervals.
    /// </summary>
    public float insider_lastUsedTime;
    public float insider_lastUsedTime_Shop;

    public Sprite defaultInsideSpriteBackground;

    public GameObject objForInsiders;
    public GameObject objForFireColliders;


    [Header("INGAME")]
    public List<Hideout> allHideouts = new List<Hideout>();
	public List<RubbishBin> allBins = new List<RubbishBin>();
    public List<Inside> allInsides = new List<Inside>();
    public List<Coffer> allCoffers = new List<Coffer>();
    public List<RestplaceNormal> allRests = new List<RestplaceNormal>();
    public List<Poopplace> allPoops = new List<Poopplace>();
    public List<FirePlace> allFires = new List<FirePlace>();
    public List<VendingMachine> allVendingMachines = new List<VendingMachine>();

    /// <summary>
    /// Machines used by the player that are waiting for TryRestart to succeed; Update removes each
    /// once it does.
    /// </summary>
    public List<VendingMachine> generatedVendingMachine = new List<VendingMachine>();

    private void Awake()
    {
        Instance = this;
        Steamworks.SteamGameManager.Instance.OnSceneEntered += Instance_OnSceneEntered;

        allInsiders = new Dictionary<string, InsiderNPC>();
        for ( int i = 0; i < allInsides.Count; i++ )
        {
            Inside _inside = allInsides[i];

            for ( int j = 0; j < _inside.insiders.Count; j++ )
            {
                // Dictionary.Add throws if two insiders share an insiderCode, which would stop the
                // rest of Awake.
                allInsiders.Add( _inside.insiders[j].insiderCode, _inside.insiders[j] );
            }
        }

        
        for(int i = 0; i < allVendingMachines.Count; i++)
        {
            allVendingMachines[i].OnAwake();
        }

        // Treating startup as scene 0 deactivates the object, so Update does not run until a
        // nonzero scene is entered.
        Instance_OnSceneEntered( 0 );
    }

    private void Instance_OnSceneEntered( uint sceneID )
    {
        if ( sceneID == 0 )
        {
            // Scene 0 disables the whole object and drops pending vending machines so none carry
            // over.
            gameObject.SetActive( false );
            generatedVendingMachine.Clear();
        }
        else
        {
            gameObject.SetActive( true );
            // Restarting both stamps at entry makes the first refreshes wait a full interval
            // rather than firing at once.
            insider_lastUsedTime = Time.time;
            insider_lastUsedTime_Shop = Time.time;
        }
    }

    private void Update()
    {
        // With an interval of 30 and a stamp of 100, the refresh runs on the first frame after
        // time 130 and the stamp moves to that frame's time, so each cycle can drift by up to a
        // frame.
        if ( Time.time > insider_lastUsedTime + GameConfiguration.goldenConfig.conversation.IntervalRestoreBT_RS )
        {
            insider_lastUsedTime = Time.time;
            for ( int i = 0; i < allInsides.Count; i++ )
            {
                allInsides[i].ActualizeInsiders();
            }

            foreach ( var item in Character.Instance.dictionaryOfHobos )
            {
                item.Value.ActualizeBT( );
            }
        }

        if ( Time.time > insider_lastUsedTime_Shop + GameConfiguration.goldenConfig.conversation.IntervalRestoreShop_RS )
        {
            insider_lastUsedTime_Shop = Time.time;
            for ( int i = 0; i < allInsides.Count; i++ )
            {
                allInsides[i].ActualizeShopSeed();
            }
            

            // Resets each hobo's lastShopSeed to -1, except hobos holding -2, which keep their
            // value.
            foreach ( var item in Character.Instance.dictionaryOfHobos )
            {
                if(item.Value.lastShopSeed != -2)
                {
                    item.Value.lastShopSeed = -1;
                }
            }
        }

        if(generatedVendingMachine != null)
        {
            for(int i = 0; i < generatedVendingMachine.Count; i++)
            {
                // A restarted machine is removed in place and i-- makes the next pass revisit the
                // same index: removing index 1 of three shifts the old index 2 into 1, which is
                // then checked.
                if(generatedVendingMachine[i].TryRestart())
                {
                    generatedVendingMachine.RemoveAt( i );
                    i--;
                }
            }
        }
    }

    //== Hideout ==//

    public static List<Hideout> GetAllHideouts()
    {
        Props_Manager _propsManager = GetPropsManager();
        return _propsManager.allHideouts;
    }

    //== RubbishBin ==//

    public RubbishBin GetBinFromSetterIndex( int setterIndex )
    {
        // Linear search returning the first bin with a matching setterIndex, or null when none
        // matches; the inside, coffer, rest, poop and fire lookups follow the same pattern with
        // their own index fields.
        for ( int i = 0; i < allBins.Count; i++ )
        {
            if ( allBins[i].setterIndex == setterIndex )
            {
                return allBins[i];
            }
        }
        return null;
    }

    public void AddBin( RubbishBin bin )
    {
        allBins.Add( bin );
    }

    //== Inside ==//

    public Inside GetInsideFromSetterIndex( int setterIndex )
    {
        for ( int i = 0; i < allInsides.Count; i++ )
        {
            if ( allInsides[i].insideDataSetterIndex == setterIndex )
            {
                return allInsides[i];
            }
        }
        return null;
    }

    public void AddInside( Inside ins )
    {
        allInsides.Add( ins );
    }

    public GameObject CreateInsiderGameObject( string nameObject )
    {
        // The new object is parented under objForInsiders of the singleton, which need not be the
        // instance this is called on.
        GameObject _obj = new GameObject(nameObject);
        _obj.transform.SetParent( Instance.objForInsiders.transform );
        return _obj;
    }

    //== Coffer ==//

    public Coffer GetCofferFromSetterIndex( int setterIndex )
    {
        for ( int i = 0; i < allCoffers.Count; i++ )
        {
            if ( allCoffers[i].cofferDataSetterIndex == setterIndex )
            {
                return allCoffers[i];
            }
        }
        return null;
    }

    public void AddCoffer( Coffer coff )
    {
        allCoffers.Add( coff );
    }

    //== RestplaceNormal ==//

    public RestplaceNormal GetRestFromSetterIndex( int setterIndex )
    {
        for ( int i = 0; i < allRests.Count; i++ )
        {
            if ( allRests[i].restSetterIndex == setterIndex )
            {
                return allRests[i];
            }
        }
        return null;
    }

    public void AddRest( RestplaceNormal rest )
    {
        allRests.Add( rest );
    }

    //== Poopplace ==//

    public Poopplace GetPoopFromSetterIndex( int setterIndex )
    {
        for ( int i = 0; i < allPoops.Count; i++ )
        {
            if ( allPoops[i].poopSetterIndex == setterIndex )
            {
                return allPoops[i];
            }
        }
        return null;
    }

    public void AddPoop( Poopplace poop )
    {
        allPoops.Add( poop );
    }

    //== FirePlace ==//
    public FirePlace GetFireFromSetterIndex( int setterIndex )
    {
        for ( int i = 0; i < allFires.Count; i++ )
        {
            if ( allFires[i].fireSetterIndex == setterIndex )
            {
                return allFires[i];
            }
        }
        return null;
    }

    public static FireplaceCollider AddFireCollider( FirePlace _fire)
    {
        // The name is the key for reuse: a later call for the same fire finds the existing child
        // by this name instead of creating another.
        string _name = _fire.GetUniqueNameForCanvas() + " fireCollider";
        Props_Manager _props = GetPropsManager();

        FireplaceCollider _coll = null;

        // GetComponentsInChildren without arguments skips inactive objects, so a collider on a
        // disabled child is not found and a new one is made.
        FireplaceCollider[] _array = _props.objForFireColliders.GetComponentsInChildren<FireplaceCollider>();

        for ( int i = 0; i < _array.Length; i++ )
        {
            if ( _array[i].name == _name )
            {
                _coll = _array[i];
                break;
            }
        }


        if ( _coll == null )
        {
            GameObject _obj = new GameObject(_name);
            _obj.transform.SetParent( _props.objForFireColliders.transform );
            _obj.transform.localPosition = Vector3.zero;
            _coll = _obj.AddComponent<FireplaceCollider>();
        }
        
        // Whether reused or new, the collider is rebound to the fire and moved to its current
        // position, so repeated calls also refresh placement.
        _coll.FirePlace = _fire;
        _coll.transform.position = _fire.actualPosition;
        return _coll;
    }

    public void AddFire( FirePlace _fire )
    {
        allFires.Add( _fire );
    }

    //== VendingMachine ==//
    public VendingMachine GetVendingMachineFromSetterIndex(int setterIndex)
    {
        // Compares machineID, so the setterIndex argument here is the machine ID that
        // SaveVendingMachines writes.
        for( int i = 0; i<allVendingMachines.Count; i++)
        {
            if(allVendingMachines[i].machineID== setterIndex)
            {
                return allVendingMachines[i];
            }
        }
        return null;
    }

    public void AddVendingMachine(VendingMachine ins)
    {
        allVendingMachines.Add(ins);
    }

    public static void InteractWithVendingMachine(VendingMachine vendMach)
    {
        // Marking the machine generated with a timestamp and queuing it lets Update poll
        // TryRestart until the machine is usable again.
        vendMach.isGenerated = true;
        vendMach.timeOfGenerating = Time.time;
        Instance.generatedVendingMachine.Add( vendMach );
        InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex,null);
        
        // The float Range gives a roll from 0 to 100; below 50 pays nothing, 50 up to 90 pays 2 to
        // 5 (the integer Range excludes 6), and the rest pays 20 or 40 with even odds, so about
        // half the uses pay nothing.
        float random = UnityEngine.Random.Range( 0,100);
        int value;
        if(random < 50)
        {
            value = 0;
        }else if(random<90)
        {
            value = UnityEngine.Random.Range( 2, 6 );
        }else
        {
            value = UnityEngine.Random.Range(0,2)==1?20:40;
        }

        if(value == 0)
        {
            NotificationManager.AddNothingFound();
        }else
        {
            Character.Instance.cash += value;
            NotificationManager.ChangeCash( value );

        }
    }

    public void SaveVendingMachines( BinaryFormatter bf, FileStream stream)
    {
        //SAVE ALL VENDING

        bf.Serialize( stream, allVendingMachines.Count );

        // File layout is the count, then for each machine its machineID followed by whatever that
        // machine's Save writes; LoadVendingMachines reads it back in exactly this order.
        for ( int i = 0; i < allVendingMachines.Count; i++ )
        {
            bf.Serialize( stream, allVendingMachines[i].machineID);
            allVendingMachines[i].Save( bf, stream );
        }
    }

    public void LoadVendingMachines(BinaryFormatter bf, FileStream stream)
    {
        //LOAD ALL VENDING
        int _count = (int)bf.Deserialize( stream );
        // Empties the pending restart queue before machine state is replaced from the file.
        Instance.generatedVendingMachine.Clear();

        for ( int i = 0; i < _count; i++ )
        {
            int _setterIndex = (int)bf.Deserialize( stream );
            // Machines are matched by ID rather than position, so list order may differ between
            // save and load, but every saved ID has to exist in allVendingMachines.
            VendingMachine _vendingMachine = GetVendingMachineFromSetterIndex(_setterIndex);
            _vendingMachine.Load( bf, stream );
        }
    }

    //== WHOLE ==//

    public static BaseLocker[] GetAllBaseLockers() {
        // Returns a new array on each call with bins, then insides, then coffers; changing it
        // leaves the registries untouched.
        Props_Manager _props = GetPropsManager();
        List<BaseLocker> _list = new List<BaseLocker>();
        _list.AddRange( _props.allBins.ToArray() );
        _list.AddRange( _props.allInsides.ToArray() );
        _list.AddRange( _props.allCoffers.ToArray() );
        return _list.ToArray();
    }

    public static BaseInteracto[] GetAllInteractos()
    {
        // Order is bins, insides, rests, fires, coffers, vending machines, poops; hideouts are not
        // included.
        Props_Manager _props = GetPropsManager();
        List<BaseInteracto> _list = new List<BaseInteracto>();
        _list.AddRange( _props.allBins.ToArray() );
        _list.AddRange( _props.allInsides.ToArray() );
        _list.AddRange( _props.allRests.ToArray() );
        _list.AddRange( _props.allFires.ToArray() );
        _list.AddRange( _props.allCoffers.ToArray() );
        _list.AddRange( _props.allVendingMachines.ToArray() );
        _list.AddRange( _props.allPoops.ToArray() );
        return _list.ToArray();
    }

    public static RestplaceNormal[] GetAllRests()
    {
        Props_Manager _props = GetPropsManager();
        return _props.allRests.ToArray();
    }
    
    public static Dictionary<uint, RestplaceNormal> GetAllRestsDictionary()
    {
        Props_Manager _props = GetPropsManager();
        Dictionary<uint, RestplaceNormal> _dic = new Dictionary<uint, RestplaceNormal>();

        for( int i = 0; i < _props.allRests.Count; i++ )
        {
            // Keyed by restID, so two rests with the same ID make Add throw; the poop and fire
            // dictionaries below behave the same with their own IDs.
            _dic.Add( _props.allRests[i].restID, _props.allRests[i] );
        }

        return _dic;
    }
    
    public static Poopplace[] GetAllPoops() {
        Props_Manager _props = GetPropsManager();
        return _props.allPoops.ToArray();
    }
    
    public static Dictionary<uint, Poopplace> GetAllPoopsDictionary()
    {
        Props_Manager _props = GetPropsManager();
        Dictionary<uint, Poopplace> _dic = new Dictionary<uint, Poopplace>();

        for ( int i = 0; i < _props.allPoops.Count; i++ )
        {
            _dic.Add( _props.allPoops[i].poopID, _props.allPoops[i] );
        }

        return _dic;
    }
    
    public static FirePlace[] GetAllFires() {
        Props_Manager _props = GetPropsManager();
        return _props.allFires.ToArray();
    }
    
    public static Dictionary<uint, FirePlace> GetAllFiresDictionary()
    {
        Props_Manager _props = GetPropsManager();
        Dictionary<uint, FirePlace> _dic = new Dictionary<uint, FirePlace>();

        for ( int i = 0; i < _props.allFires.Count; i++ )
        {
            _dic.Add( _props.allFires[i].firePlaceID, _props.allFires[i] );
        }

        return _dic;
    }

    private static Props_Manager GetPropsManager() {
        Props_Manager _props = Instance;
        if ( _props == null ) {
            // Falls back to a scene search when Awake has not yet set Instance, without storing
            // the result, so each such call searches again; with no manager in the scene it logs
            // and returns null.
            _props = FindObjectOfType<Props_Manager>();
            if ( _props == null ) {
                Debug.LogError("scena neobsahuje Props_Manager");
                return null;
            }
        }
        return _props;
    }
}
