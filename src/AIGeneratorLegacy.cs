/*
 * Builds NPC GameObjects. GenerateUMA creates an empty object at the given position under this
 * GameObject and runs an appearance routine chosen by archetype. It then attaches a hidden text
 * display, a box collider, an NPCAttributesLegacy filled by a per-archetype setup method, a
 * NavMeshAgent and an AudioSource. The appearance routines for male and female workers, policemen
 * and homeless NPCs draw Unity random numbers to pick hair colour, face overlays, clothes and
 * hats. They pass slot indices, names and colours to the SetSlot, AddOverlay and LinkOverlay
 * helpers. Start must run before any call, since CreateHomeless reads the SpawnNPC that Start
 * caches.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class AIGeneratorLegacy : MonoBehaviour
{
    /// <summary>
    /// Instantiated once per NPC. The prefab's root object must carry a Text component, which is
    /// disabled at spawn, and a TextDisplay component, which is handed to
    /// NPCAttributesLegacy.textDisplay.
    /// </summary>
    public GameObject textDisplayPrefab;
    [Range(-1.0f, 1.0f)]
    public float happiness;
    public RuntimeAnimatorController animController;
    public static float maxDensity;
    int numberOfSlots = 12;
    AIWeatherControl weatherControl;
    SpawnNPC spawnNPC;

    /// <summary>
    /// Caches sibling components once. If GenerateUMA runs for a homeless NPC before Start, or with
    /// no SpawnNPC on this GameObject, CreateHomeless fails when it reads spawnNPC.actualDensity.
    /// </summary>
    void Start()
    {
        weatherControl = GetComponent<AIWeatherControl>();
        spawnNPC = GetComponent<SpawnNPC>();
    }

    void Update()
    {

       
    }

    /// <summary>
    /// Creates one NPC at the given world position. Archetypes other than worker, policeman and
    /// homeless (student, businessman, senior, guardian) skip both the appearance routine and the
    /// attribute setup. They keep NPCAttributesLegacy's field initializers, such as defaultSpeed
    /// 3.5 and chaseSpeed 8.5.
    /// </summary>
    public void GenerateUMA(Vector3 position, NPCAttributesLegacy.Archetype archetype)
    { 
        GameObject NPCPrefab = new GameObject("NPC");
        // The NPC tag must exist in the project's tag list, or Unity throws when it is assigned.
        NPCPrefab.tag = "NPC";
        NPCPrefab.layer = 10;

        if (archetype == NPCAttributesLegacy.Archetype.worker)
        {
            // Random.Range with int bounds excludes the upper bound, so pc is 0 or 1 and each body
            // is chosen half the time.
            int pc = UnityEngine.Random.Range(0, 2);
            if (pc == 0) {
                CreateWorker();
            } else
            {
                CreateWorkerFemale();
            }
            
        }
        else if (archetype == NPCAttributesLegacy.Archetype.policeman)
        {
            CreatePoliceman();
        }
        else if (archetype == NPCAttributesLegacy.Archetype.homeless)
        {
            CreateHomeless();
        }

        // Parent, position and rotation are set before NPCAttributesLegacy is added, so the spawn
        // point is in place when its Start compares destinations against transform.position.
        NPCPrefab.transform.parent = this.gameObject.transform;
        NPCPrefab.transform.position = position;
        NPCPrefab.transform.localRotation = Quaternion.identity;

        //Initialize GameObject for display NPCs thoughts
        GameObject temp = Instantiate(textDisplayPrefab);          
        // SetParent keeps the world position by default, so the next line moves the display onto
        // the NPC's pivot explicitly.
        temp.transform.SetParent(NPCPrefab.transform);                 
        temp.transform.position = NPCPrefab.transform.position;        
        // The Text starts disabled, so the display stays hidden until other code enables it.
        temp.GetComponent<Text>().enabled = false;                     

        //Bounding box for collision etc.
        BoxCollider box = NPCPrefab.AddComponent<BoxCollider>();
        // With center y 2 and size y 4, the box spans local y 0 to 4, matching the 4-unit agent
        // height set below. Its 0.8 footprint is narrower than the agent's 2-unit diameter (radius
        // 1).
        box.center = new Vector3(0f, 2.0f, 0f);
        box.size = new Vector3(0.8f, 4f, 0.8f);

        //Setup basic attributes
        NPCAttributesLegacy attributes = NPCPrefab.AddComponent<NPCAttributesLegacy>();
        attributes.archetype = archetype;                               /*Archetype of the NPC character -> See NPCAttributes for more info*/
        // GetComponent searches only the root of the instantiated prefab, so TextDisplay must sit
        // on that root object and not on a child.
        attributes.textDisplay = temp.GetComponent<TextDisplay>();

        if (archetype == NPCAttributesLegacy.Archetype.worker)
        {
            SetupWorkerAttributes(attributes);//Setup additional attributes for specific archetype
        }
        else if (archetype == NPCAttributesLegacy.Archetype.policeman)
        {
            SetupPolicemanAttributes(attributes);//Setup additional attributes for specific archetype
        }
        else if (archetype == NPCAttributesLegacy.Archetype.homeless)
        {
            SetupHomelessAttributes(attributes);//Setup additional attributes for specific archetype
        }

        // The agent is added after NPCAttributesLegacy, yet that component's Start still finds it,
        // because Unity runs Start later and not inside AddComponent.
        NavMeshAgent agent = NPCPrefab.AddComponent<NavMeshAgent>();
        agent.radius = 1.0f;
        agent.height = 4f;

        NPCPrefab.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Builds a male worker look from independent random draws: hair colour, up to two beard
    /// overlays, optional hair, one of two eyebrows, base body slots, then one of three outfits.
    /// </summary>
    void CreateWorker()
    {
        Color skinColor = new Color();
        // All four appearance routines use this same fixed skin colour, built from 0-255 channel
        // values divided by 255.
        skinColor = new Color(255 / 255f, 249 / 255f, 232 / 255f);

        Color myHairColor = Color.black;
        // pc is 0 to 6. Draws 0-2 (3 in 7) give red random in 0.57-0.75 with green 0.34 and no
        // blue. Draws 3-5 (3 in 7) give an equal-channel grey up to 0.28. Draw 6 (1 in 7) gives
        // the last branch, with a random green.
        int pc = UnityEngine.Random.Range(0, 7);
        if ((pc >= 0) && (pc <= 2))
        {
            myHairColor = new Color(UnityEngine.Random.Range(0.57f, 0.75f), 0.34f, 0f, 1f);
        }
        else if ((pc >= 3) && (pc <= 5))
        {
            float colorLevel = UnityEngine.Random.Range(0.0f, 0.28f);
            myHairColor = new Color(colorLevel, colorLevel, colorLevel, 1f);
        }
        else
        {
            myHairColor = new Color(198 / 255f, UnityEngine.Random.Range(149 / 255f, 167 / 255f), 0f, 1f);
        }

        SetSlot(0, "MaleEyes");
        AddOverlay(0, "EyeOverlay");


        SetSlot(1, "MaleInnerMouth");
        AddOverlay(1, "InnerMouth");

        SetSlot(2, "MaleFace");
        AddOverlay(2, "MaleHead02", skinColor);

        pc = UnityEngine.Random.Range(0, 4);
        switch (pc)
        {
            case 0:
                break;
            case 1:
                // Multiplying a Color by a float scales all four channels, alpha included: hair
                // (0.6, 0.34, 0, 1) times 0.15 gives (0.09, 0.051, 0, 0.15).
                AddOverlay(2, "MaleBeard01", myHairColor * 0.15f);
                break;
            case 2:
                AddOverlay(2, "MaleBeard02", myHairColor * 0.15f);
                break;
            case 3:
                AddOverlay(2, "MaleBeard03", myHairColor * 0.15f);
                break;
        }

        // A second, independent beard draw. Since case 0 skips in each draw, the face gets no
        // beard overlay with probability 1/4 * 1/4 = 1/16, and both draws can add one.
        pc = UnityEngine.Random.Range(0, 4);
        switch (pc)
        {
            case 0:
                break;
            case 1:
                AddOverlay(2, "MaleBeard01", myHairColor * 0.15f);
                break;
            case 2:
                AddOverlay(2, "MaleBeard02", myHairColor * 0.15f);
                break;
            case 3:
                AddOverlay(2, "MaleBeard03", myHairColor * 0.15f);
                break;
        }

        // Hair overlays use 0.25 of the hair colour and are skipped one time in three. The eyebrow
        // draw below uses 0.05 and always adds one overlay.
        pc = UnityEngine.Random.Range(0, 3);
        switch (pc)
        {
            case 0:
                break;
            case 1:
                AddOverlay(2, "MaleHair01", myHairColor * 0.25f);
                break;
            case 2:
                AddOverlay(2, "MaleHair02", myHairColor * 0.25f);
                break;
        }

        pc = UnityEngine.Random.Range(0, 2);
        switch (pc)
        {
            case 0:
                AddOverlay(2, "MaleEyebrow01", myHairColor * 0.05f);
                break;
            case 1:
                AddOverlay(2, "MaleEyebrow02", myHairColor * 0.05f);
                break;
        }
        
        // Torso and hands both get MaleBody01 in skin colour. Shoes go in slot 6 on male bodies,
        // whereas the female routine puts them in slot 7.
        SetSlot(3, "MaleTorso");
        AddOverlay(3, "MaleBody01", skinColor);

        SetSlot(4, "MaleHands");
        AddOverlay(4, "MaleBody01", skinColor);

        SetSlot(6, "LeatherShoes");
        AddOverlay(6, "LeatherShoes");

        // Outfit draw over 0 to 3: 0 gives the jumper outfit (1 in 4), 1 or 2 the coat outfit (1
        // in 2), and 3 the vest outfit (1 in 4).
        pc = UnityEngine.Random.Range(0, 4);
        if (pc == 0)
        {
            SetSlot(3, "Jumper");
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    AddOverlay(3, "Jumper");
                    break;
                case 1:
                    AddOverlay(3, "Jumper", new Color(0, (170f/255f), (64f/255),1f));
                    break;
                case 2:
                    AddOverlay(3, "Jumper", new Color((255f / 255f), (35f / 255), (49f / 255), 1f));
                    break;
                case 3:
                    AddOverlay(3, "Jumper", new Color((33f / 255f), (33f / 255), (33f / 255), 1f));
                    break;
            }
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    SetSlot(5, "Pants");
                    AddOverlay(5, "Pants1b");
                    break;
                case 1:
                    SetSlot(5, "Trousers");
                    AddOverlay(5, "Trousers1a");
                    break;
            }
            // Headwear draw over 0 to 6. Cases 0-4 pick a hat and colour; cases 5 and 6 make no
            // slot 7 call, so 2 in 7 workers in this outfit have no headwear.
            switch (UnityEngine.Random.Range(0, 7))
            {
                case 0:
                    SetSlot(7, "Zmijovka");
                    AddOverlay(7, "Zmijovka");
                    break;
                case 1:
                    SetSlot(7, "Zmijovka");
                    AddOverlay(7, "Zmijovka", new Color((39f / 255f), (39f / 255), (39f / 255), 1f));
                    break;
                case 2:
                    SetSlot(7, "WinterHat");
                    AddOverlay(7, "WinterHat");
                    break;
                case 3:
                    SetSlot(7, "WinterHat");
                    AddOverlay(7, "WinterHat", new Color((39f / 255f), (39f / 255), (39f / 255), 1f));
                    break;
                case 4:
                    SetSlot(7, "WinterHat");
                    AddOverlay(7, "WinterHat", new Color((139f / 255f), (60f / 255), (0f / 255), 1f));
                    break;
                case 5:
                    break;
                case 6:
                    break;
            }

            // Each worker outfit branch ends with RandomBodyProportion, whereas the policeman and
            // homeless routines pass explicit mass and height instead.
            RandomBodyProportion();
        }
        else if ((pc == 1) || (pc == 2))
        {
            SetSlot(3, "Coat");
            AddOverlay(3, "Coat", new Color((92f / 255f), (92f / 255), (92f / 255), 1f));

            // The coat outfit always fills slot 7 with CoatHat. Only its colour is random: plain
            // or tinted, each half the time.
            SetSlot(7, "CoatHat");
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    AddOverlay(7, "CoatHat");
                    break;
                case 1:
                    AddOverlay(7, "CoatHat", new Color((159f / 255f), (89f / 255), (0f / 255), 1f));
                    break;
            }

            RandomBodyProportion();
        }
        else if (pc == 3)
        {
            SetSlot(3, "Vest");
            // Vest colour draw over 0 to 3: plain or one of three tints, each 1 in 4.
            switch (UnityEngine.Random.Range(0, 4))
            {
                case 0:
                    AddOverlay(3, "Vest");
                    break;
                case 1:
                    AddOverlay(3, "Vest", new Color((44f / 255f), (111f / 255f), (167f / 255f), 1f));
                    break;
                case 2:
                    AddOverlay(3, "Vest", new Color((44f / 255f), (167f / 255f), (50f / 255f), 1f));
                    break;
                case 3:
                    AddOverlay(3, "Vest", new Color((255f / 255f), (251f / 255f), (146f / 255f), 1f));
                    break;
            }
            // Leg-wear draw over 0 to 4. Each option is 1 in 5, so one of the three jeans overlays
            // appears 3 times in 5.
            switch (UnityEngine.Random.Range(0, 5))
            {
                case 0:
                    SetSlot(5, "Pants");
                    AddOverlay(5, "Pants1b");
                    break;
                case 1:
                    SetSlot(5, "Jeans");
                    AddOverlay(5, "Jeans2a");
                    break;
                case 2:
                    SetSlot(5, "Jeans");
                    AddOverlay(5, "Jeans2b");
                    break;
                case 3:
                    SetSlot(5, "Jeans");
                    AddOverlay(5, "Jeans2c");
                    break;
                case 4:
                    SetSlot(5, "Trousers");
                    AddOverlay(5, "Trousers1a");
                    break;
            }
            switch (UnityEngine.Random.Range(0, 7))
            {
                case 0:
                    SetSlot(7, "Zmijovka");
                    AddOverlay(7, "Zmijovka");
                    break;
                case 1:
                    SetSlot(7, "Zmijovka");
                    AddOverlay(7, "Zmijovka", new Color((39f / 255f), (39f / 255), (39f / 255), 1f));
                    break;
                case 2:
                    SetSlot(7, "WinterHat");
                    AddOverlay(7, "WinterHat");
                    break;
                case 3:
                    SetSlot(7, "WinterHat");
                    AddOverlay(7, "WinterHat", new Color((39f / 255f), (39f / 255), (39f / 255), 1f));
                    break;
                case 4:
                    SetSlot(7, "WinterHat");
                    AddOverlay(7, "WinterHat", new Color((139f / 255f), (60f / 255), (0f / 255), 1f));
                    break;
                case 5:
                    break;
                case 6:
                    break;
            }

            RandomBodyProportion();
        }
    }

    /// <summary>
    /// Female counterpart with a different slot layout: shoes in slot 7, eyelashes in 11, hair in 8
    /// and 9, and hats in 10. Hands and feet link to the torso slot 3 instead of getting their own
    /// overlays.
    /// </summary>
    void CreateWorkerFemale() {
        Color skinColor = new Color();
        skinColor = new Color(255 / 255f, 249 / 255f, 232 / 255f);

        Color myHairColor = Color.black;
        // pc is 0 to 7. Draws 0-2 (3 in 8) give the same red-green mix as the male routines. Draws
        // 3-5 (3 in 8) give a grey up to 0.14, darker than the male 0.28 cap. Draws 6-7 (2 in 8)
        // give full red with green in 239/255 to 1 and no blue.
        int pc = UnityEngine.Random.Range(0, 8);
        if ((pc >= 0) && (pc <= 2))
        {
            myHairColor = new Color(UnityEngine.Random.Range(0.57f, 0.75f), 0.34f, 0f, 1f);
        }
        else if ((pc >= 3) && (pc <= 5))
        {
            float colorLevel = UnityEngine.Random.Range(0.0f, 0.14f);
            myHairColor = new Color(colorLevel, colorLevel, colorLevel, 1f);
        }
        else if ((pc >= 6) && (pc <= 7))
        {
           myHairColor = new Color(255 / 255f, UnityEngine.Random.Range(239f/255f, 255f / 255f), 0f, 1f);
        }
        else 
        {
            myHairColor = new Color(UnityEngine.Random.Range(0.1f, 0.9f), UnityEngine.Random.Range(0.1f, 0.9f), UnityEngine.Random.Range(0.1f, 0.9f), 1f);
        }

        SetSlot(0, "FemaleEyes");
        AddOverlay(0, "EyeOverlay");
        // The eye adjust overlay gets its own random tint, with each channel drawn separately in
        // 0.1-0.9.
        AddOverlay(0, "EyeOverlayAdjust", new Color(UnityEngine.Random.Range(0.1f, 0.9f), UnityEngine.Random.Range(0.1f, 0.9f), UnityEngine.Random.Range(0.1f, 0.9f), 1f));

        SetSlot(1, "FemaleInnerMouth");
        AddOverlay(1, "InnerMouth");

        SetSlot(2, "FemaleFace");
        AddOverlay(2, "FemaleHead01", skinColor);
        AddOverlay(2, "FemaleEyebrow01", new Color((32f / 255), 0.065f, 0.065f, 1f));

        pc = UnityEngine.Random.Range(0, 2);
        if (pc == 0)
        {
            // Lipstick is added half the time. Red starts from the skin's 1.0 plus 0-0.3, and blue
            // from about 0.91 plus 0-0.2, so both can exceed 1; green stays at the skin's 249/255.
            AddOverlay(2, "FemaleLipstick01", new Color(skinColor.r + UnityEngine.Random.Range(0f, 0.3f), skinColor.g, skinColor.b + UnityEngine.Random.Range(0f, 0.2f), 1f));
        }

        SetSlot(3, "FemaleTorso");
        pc = UnityEngine.Random.Range(0, 2);
        switch (pc) {
            case 0:
                AddOverlay(3, "FemaleBody01", skinColor);
                break;
            case 1:
                AddOverlay(3, "FemaleBody02", skinColor);
                break;

        }
        
        SetSlot(4, "FemaleHands");
        // Hands (4) and feet (6) link to torso slot 3, unlike the male routines, which give slot 4
        // its own MaleBody01 overlay.
        LinkOverlay(4, 3);
        SetSlot(6, "FemaleFeet");
        LinkOverlay(6, 3);
        SetSlot(7, "LeatherShoes");
        AddOverlay(7, "LeatherShoes");

        SetSlot(11, "FemaleEyelash");
        AddOverlay(11, "FemaleEyelash", Color.black);

        // Outfit draw: 0 gives the coat outfit and 1 the jacket outfit, each half the time. Both
        // end with a hat chance, hair and body proportions.
        pc = UnityEngine.Random.Range(0, 2);
        int variant;
        switch (pc) {     

            case 0:

                SetSlot(3, "CoatFemale");
                variant = UnityEngine.Random.Range(0, 4);
                switch (variant) {

                    case 0:
                        AddOverlay(3, "CoatFemale");
                        break;
                    case 1:
                        AddOverlay(3, "CoatFemale", new Color(255f/255f, 152f/255f, 152f/255f));
                        break;
                    case 2:
                        AddOverlay(3, "CoatFemale", new Color(177f/255f, 152f/255f, 255f/255f));
                        break;
                    case 3:
                        AddOverlay(3, "CoatFemale", new Color(255f / 255f, 143f / 255f, 88f / 255f));
                        break;
                }
                SetSlot(5, "JeansFemale");
                // Range(0, 3) yields 0, 1 or 2. Case 1 and the default both choose Jeans1cFemale,
                // so it is picked 2 times in 3 and Jeans1aFemale 1 in 3.
                variant = UnityEngine.Random.Range(0, 3);
                switch (variant)
                {

                    case 0:
                        AddOverlay(5, "Jeans1aFemale");
                        break;
                    case 1:
                        AddOverlay(5, "Jeans1cFemale");
                        break;
                    default:
                        AddOverlay(5, "Jeans1cFemale");
                        break;
                }

                // Only a draw of 1 enters, so slot 10 is filled half the time.
                variant = UnityEngine.Random.Range(0, 2);
                if (variant == 1)
                {
                    SetSlot(10, "FemaleHat");
                    switch (variant)
                    {
                        case 0:
                            AddOverlay(10, "Hat2a");
                            break;
                        case 1:
                            AddOverlay(10, "Hat2b");
                            break;
                    }
                }
                FemaleHair(myHairColor);

                RandomBodyProportion();
                break;

            case 1:

                SetSlot(3, "JacketFemale");
                variant = UnityEngine.Random.Range(0, 4);
                switch (variant)
                {
                    case 0:
                        AddOverlay(3, "Jacket1Female");
                        break;
                    case 1:
                        AddOverlay(3, "Jacket1Female", new Color(0f / 255f, 219f / 255f, 100f / 255f));
                        break;
                    case 2:
                        AddOverlay(3, "Jacket1Female", new Color(103f / 255f, 219f / 255f, 130f / 255f));
                        break;
                    case 3:
                        AddOverlay(3, "Jacket1Female", new Color(126f / 255f, 129f / 255f, 129f / 255f));
                        break;
                }
                SetSlot(5, "JeansFemale");
                // The jacket outfit draws over all four female jeans overlays, each 1 in 4, unlike
                // the coat outfit's two.
                variant = UnityEngine.Random.Range(0, 4);
                switch (variant)
                {

                    case 0:
                        AddOverlay(5, "Jeans1aFemale");
                        break;
                    case 1:
                        AddOverlay(5, "Jeans1bFemale");
                        break;
                    case 2:
                        AddOverlay(5, "Jeans1cFemale");
                        break;
                    case 3:
                        AddOverlay(5, "Jeans1dFemale");
                        break;
                }

                variant = UnityEngine.Random.Range(0, 2);
                if (variant == 1) {
                    SetSlot(10, "FemaleHat");
                    switch (variant)
                    {
                        case 0:
                            AddOverlay(10, "Hat2a");
                            break;
                        case 1:
                            AddOverlay(10, "Hat2b");
                            break;
                    }
                    
                }
                FemaleHair(myHairColor);

                RandomBodyProportion();
                break;
        }


    }	

	/// <summary>
	/// Uses the same male face and hair draws as CreateWorker but a fixed uniform of jacket,
	/// trousers, shoes and hat. It then sets explicit mass and height and random face proportions
	/// instead of calling RandomBodyProportion.
	/// </summary>
	void CreatePoliceman()
	{
        Color skinColor = new Color();
        skinColor = new Color(255 / 255f, 249 / 255f, 232 / 255f);

        Color myHairColor = Color.black;
        int pc = UnityEngine.Random.Range(0, 7);
        if ((pc >= 0) && (pc <= 2))
        {
            myHairColor = new Color(UnityEngine.Random.Range(0.57f, 0.75f), 0.34f, 0f, 1f);
        }
        else if ((pc >= 3) && (pc <= 5))
        {
            float colorLevel = UnityEngine.Random.Range(0.0f, 0.28f);
            myHairColor = new Color(colorLevel, colorLevel, colorLevel, 1f);
        }
        else
        {
            myHairColor = new Color(198 / 255f, UnityEngine.Random.Range(149 / 255f, 167 / 255f), 0f, 1f);
        }

        SetSlot(0, "MaleEyes");
        AddOverlay(0, "EyeOverlay");


        SetSlot(1, "MaleInnerMouth");
        AddOverlay(1, "InnerMouth");

        SetSlot(2, "MaleFace");
        AddOverlay(2, "MaleHead02", skinColor);

        pc = UnityEngine.Random.Range(0, 4);
        switch (pc)
        {
            case 0:
                break;
            case 1:
                AddOverlay(2, "MaleBeard01", myHairColor * 0.15f);
                break;
            case 2:
                AddOverlay(2, "MaleBeard02", myHairColor * 0.15f);
                break;
            case 3:
                AddOverlay(2, "MaleBeard03", myHairColor * 0.15f);
                break;
        }

        pc = UnityEngine.Random.Range(0, 4);
        switch (pc)
        {
            case 0:
                break;
            case 1:
                AddOverlay(2, "MaleBeard01", myHairColor * 0.15f);
                break;
            case 2:
                AddOverlay(2, "MaleBeard02", myHairColor * 0.15f);
                break;
            case 3:
                AddOverlay(2, "MaleBeard03", myHairColor * 0.15f);
                break;
        }

        pc = UnityEngine.Random.Range(0, 3);
        switch (pc)
        {
            case 0:
                break;
            case 1:
                AddOverlay(2, "MaleHair01", myHairColor * 0.25f);
                break;
            case 2:
                AddOverlay(2, "MaleHair02", myHairColor * 0.25f);
                break;
        }

        pc = UnityEngine.Random.Range(0, 2);
        switch (pc)
        {
            case 0:
                AddOverlay(2, "MaleEyebrow01", myHairColor * 0.05f);
                break;
            case 1:
                AddOverlay(2, "MaleEyebrow02", myHairColor * 0.05f);
                break;
        }


        SetSlot(3, "PoliceJacketb");
		AddOverlay(3,"PoliceJacket");



        SetSlot(4, "MaleHands");
        AddOverlay(4, "MaleBody01", skinColor);
        SetSlot(5,"PoliceTrousers");
		AddOverlay(5,"PoliceTrousers");
		SetSlot(6,"MaleFeet");
		LinkOverlay(6,4);
		SetSlot(6,"LeatherShoes");
		AddOverlay(6,"LeatherShoes");
		SetSlot(7,"PoliceHat");
		AddOverlay(7,"PoliceHat");


		// Mass and height are float draws, inclusive at both ends. Homeless NPCs use the same
		// 0.63-0.73 height range but a lighter 0.4-0.45 mass.
		SetBodyMass(UnityEngine.Random.Range(0.75f,1f));
		SetHeight(UnityEngine.Random.Range(0.63f,0.73f));
		RandomFaceProportion();
	}

    /// <summary>
    /// Same male face and hair draws as the worker, but the clothing follows spawnNPC.actualDensity
    /// rather than random draws.
    /// </summary>
    void CreateHomeless()
    {
        Color skinColor = new Color();
        skinColor = new Color(255 / 255f, 249 / 255f, 232 / 255f);

        Color myHairColor = Color.black;
        int pc = UnityEngine.Random.Range(0, 7);
        if ((pc >= 0) && (pc <= 2))
        {
            myHairColor = new Color(UnityEngine.Random.Range(0.57f, 0.75f), 0.34f, 0f, 1f);
        }
        else if ((pc >= 3) && (pc <= 5))
        {
            float colorLevel = UnityEngine.Random.Range(0.0f, 0.28f);
            myHairColor = new Color(colorLevel, colorLevel, colorLevel, 1f);
        }
        else
        {
            myHairColor = new Color(198 / 255f, UnityEngine.Random.Range(149 / 255f, 167 / 255f), 0f, 1f);
        }

        SetSlot(0, "MaleEyes");
        AddOverlay(0, "EyeOverlay");
        SetSlot(1, "MaleInnerMouth");
        AddOverlay(1, "InnerMouth");

        SetSlot(2, "MaleFace");
        AddOverlay(2, "MaleHead02", skinColor);

        pc = UnityEngine.Random.Range(0, 4);
        switch (pc)
        {
            case 0:
                break;
            case 1:
                AddOverlay(2, "MaleBeard01", myHairColor * 0.15f);
                break;
            case 2:
                AddOverlay(2, "MaleBeard02", myHairColor * 0.15f);
                break;
            case 3:
                AddOverlay(2, "MaleBeard03", myHairColor * 0.15f);
                break;
        }

        pc = UnityEngine.Random.Range(0, 4);
        switch (pc)
        {
            case 0:
                break;
            case 1:
                AddOverlay(2, "MaleBeard01", myHairColor * 0.15f);
                break;
            case 2:
                AddOverlay(2, "MaleBeard02", myHairColor * 0.15f);
                break;
            case 3:
                AddOverlay(2, "MaleBeard03", myHairColor * 0.15f);
                break;
        }

        pc = UnityEngine.Random.Range(0, 3);
        switch (pc)
        {
            case 0:
                break;
            case 1:
                AddOverlay(2, "MaleHair01", myHairColor * 0.25f);
                break;
            case 2:
                AddOverlay(2, "MaleHair02", myHairColor * 0.25f);
                break;
        }

        pc = UnityEngine.Random.Range(0, 2);
        switch (pc)
        {
            case 0:
                AddOverlay(2, "MaleEyebrow01", myHairColor * 0.05f);
                break;
            case 1:
                AddOverlay(2, "MaleEyebrow02", myHairColor * 0.05f);
                break;
        }

        SetSlot(3, "JacketHobo");
        // actualDensity 0 gives JacketHobo, Pants1a and Zmijovka; 1 gives JacketHobob, Trousers1b
        // and WinterHat. Any other value gives JacketHobob and makes no SetSlot call for slots 5
        // or 7.
        if (spawnNPC.actualDensity == 0)
        {
            AddOverlay(3, "JacketHobo");
        }
        else
        {
            AddOverlay(3, "JacketHobob");
        }


        SetSlot(4, "MaleHands");
        AddOverlay(4, "MaleBody01", skinColor);

        if (spawnNPC.actualDensity == 0)
        {
            SetSlot(5, "Pants");
            AddOverlay(5, "Pants1a");
        }
        else if (spawnNPC.actualDensity == 1)
        {
            SetSlot(5, "Trousers");
            AddOverlay(5, "Trousers1b");
        }

        SetSlot(6, "MaleFeet");
        // Feet link to the hands' slot 4, as in the policeman routine.
        LinkOverlay(6, 4);

        if (spawnNPC.actualDensity == 0)
        {
            SetSlot(7, "Zmijovka");
            AddOverlay(7, "Zmijovka");
        }
        else if (spawnNPC.actualDensity == 1)
        {
            SetSlot(7, "WinterHat");
            AddOverlay(7, "WinterHat");
        }


        SetBodyMass(UnityEngine.Random.Range(0.4f, 0.45f));
        SetHeight(UnityEngine.Random.Range(0.63f, 0.73f));
        RandomFaceProportion();
    }


    /// <summary>
    /// Three equally likely styles: long hair in slot 8, short hair in slot 8, or long hair plus
    /// its module in slot 9. Each overlay gets the caller's hair colour unscaled, unlike the male
    /// routines' 0.25 factor.
    /// </summary>
    void FemaleHair(Color HairColor) {

        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                SetSlot(8, "FemaleLongHair01");
                AddOverlay(8, "FemaleLongHair01", HairColor);
                break;
            case 1:
                SetSlot(8, "FemaleShortHair01");
                AddOverlay(8, "FemaleShortHair01", HairColor);
                break;
            case 2:
                SetSlot(8, "FemaleLongHair01");
                AddOverlay(8, "FemaleLongHair01", HairColor);
                SetSlot(9, "FemaleLongHair01_Module");
                AddOverlay(9, "FemaleLongHair01_Module", HairColor);
                break;

        }
    }

   // Populate attributes with default onces
   void SetupWorkerAttributes(NPCAttributesLegacy attributes)
   {
      // Worker chase speed is the 3-4 default plus 5-6, so it spans 8-10. Stamina is only 0-1,
      // against 5-10 for policemen and homeless NPCs; actualStamina starts equal to the default.
      attributes.patiencePoints = 30;
      attributes.aggrese = 20;
      attributes.defaultSpeed = UnityEngine.Random.Range(3f,4f);
      attributes.chaseSpeed = attributes.defaultSpeed + UnityEngine.Random.Range(5f,6f);
      attributes.defaultStamina = UnityEngine.Random.Range(0f,1f);
      attributes.actualStamina = attributes.defaultStamina ;
      attributes.NumberOfTargets = 1;
   }

   // Populate attributes with default onces
   void SetupPolicemanAttributes(NPCAttributesLegacy attributes)
   {
	  attributes.patiencePoints = 30;
      attributes.aggrese = 30;
      // Sets 15, the same as the field initializer, so all three set-up archetypes end with a
      // detect distance of 15.
      attributes.detectDistance = 15.0f;
      attributes.defaultSpeed = UnityEngine.Random.Range(3f,4f);
      attributes.chaseSpeed = attributes.defaultSpeed + UnityEngine.Random.Range(5f,6f);
      attributes.defaultStamina = UnityEngine.Random.Range(5f,10f);
      attributes.actualStamina = attributes.defaultStamina ;
      attributes.NumberOfTargets = 1;
   }

   // Populate attributes with default onces
   void SetupHomelessAttributes(NPCAttributesLegacy attributes)
   {
      attributes.patiencePoints = 30;
      attributes.aggrese = 20;
      attributes.defaultSpeed = UnityEngine.Random.Range(3f,4f);
      // The homeless chase bonus is 4-6 instead of 5-6, so chase speed spans 7-10. For example, a
      // 3.2 default plus a 4.5 bonus gives 7.7.
      attributes.chaseSpeed = attributes.defaultSpeed + UnityEngine.Random.Range(4f,6f);
      attributes.defaultStamina = UnityEngine.Random.Range(5f,10f);
      attributes.actualStamina = attributes.defaultStamina ;
      attributes.NumberOfTargets = 1;
   }
   

    void SetBodyMass(float mass)
    {
    }

    void SetHeight(float height)
    {
    }

    void RandomFaceProportion()
    {
    }

    void RandomBodyProportion()
    {
    }

    void AddOverlay(int slotNumber, string overlayName)
    {
    }

    void AddOverlay(int slotNumber, string overlayName, Color color)
    {
    }

    void LinkOverlay(int slotNumber, int slotToLink)
    {
    }

    void RemoveOverlay(int slotNumber, string overlayName)
    {
    }

    void ColorOverlay(int slotNumber, string overlayName, Color color)
    {
    }

    void SetSlot(int slotNumber, string slotName)
    {
    }

    void RemoveSlot(int slotNumber)
    {
    }





}
