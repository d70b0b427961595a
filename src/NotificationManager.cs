/*
 * Singleton that turns game events into NotificationData and places them in a fixed array of child
 * GUINotification views. Each static entry point builds the data (icon, texts, value, positive
 * flag, type and identifier) and calls AddNotification. AddNotification first offers the data to
 * each view for merging. If none merges, it shifts the data along the array and writes the new
 * entry at index countShowNotif - 1. OnAwake must run before any entry point, since they all use
 * Instance, and MyUpdate forwards the per-frame update to every view.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    public static NotificationManager Instance;

    [HeaderAttribute("ActualValues")] public int countShowNotif;
    public GUINotification[] myGUINotifications;

    /// <summary>
    /// The first instance becomes Instance; a later one destroys its own component. The views are
    /// still collected afterwards, inactive ones included.
    /// </summary>
    public void OnAwake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }

        myGUINotifications = gameObject.GetComponentsInChildren<GUINotification>(true);
    }

    public void MyUpdate()
    {
        for (var i = 0; i < myGUINotifications.Length; i++)
        {
            myGUINotifications[i].MyUpdate();
        }
    }

    public void HideAll()
    {
        // time_hide is static, so setting it to 0 applies to every view before all of them are
        // hidden.
        GUINotification.time_hide = 0f;

        for (var i = 0; i < myGUINotifications.Length; i++)
        {
            myGUINotifications[i].Hide(true);
        }
        // Resets the index that AddNotification uses to place new entries.
        countShowNotif = 0;
    }

    private void AddNotification(NotificationData _data)
    {
        if (_data == null)
        {
            return;
        }
        var wasMerged = false;

        //Try to merge
        for (var i = 0; i < myGUINotifications.Length; i++)
        {
            // Stops at the first view that reports a merge; otherwise wasMerged keeps the last
            // view's answer.
            myGUINotifications[i].TryShow(_data, out wasMerged);
            if (wasMerged)
            {
                break;
            }
        }

        if (!wasMerged)
        {
            // Each view j takes the data of view j+1, moving entries toward index 0. With 3 views,
            // 0 takes 1's data and 1 takes 2's, and view 2 keeps its own.
            for (var j = 0; j < myGUINotifications.Length - 1; j++)
            {
                myGUINotifications[j].notifData = myGUINotifications[j + 1].notifData;
                myGUINotifications[j].ActualizeGUI();
            }

            // Placement depends on countShowNotif, which HideAll resets to 0.
            var index = countShowNotif - 1;
            myGUINotifications[index].notifData = _data;
            myGUINotifications[index].Show();
            myGUINotifications[index].ActualizeGUI();
        }
    }


    internal static void ChangeReputation(int val)
    {
        string s = StringsManager.Get("GUINotification_Reputation");
        // A lookup that returns the key itself is replaced by the literal fallback.
        if (s == "GUINotification_Reputation")
        {
            s = "Reputace";
        }

        NotificationData data = new NotificationData(SpriteDatabase.Instance.notificationIconPlusGreen,
         s,
         val,
         string.Empty,
         true,
         NotificationData.DataType.Reputation,
         "reputation");

        Instance.AddNotification(data);
    }

    /// <summary>
    /// Each shrapnel counts 1 and uses the item id as identifier, so repeats from the same item
    /// merge into a running count.
    /// </summary>
    internal static void RecieveShrapnel(Gear _item, bool isSmell)
    {
        if (_item == null)
        {
            return;
        }
        NotificationData data;
        if (isSmell)
        {
            data = new NotificationData(SpriteDatabase.Instance.notificationIcon_BinSmell,
                StringsManager.Get("GUINotification_Shrapnel_smell"),
               1,
               "x " + _item.title,
               true,
               NotificationData.DataType.Shrapnel_Smell,
               _item.id.ToString());
        }
        else
        {
            data = new NotificationData(SpriteDatabase.Instance.notificationIcon_BinDurability,
                StringsManager.Get("GUINotification_Shrapnel_durability"),
               1,
               "x " + _item.title,
               true,
               NotificationData.DataType.Shrapnel_Durability,
               _item.id.ToString());
        }

        Instance.AddNotification(data);
    }

    public static void RecieveItem(BaseItem _item)
    {
        if (_item == null)
        {
            return;
        }

        // Value is the item's actualStockCount, with positive set to true.
        var data = new NotificationData(_item.icon,
            StringsManager.Get("GUINotification_Item_recieved"),
            _item.actualStockCount,
            "x " + _item.title,
            true,
            NotificationData.DataType.Item,
            _item.id.ToString());
        Instance.AddNotification(data);
    }

    internal static void AddBuffEffect(CharacterBuffEffect newEffect)
    {
        NotificationData data;
        // The Hideout buff shows no level text; other buffs show "lvl" plus the buff level cast to
        // int.
        if(newEffect.myBuffType == CharacterBuff.BuffType.Hideout)
        {
            data = new NotificationData(SpriteDatabase.GetBuffIcon(newEffect.myBuffType.ToString()),
            Character.GetBuff(newEffect.myBuffType).title,
            0,
            string.Empty,
            true,
            NotificationData.DataType.Buff,
            newEffect.myBuffType.ToString());
        }
        else
        {
            data = new NotificationData(SpriteDatabase.GetBuffIcon(newEffect.myBuffType.ToString()),
            Character.GetBuff(newEffect.myBuffType).title,
            0,
            "lvl " + (int)newEffect.buffLvl,
            true,
            NotificationData.DataType.Buff,
            newEffect.myBuffType.ToString());
        }
        
        Instance.AddNotification(data);
    }

    public static void SpentItem(BaseItem _item)
    {
        if (_item == null)
        {
            return;
        }
        // Marked not positive, so it never merges with a "received" notification for the same
        // item.
        var data = new NotificationData(_item.icon,
            StringsManager.Get("GUINotification_Item_spent"),
           _item.actualStockCount,
           "x",
           false,
           NotificationData.DataType.Item,
           _item.id.ToString());
        Instance.AddNotification(data);
    }

    public static void RecieveStatus(CharacterStatus.Type _statusType)
    {
        var status = CharacterDatabase.GetStatus(_statusType);
        // Gaining a status is shown as negative, and removing one, below, as positive.
        var bo = false;
        var data = new NotificationData(status.icon,
            StringsManager.Get("GUINotification_Status_recieved"),
            0,
            status.title,
            bo,
            NotificationData.DataType.Status,
            _statusType.ToString());
        Instance.AddNotification(data);
    }

    public static void RemoveStatus(CharacterStatus.Type _statusType)
    {
        var status = CharacterDatabase.GetStatus(_statusType);
        var bo = true;
        var data = new NotificationData(status.icon,
            StringsManager.Get("GUINotification_Status_removed"),
            0,
            status.title,
            bo,
            NotificationData.DataType.Status,
            _statusType.ToString());
        Instance.AddNotification(data);
    }

    /// <summary>
    /// Only parameters with exactly two statuses notify. _oldRare and _newRare are 1-based indices
    /// into statuses: old 1 and new 2 show statuses[0] -&gt; statuses[1], marked negative because
    /// the rank rose.
    /// </summary>
    public static void ChangeStatus(BaseParameter.Type _parType, int _oldRare, int _newRare)
    {
        var parRange = (ParameterRange)CharacterDatabase.GetParameter(_parType);
        if (parRange.statuses.Count != 2)
        {
            return;
        }

        bool bo;
        if (_oldRare < _newRare)
        {
            bo = false;
        }
        else
        {
            bo = true;
        }

        var statusOld = CharacterDatabase.GetStatus(parRange.statuses[_oldRare - 1]);
        var statusNew = CharacterDatabase.GetStatus(parRange.statuses[_newRare - 1]);
        var data = new NotificationData(statusOld.icon,
            StringsManager.Get("GUINotification_Status_changed"),
            0,
            statusOld.title + " -> " + statusNew.title,
            bo,
            NotificationData.DataType.StatusChanged,
            statusOld.type + string.Empty + statusNew.type);
        Instance.AddNotification(data);
    }

    /// <summary>
    /// The positive flag comes from the sign of _value, where zero counts as a rise. For range
    /// parameters from Health to Wet a rise is positive; for other range parameters a rise is
    /// negative; for non-range parameters a rise is positive. For example Food -5 is negative,
    /// while an unlisted range parameter at +5 is negative too.
    /// </summary>
    public static void ChangeParameter(BaseParameter.Type _parType, int _value)
    {
        var baseParameter = CharacterDatabase.GetParameter(_parType);

        bool bo;
        // An exact type match, so subclasses of ParameterRange take the else branch.
        if (baseParameter.GetType() == typeof(ParameterRange))
        {
            switch (_parType)
            {
                case BaseParameter.Type.Health:
                case BaseParameter.Type.Food:
                case BaseParameter.Type.Morale:
                case BaseParameter.Type.Freshness:
                case BaseParameter.Type.Warm:
                case BaseParameter.Type.Wet:
                    if (_value >= 0)
                    {
                        bo = true;
                    }
                    else
                    {
                        bo = false;
                    }
                    break;
                default:
                    if (_value >= 0)
                    {
                        bo = false;
                    }
                    else
                    {
                        bo = true;
                    }
                    break;
            }
        }
        else
        {
            if (_value >= 0)
            {
                bo = true;
            }
            else
            {
                bo = false;
            }
        }

        var data = new NotificationData(
            SpriteDatabase.GetParameterIcon(_parType.ToString()),
            baseParameter.title,
            _value,
            string.Empty,
            bo,
            NotificationData.DataType.Parameter,
            _parType.ToString()
        );
        Instance.AddNotification(data);
    }

    public static void ChangeCash(int _value)
    {
        // The money sound plays only while a GUI is active.
        if (GUIManager.isGUIActive)
        {
            Game.Audio.AudioEffects.instance.PlayUISound(Game.Audio.AudioHashDatabase.HashMoney);
        }

        var data = new NotificationData(
            SpriteDatabase.Instance.notificationIconCash,
            StringsManager.Get("GUINotification_Cash"),
            _value,
            "  " + StringsManager.Get("GUICrowns"),
            _value > 0,
            NotificationData.DataType.Cash,
            "cash");
        Instance.AddNotification(data);
    }

    public static void AddNothingFound()
    {
        var data = new NotificationData(
           SpriteDatabase.Instance.notificationIconCash,
           StringsManager.Get("GUINotification_Found"),
           0,
           "  " + StringsManager.Get("GUINotification_Nothing"),
           false,
           NotificationData.DataType.NothingFound,
           "nothingFound");
        Instance.AddNotification(data);
    }

    public static void AddRewardFromConversation(ConversationNodeOption _option, List<ConversationReward> reactRew)
    {
        // Grants the reaction rewards first, then the option's rewards; a null list or option is
        // skipped.
        if (reactRew != null)
        {
            for (var i = 0; i < reactRew.Count; i++)
            {
                reactRew[i].GetReward();
            }
        }

        //rewards
        if (_option != null)
        {
            for (var j = 0; j < _option.rewards.Count; j++)
            {
                _option.rewards[j].GetReward();
            }
        }
    }

    internal static void SkillAddMasteries(Skill.Type type, int actualMasteris)
    {
        var skill = Character.GetSkill(type);
        var data = new NotificationData(
            SpriteDatabase.Instance.skillSpriteIcon,
            skill.globalTitle + StringsManager.Get("GUINotification_Masteries_recieved"),
            0,
            actualMasteris == 1 ? StringsManager.Get("GUISheet_CharSkill_expert") : StringsManager.Get("GUISheet_CharSkill_master"),
            true,
            NotificationData.DataType.Masteries,
            skill.masterises[actualMasteris]);
        Instance.AddNotification(data);
    }

    internal static void RecieveRecipe(Recipe item)
    {
        var data = new NotificationData(item.icon, StringsManager.Get("GUINotification_Recipe_recieved"), 0, item.title, true, NotificationData.DataType.Recipe, item.title);
        Instance.AddNotification(data);
    }

    /// <summary>
    /// Produces no notification.
    /// </summary>
    internal static void ChangeBoolGlobalCondition(string _type, bool value)
    {
    }

    internal static void AddSK(string sk)
    {
        var data = new NotificationData(SpriteDatabase.Instance.notificationIconPlusGreen,
            StringsManager.Get("GUINotification_SK_recieved") + ": " + sk, 0, string.Empty, true, NotificationData.DataType.SK, sk);
        Instance.AddNotification(data);
    }

    internal static void AddExp(Skill.Type type, int val)
    {
        Skill skill = Character.GetSkill(type);
        NotificationData data = null;
        // An unknown skill shows nothing. Otherwise the global title is the identifier, so exp for
        // the same skill merges into a sum.
        if (skill != null)
        {
            data = new NotificationData(SpriteDatabase.Instance.notificationIconPlusGreen, skill.globalTitle, val, "exp", true, NotificationData.DataType.SkillExp, skill.globalTitle);
        }
        if (data != null)
        {
            Instance.AddNotification(data);
        }
    }
}
