using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pictures, colours and TextMesh Pro icon strings of the GUI. Pictures are loaded once from
/// Resources under "Sprites/" and kept; the named icons (buffs, parameters, behaviour tree...)
/// are loaded on first use, so asking twice gives the same sprite. The instance is made on first
/// use.
/// </summary>
public class SpriteDatabase
{
    public const string PATH = "Sprites/";

    /// <summary>
    /// The TextMesh Pro sprite asset that holds the input button glyphs.
    /// </summary>
    public const string TMP_INPUT_SPRITE_ASSET = "InputIcons";

    public static readonly Color ColorParameterGreen = new Color(0.22f, 0.62f, 0.24f);
    public static readonly Color ColorParameterRed = new Color(0.80f, 0.16f, 0.14f);

    /// <summary>
    /// Count of interior stages, so slotColorSprites has a colour for each stage.
    /// </summary>
    public const int COUNT_INTERIOR_STAGES = 3;

    /// <summary>
    /// Background colours of conversation options, by ConversationNodeOption.colorOption.
    /// </summary>
    public const int COUNT_OPTION_COLORS = 4;

    static SpriteDatabase instance;
    public static SpriteDatabase Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SpriteDatabase();
            }
            return instance;
        }
    }

    readonly Dictionary<string, Sprite> loaded = new Dictionary<string, Sprite>();

    Sprite empty;
    Sprite slotActive;
    Sprite spriteSelectedSlot;

    public Sprite addictionIcon_Abuse;
    public Sprite addictionIcon_Addict;
    public Sprite addictionIcon_Warning;
    public Sprite buffSprite_Star_Normal;
    public Sprite buffSprite_Star_Singleton;
    public Sprite decorateMenuSlotNormal;
    public Sprite decorateMenuSlotSelected;
    public Sprite decorateSlotNormal;
    public Sprite decorateSlotSelected;
    public Sprite gearSmellIcon_S;
    public Sprite gearSmellIcon_M;
    public Sprite gearSmellIcon_L;
    public Sprite hideoutNeedIcon;
    public Sprite Img_Overweight_true;
    public Sprite Img_Overweight_false;
    public Sprite interiorParameter_Active;
    public Sprite interiorParameter_Inactive;
    public Sprite itemDetailBuffetGame;
    public Sprite notificationIcon_BinDurability;
    public Sprite notificationIcon_BinSmell;
    public Sprite notificationIconCash;
    public Sprite notificationIconPlusGreen;
    public Sprite skillSpriteIcon;
    public Sprite spriteSuperFreezing;
    public Sprite syncActiveSlotMySprite;
    public Sprite syncActiveSlotEnemySprite;
    public Sprite spriteQuickSlot_PC_WeaponIcon;
    public Sprite spriteQuickSlot_PC_Usable1Icon;
    public Sprite spriteQuickSlot_PC_Usable2Icon;
    public Sprite spriteQuickSlot_PC_ConsumableIcon;
    public Sprite spriteQuickSlot_Xbox_WeaponIcon;
    public Sprite spriteQuickSlot_Xbox_Usable1Icon;
    public Sprite spriteQuickSlot_Xbox_Usable2Icon;
    public Sprite spriteQuickSlot_Xbox_ConsumableIcon;
    /// <summary>
    /// Indexed by the stage of a hideout interior.
    /// </summary>
    public Sprite[] slotColorSprites;

    Sprite inputAxisPCArrows;
    Sprite inputAxisXBOXLeftJoystick;
    Sprite inputPCE;
    Sprite inputPCR;
    Sprite inputPCEscape;
    Sprite inputXBOXA;
    Sprite inputXBOXB;
    Sprite inputXBOXX;

    SpriteDatabase()
    {
        empty = Load("Empty");
        slotActive = Load("SlotActive");
        spriteSelectedSlot = Load("SlotSelected");

        addictionIcon_Abuse = Load("Addiction/Abuse");
        addictionIcon_Addict = Load("Addiction/Addict");
        addictionIcon_Warning = Load("Addiction/Warning");
        buffSprite_Star_Normal = Load("Buffs/StarNormal");
        buffSprite_Star_Singleton = Load("Buffs/StarSingleton");
        decorateMenuSlotNormal = Load("Decorate/MenuSlotNormal");
        decorateMenuSlotSelected = Load("Decorate/MenuSlotSelected");
        decorateSlotNormal = Load("Decorate/SlotNormal");
        decorateSlotSelected = Load("Decorate/SlotSelected");
        gearSmellIcon_S = Load("Gear/SmellS");
        gearSmellIcon_M = Load("Gear/SmellM");
        gearSmellIcon_L = Load("Gear/SmellL");
        hideoutNeedIcon = Load("Crafting/HideoutNeed");
        Img_Overweight_true = Load("Inventory/OverweightTrue");
        Img_Overweight_false = Load("Inventory/OverweightFalse");
        interiorParameter_Active = Load("Interior/ParameterActive");
        interiorParameter_Inactive = Load("Interior/ParameterInactive");
        itemDetailBuffetGame = Load("ItemDetail/BuffetGame");
        notificationIcon_BinDurability = Load("Notification/BinDurability");
        notificationIcon_BinSmell = Load("Notification/BinSmell");
        notificationIconCash = Load("Notification/Cash");
        notificationIconPlusGreen = Load("Notification/PlusGreen");
        skillSpriteIcon = Load("Crafting/Skill");
        spriteSuperFreezing = Load("Statuses/SuperFreezing");
        syncActiveSlotMySprite = Load("Locker/SyncActiveSlotMy");
        syncActiveSlotEnemySprite = Load("Locker/SyncActiveSlotEnemy");
        spriteQuickSlot_PC_WeaponIcon = Load("QuickSlot/PC_Weapon");
        spriteQuickSlot_PC_Usable1Icon = Load("QuickSlot/PC_Usable1");
        spriteQuickSlot_PC_Usable2Icon = Load("QuickSlot/PC_Usable2");
        spriteQuickSlot_PC_ConsumableIcon = Load("QuickSlot/PC_Consumable");
        spriteQuickSlot_Xbox_WeaponIcon = Load("QuickSlot/Xbox_Weapon");
        spriteQuickSlot_Xbox_Usable1Icon = Load("QuickSlot/Xbox_Usable1");
        spriteQuickSlot_Xbox_Usable2Icon = Load("QuickSlot/Xbox_Usable2");
        spriteQuickSlot_Xbox_ConsumableIcon = Load("QuickSlot/Xbox_Consumable");
        slotColorSprites = new Sprite[COUNT_INTERIOR_STAGES];
        for (int i = 0; i < slotColorSprites.Length; i++)
        {
            slotColorSprites[i] = Load("Interior/SlotColor" + i);
        }

        inputAxisPCArrows = Load("Input/PC_Arrows");
        inputAxisXBOXLeftJoystick = Load("Input/XBOX_LeftJoystick");
        inputPCE = Load("Input/PC_E");
        inputPCR = Load("Input/PC_R");
        inputPCEscape = Load("Input/PC_Escape");
        inputXBOXA = Load("Input/XBOX_A");
        inputXBOXB = Load("Input/XBOX_B");
        inputXBOXX = Load("Input/XBOX_X");
    }

    Sprite Load(string name)
    {
        Sprite sprite;
        if (!loaded.TryGetValue(name, out sprite))
        {
            sprite = Resources.Load<Sprite>(PATH + name);
            loaded.Add(name, sprite);
        }
        return sprite;
    }

    public static Sprite Empty { get { return Instance.empty; } }
    public static Sprite SlotActive { get { return Instance.slotActive; } }
    public static Sprite SpriteSelectedSlot { get { return Instance.spriteSelectedSlot; } }

    public static Sprite InputAxisPCArrows { get { return Instance.inputAxisPCArrows; } }
    public static Sprite InputAxisXBOXLeftJoystick { get { return Instance.inputAxisXBOXLeftJoystick; } }
    public static Sprite InputPCE { get { return Instance.inputPCE; } }
    public static Sprite InputPCR { get { return Instance.inputPCR; } }
    public static Sprite InputPCEscape { get { return Instance.inputPCEscape; } }
    public static Sprite InputXBOXA { get { return Instance.inputXBOXA; } }
    public static Sprite InputXBOXB { get { return Instance.inputXBOXB; } }
    public static Sprite InputXBOXX { get { return Instance.inputXBOXX; } }

    /// <summary>
    /// By the name of a CharacterBuff.BuffType.
    /// </summary>
    public static Sprite GetBuffIcon(string buffType)
    {
        return Instance.Load("Buffs/" + buffType);
    }

    /// <summary>
    /// By the name of a BaseParameter.Type.
    /// </summary>
    public static Sprite GetParameterIcon(string parameterType)
    {
        return Instance.Load("Parameters/" + parameterType);
    }

    /// <summary>
    /// A hideout behaviour by its category and the parameter it changes, e.g. "Boost" and
    /// "WarmResistance".
    /// </summary>
    public static Sprite Get_BehaviourTreeIcon(string category, string parameterType)
    {
        return Instance.Load("BehaviourTree/" + category + "_" + parameterType);
    }

    /// <summary>
    /// The badge of an inventory slot that sits in a quick slot, by the quick slot type name and
    /// the slot's number within its type, e.g. "Consumable" and 2.
    /// </summary>
    public static Sprite GetQuickInventorySlotSprite(string quickSlotType, int id)
    {
        return Instance.Load("QuickSlot/Badge_" + quickSlotType + id);
    }

    /// <summary>
    /// The colour index is clamped to the known colours, so an unknown one shows the last.
    /// </summary>
    public static Sprite GetOptionDetailBackgroundSprite(int colorOption)
    {
        return Instance.Load("Conversation/OptionBackground" + Mathf.Clamp(colorOption, 0, COUNT_OPTION_COLORS - 1));
    }

    public static string GetGreenText(string text)
    {
        return GetColoredText(text, ColorParameterGreen);
    }

    public static string GetRedText(string text)
    {
        return GetColoredText(text, ColorParameterRed);
    }

    /// <summary>
    /// A rich text colour tag, e.g. "&lt;color=#38A03D&gt;text&lt;/color&gt;".
    /// </summary>
    static string GetColoredText(string text, Color color)
    {
        return "<color=#" + ToHex(color.r) + ToHex(color.g) + ToHex(color.b) + ">" + text + "</color>";
    }

    static string ToHex(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
    }

    /// <summary>
    /// The TextMesh Pro tag of an icon of the default sprite asset, e.g. "cash" or an
    /// interaction type name.
    /// </summary>
    public static string TMP_GetStringIcon(string iconName)
    {
        return "<sprite name=\"" + iconName + "\">";
    }

    /// <summary>
    /// The TextMesh Pro tag of an input button glyph, by the name the input binding gives
    /// (AxisConfiguration.TMP_GetBindIcon).
    /// </summary>
    public static string TMP_GetStringIconForInteracto(string bindIcon)
    {
        return "<sprite=\"" + TMP_INPUT_SPRITE_ASSET + "\" name=\"" + bindIcon + "\">";
    }
}
