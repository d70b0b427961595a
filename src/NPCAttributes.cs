/*
 * Maps each character archetype to a designer-filled template and answers lookups from it. OnAwake
 * must run first: it copies the serialized ArchetypesTemplate array into a dictionary keyed by
 * archetype, which GetDefaultAttributes and GetRandomID read. The ID lookups instead scan the
 * array in order. They treat each template as owning a contiguous block of numeric character IDs
 * that ends before its EndIndex, so GetArchtypeFromID resolves an ID to its archetype and
 * GetPathFromID resolves it to one entry of that template's ModelsPath.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class NPCAttributes : MonoBehaviour
{
    [Serializable]
    public enum CharType{
        Inside,
        Hobo,
        NPC,
    }

    /// <summary>
    /// Unity serializes enum fields as their underlying integer, and these values are implicit, so
    /// inserting or reordering members shifts the numbers and changes which archetype already-saved
    /// templates refer to; appending at the end keeps existing numbers intact.
    /// </summary>
    [Serializable]
    public enum Archetype{
        Worker,
        Policeman,
        Student,
        Businessman,
        Senior,
        Guardian,
        Homeless,
        
        Hobo_Furgrim,
        Hobo_KolotukFranz,
        Hobo_SmradochDan,
        Hobo_Shocky,
        Hobo_Dedek,
        Hobo_Peta,
        Hobo_Medved,
        Hobo_Baron,
        Hobo_Valoun,
        Hobo_Brekeke,
        Hobo_SilenaEdit,
        Hobo_PetrMelicharek,
        Hobo_Cica,
        Hobo_Polda,
        Hobo_Ruda,
        Specific_Anatoly,
        Specific_Hanicka,
        Specific_IrenaSkrabisova,
        Specific_PorucikHajek,
        Specific_MagdaMazalova,
        Specific_PaterBurian,
        Specific_Bruno,

        NPC_M_Commoner1,
        NPC_M_Asertivni,
        NPC_F_Asertivni,
        NPC_M_Balik,
        NPC_M_Socka,
        NPC_M_Pohodar,
        NPC_M_Introvert,
        NPC_F_Strelenka,
        NPC_M_StudentStandard,
        NPC_F_StudentStandard,
        NPC_M_TeenagerDrzoun,
        NPC_F_TeenagerKrava,
        NPC_M_TeenagerNerd,
        NPC_F_Pipina,
        NPC_M_MrzutyDedek,
        NPC_F_MrzutaBabka,
        NPC_M_VelkyPan,
        NPC_F_Managerka,
        NPC_M_BullyUniversal,
        Specific_NPC_BullyJanysek,
        NPC_M_HoboZmrd,
        NPC_M_SocPatrol,
        NPC_M_PolicajtUniversal,
        Specific_NPC_PolicajtRukavicka,
        NPC_M_OstrahaUniversal,
        Specific_NPC_M_OstrahaBaumax,
        Resident_M_Normal,
        Resident_F_Normal,
        Resident_M_Geront,
        Resident_F_Geront,
        Resident_M_Child,
        Resident_F_Child,
        Resident_M_PanCharvat,
        Inside_PanKrejci,
        Inside_SlecnaMagda,
        Personal_M_Normal,
        Personal_M_Karel,
        NPC_M_HuliBrk,
        NPC_M_Sektar,
        NPC_F_Introvert,
        NPC_M_Nerd,
        NPC_M_StudentTech,
        NPC_F_StudentkaSoc,
        Specific_StandaGrznar,
        Specific_Emka,
        Hobo_Horor,
        Hobo_Meisner,
        Hobo_Monty,
        Inside_Prodavac1,
        Inside_Prodavac2,
        Inside_Trafikant1,
        Inside_Hajzlbaba1,
        Inside_PolicistaVeSluzbe,
        Specific_BarmanShishaBar,
        Specific_BarmanPajzl,
        Specific_Master,
        Inside_Security1,
        NPC_M_Fanda,
        Specific_Smelar,
        Inside_Prodavac3,
        Specific_MartinBach,
        Specific_Kocour,
        Specific_Chef,
        Specific_LubosHollzer,
        NPC_M_SocialButterfly,
        Specific_LiborPetula,
        Specific_SestraAnezka,
        Specific_Loudova,
        Specific_ZichVedouci,
        Specific_Ivan,
        Inside_Worker1,
        Specific_Kotler,
        Specific_Kadlec,
        Specific_BratrMarek,
        Specific_DrKrasny,
        Inside_ZamestnanecEvropy2,
        Inside_ZamestnanecKinaMetropol,
        Inside_Charvat,
        Inside_CiziMuz,
        Inside_ObsluhaBenzinka,
        Inside_Resident_M,
        Hobo_Drax,
        Hobo_Rejsek,
        Nothing,

        Hobo_Festr,
    }

    /// <summary>
    /// Filled in the inspector; its order also defines the ID ranges searched by GetArchtypeFromID
    /// and GetPathFromID.
    /// </summary>
    public ArchetypeTemplate[] ArchetypesTemplate;
    /// <summary>
    /// Built from ArchetypesTemplate in OnAwake and null until then.
    /// </summary>
    Dictionary<Archetype, ArchetypeTemplate> archetypesTemplate;

    [SerializeField]
    private UnityEngine.Object modelsFolder;
    [HideInInspector][SerializeField]
    private string[] rootPath;

    public void OnAwake()
    {
        archetypesTemplate = new Dictionary<Archetype, ArchetypeTemplate>();
        for(int i=0; i < ArchetypesTemplate.Length; i++){
            // Dictionary.Add throws ArgumentException if two templates share an archetype, so each
            // archetype may appear only once in the array.
            archetypesTemplate.Add(ArchetypesTemplate[i].Archetype, ArchetypesTemplate[i]);
        }
    }

    public void GetDefaultAttributes(Initialize npc, ref PlaceOfInterest.PlaceType[] mainTargets, ref PlaceOfInterest.PlaceType[] subTargets, ref int maxSubTargets)
    {
        // Throws KeyNotFoundException if the NPC's archetype has no template.
        var template = archetypesTemplate[npc.archetype.Value];

        npc.speed.Value = template.Speed;
        npc.strength.Value = template.Strength;
        mainTargets = template.SetMainTargets();
        subTargets = template.SetSubTargets();
        // The limit is fixed at one for every archetype.
        maxSubTargets = 1;
    }

    public int GetRandomID(Archetype archetype)
    {
        return archetypesTemplate[archetype].RandomID();
    }

    public Archetype GetArchtypeFromID(int ID)
    {
        for(int i=0; i < ArchetypesTemplate.Length; i++){
            // EndIndex is exclusive and the first match wins, so the array must be sorted by
            // ascending ID range; with templates ending at 5 and 12, ID 7 fails the first test and
            // lands in the second.
            if(ID < ArchetypesTemplate[i].EndIndex){
                return ArchetypesTemplate[i].Archetype;
            }
        }

        // An ID at or beyond the last EndIndex is logged and falls back to Worker instead of
        // throwing.
        Debug.LogError("Unknown character ID - "+ID);
        return Archetype.Worker;
    }

    public string GetPathFromID(int ID, ref string name)
    {
        for(int i=0; i < ArchetypesTemplate.Length; i++){
            if(ID < ArchetypesTemplate[i].EndIndex)
            {
                // Converts the global ID to a position inside this template's block: with
                // StartIndex 5, ID 7 gives ModelsPath[2].
                int index = ID - ArchetypesTemplate[i].StartIndex;
                return ArchetypesTemplate[i].ModelsPath[index];
            }
        }
        // Returned when the ID is past every range.
        return null;
    }
}
