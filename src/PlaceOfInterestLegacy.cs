/*
 * Marks a place where NPCs can start or leave and records, as a bit mask built in Start, which
 * archetypes may use it. It supplies a target point that is either the object's position or a
 * random point in a rectangle next to it.
 */
using UnityEngine;

public class PlaceOfInterestLegacy : MonoBehaviour {

	public enum EntranceType{ StartExit, StartOnly, ExitOnly }
    public enum PlaceType { NotImportant, Train }


    public EntranceType entranceType;
    public PlaceType placeType;

    [SerializeField]
    private enum SizeType { Point, Area }
    [SerializeField]
    private SizeType sizeType;
    [SerializeField]
    private float boundSizeX;
    [SerializeField]
    private float boundSizeZ;


    [Header("Entrance authorization")]
    [SerializeField]
    private bool businessman = true;
    [SerializeField]
    private bool student = true;
    [SerializeField]
    private bool worker = true;
    [SerializeField]
    private bool senior = true;
    [SerializeField]
    private bool policeman = true;
    [SerializeField]
    private bool guardian = true;
    [SerializeField]
    private bool homeless;
    
    /// <summary>
    /// Bit n set means the archetype with enum value n is allowed. The mask stays 0 until Start
    /// runs, and 0 rejects every archetype.
    /// </summary>
    private int authorization = 0;

    public int Authorization
    {
        get
        {
            return this.authorization;
        }
    }

    // Use this for initialization
    void Start () {
        // Bits are set for refused archetypes, then the whole value is inverted. Allowed
        // archetypes, and every bit above the enum's range, end up set. With only homeless
        // refused, the mask is all ones except the homeless bit.
        this.authorization = 0;
        if (businessman == false)
        {
            this.authorization = this.authorization | 1 << (int)NPCAttributesLegacy.Archetype.businessman;
        }
        if (student == false)
        {
            this.authorization = this.authorization | 1 << (int)NPCAttributesLegacy.Archetype.student;
        }
        if (worker == false)
        {
            this.authorization = this.authorization | 1 << (int)NPCAttributesLegacy.Archetype.worker;
        }
        if (senior == false)
        {
            this.authorization = this.authorization | 1 << (int)NPCAttributesLegacy.Archetype.senior;
        }
        if (policeman == false)
        {
            this.authorization = this.authorization | 1 << (int)NPCAttributesLegacy.Archetype.policeman;
        }
        if (guardian == false)
        {
            this.authorization = this.authorization | 1 << (int)NPCAttributesLegacy.Archetype.guardian;
        }
        if (homeless == false)
        {
            this.authorization = this.authorization | 1 << (int)NPCAttributesLegacy.Archetype.homeless;
        }
        this.authorization = ~this.authorization;  // Invert
    }

    // Update is called once per frame
    void Update () {
	
	}

    public Vector3 targetPosition() {
        if (sizeType == SizeType.Point)
            return this.transform.position;

        // The rectangle runs from the position toward +x and +z by boundSizeX and boundSizeZ
        // rather than being centred on the object, and y stays at the object's height.
        Vector3 target = new Vector3(Random.Range(this.transform.position.x, this.transform.position.x + boundSizeX), this.transform.position.y, Random.Range(this.transform.position.z, this.transform.position.z + boundSizeZ));
        return target;
    }

	public bool validArchetypePlace(NPCAttributesLegacy.Archetype archetype) {
        int tempArchetype = 0;

        // A non-zero AND means the archetype's bit survived the inversion, which means its
        // checkbox was left ticked.
        tempArchetype = 1 << (int)archetype;

        if ((tempArchetype & this.authorization) != 0)
            return true;
		return false;
	}
}
