/*
 * Maps parameter types to HUD status icons. Init takes the HUDStatus children, inactive ones
 * included, in hierarchy order and binds the first eleven to fixed types, Health through Smell, so
 * the prefab needs at least eleven such children in that order. ChangeStatus forwards a stage
 * change to the matching icon. ActualizeAllParameters pushes every mapped parameter's current
 * stage at once. Both static calls need Init to have set Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class HUDStatusManager : MonoBehaviour {

    public Transform hudStatusPrefab;

    public static HUDStatusManager Instance;

    public Dictionary<BaseParameter.Type, HUDStatus> hudStatuses;

    public void Init() {
        Instance = this;
        // Recreated on each Init, so calling Init again rebinds from scratch instead of hitting
        // duplicate keys.
        hudStatuses = new Dictionary<BaseParameter.Type, HUDStatus>();

        HUDStatus[] childs = this.GetComponentsInChildren<HUDStatus>(true);
        childs[0].Set(BaseParameter.Type.Health);
        hudStatuses.Add(BaseParameter.Type.Health, childs[0]);

        childs[1].Set(BaseParameter.Type.Food);
        hudStatuses.Add(BaseParameter.Type.Food, childs[1]);

        childs[2].Set(BaseParameter.Type.Morale);
        hudStatuses.Add(BaseParameter.Type.Morale, childs[2]);

        childs[3].Set(BaseParameter.Type.Freshness);
        hudStatuses.Add(BaseParameter.Type.Freshness, childs[3]);

        childs[4].Set(BaseParameter.Type.Warm);
        hudStatuses.Add(BaseParameter.Type.Warm, childs[4]);

        childs[5].Set(BaseParameter.Type.Wet);
        hudStatuses.Add(BaseParameter.Type.Wet, childs[5]);

        childs[6].Set(BaseParameter.Type.Illness);
        hudStatuses.Add(BaseParameter.Type.Illness, childs[6]);

        childs[7].Set(BaseParameter.Type.Toxicity);
        hudStatuses.Add(BaseParameter.Type.Toxicity, childs[7]);

        childs[8].Set(BaseParameter.Type.Alcohol);
        hudStatuses.Add(BaseParameter.Type.Alcohol, childs[8]);

        childs[9].Set(BaseParameter.Type.Greatneed);
        hudStatuses.Add(BaseParameter.Type.Greatneed, childs[9]);

        childs[10].Set(BaseParameter.Type.Smell);
        hudStatuses.Add(BaseParameter.Type.Smell, childs[10]);

    }

    /// <summary>
    /// Only newStage matters; types without an icon are ignored.
    /// </summary>
    internal static void ChangeStatus(BaseParameter.Type type, int oldStage, int newStage) {
        if (Instance.hudStatuses.ContainsKey(type)) {
            Instance.hudStatuses[type].Change(newStage);
        }
    }

    internal static void ActualizeAllParameters() {
        // Walks every enum value but only touches types bound in Init, casting each one's
        // parameter to ParameterRange for its stage.
        foreach (BaseParameter.Type type in System.Enum.GetValues(typeof(BaseParameter.Type))) {
            if (Instance.hudStatuses.ContainsKey(type)) {
                Instance.hudStatuses[type].Change((Character.GetParameter(type) as ParameterRange).actualStage);
            }
        }
    }

}
