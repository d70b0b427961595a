/*
 * Models a fireplace that players stock with up to twelve items, each adding its firerate in
 * seconds to a countdown that burns the front item whenever the countdown passes that item's
 * share. OnUpdate drives the burn and starts the light and looped sound after IgniteFire or a
 * load. While the local player is in range, it also raises the character's wet and warm stats at a
 * rate derived from warmthRate. Serialize/Deserialize (peers) and Save/Load (disk) carry the
 * state, and the loading side rebuilds lastTimeOfBurnItem from the item list. Setup comes from a
 * FireDataSetter, after which OnReset gives the fireplace a unique ID and a collider.
 */
using Game.Audio;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class FirePlace : BaseInteracto, IInteractoFromSetter
{
    public int fireSetterIndex;
    public uint firePlaceID;

    public uint lastPacketId = 0;
    public float height;
    public FireplaceCollider fireCollider;
    public bool isPermanent;
    public CharacterBuff.Level buffWarmingLevel;
    public List<FireplaceBuffEffect> buffEffects;

    [Serializable]
    public class FireplaceBuffEffect : IBuffEffectSource
    {
        public CharacterBuff.BuffType buffType;
        public CharacterBuff.Level myLvl;

        public FireplaceBuffEffect() { }

        public CharacterBuffEffect GetBuffEffect()
        {
            return new CharacterBuffEffect(buffType, CharacterBuffEffect.SourceType.Fireplace, myLvl, myLvl, string.Empty, false);
        }
    };

    /// <summary>
    /// Taken only by BurnItem around its removal of the front item; the other item methods change
    /// the list without it.
    /// </summary>
    public object threadLock = new object();

    [HideInInspector]
    public float time;
    /// <summary>
    /// Backing field for warmthRate; Save and Serialize read it directly, but writes go through the
    /// property so plusSkillOneSecPercent stays in step.
    /// </summary>
    private int _warmth;

    public FireLightScript fireLight;

    public bool InFire;

    [SerializeField]
    private float burnOutTime = 30;

    public AudioSource audioSource;
    /// <summary>
    /// One-shot flag set by IgniteFire, Deserialize and Load; the next OnUpdate consumes it to
    /// start the animation and looped sound.
    /// </summary>
    private bool ignite;

    /// <summary>
    /// Fuel queue where index 0 burns next; every add and remove path changes countItems with it,
    /// so the two stay equal.
    /// </summary>
    public List<BaseItem> items = new List<BaseItem>();
    public List<SteamNetworkPlayer> inAreaPlayers;

    public bool isAvailable;
    public bool isVisible;

    public int warmthRate { get { return _warmth; } 
        set {
            _warmth = value;
            // Float division gives the fraction of a stat's max gained per second, e.g. warmth 100
            // with fireplaceTime_RS 60 gives 100 / 6000, so a stat goes from empty to full in 60
            // seconds; warmth 0 stops the gain.
            plusSkillOneSecPercent = _warmth / (GameConfiguration.goldenConfig.fireplace.fireplaceTime_RS * 100f);
        } }

    public const int MAXSLOTS = 12;

    public float plusSkillOneSecPercent = 0f; // How many will skill percent get from fire one second

    public List<CharacterBuffEffect> characterBuffEffects;

    public override bool isFromHO()
    {
        return !isPermanent;
    }

    /// <summary>
    /// Rebuilds the list on every call: the Warming buff at buffWarmingLevel always comes first,
    /// then one effect per configured FireplaceBuffEffect in order.
    /// </summary>
    public List<CharacterBuffEffect> InitBuffEffects()
    {
        characterBuffEffects = new List<CharacterBuffEffect>();

        characterBuffEffects.Add(new CharacterBuffEffect(CharacterBuff.BuffType.Warming, CharacterBuffEffect.SourceType.Fireplace, buffWarmingLevel, buffWarmingLevel, string.Empty, false));

        for (int i = 0; i < buffEffects.Count; i++)
        {
            characterBuffEffects.Add(buffEffects[i].GetBuffEffect());
        }
        return characterBuffEffects;
    }

    private float startTime = 0.0f; // Only for debug 
    private static int AudioHashFireplace = Audio.StringToHash("Fireplace");

    [HideInInspector]
    public int countItems;
    /// <summary>
    /// Running total of the firerate of every queued item, used by OnUpdate to schedule when the
    /// front item is consumed.
    /// </summary>
    public float lastTimeOfBurnItem;


    public bool isFull
    {
        get
        {
            return items.Count >= MAXSLOTS;
        }
    }

    /// <summary>
    /// Relinks the collider and light to this instance, clears slot locks and players in range, and
    /// zeroes the timers; StopFire then empties the items and silences audio.
    /// </summary>
    public void RestartFireplace()
    {
        fireCollider.FirePlace = this;
        fireLight.FirePlace = this;
        lockedSlots.Clear();
        inAreaPlayers.Clear();
        InitBuffEffects();
        time = 0;
        warmthRate = 0;
        lastTimeOfBurnItem = 0;
        lastPacketId = 0;
        ignite = false;
        isVisible = false;
        StopFire();
    }

    public void OnUpdate()
    {
        if (InFire)
        {
            // time is the remaining burn in seconds and only counts down while InFire.
            time -= Time.deltaTime;

            // Audio and animation start here rather than in IgniteFire or Deserialize, so they
            // begin on the update loop.
            if (ignite)
            {
                ignite = false;
                fireLight.StartFireAnimation(time);
                audioSource.enabled = true;
                Audio.manager.PlaySoundLoop(AudioHashFireplace, audioSource);
            }

            // Once the countdown reaches zero the fire stops and the frame ends; StopFire discards
            // any item still queued.
            if ((time <= burnOutTime) && (time <= 0))
            {
                StopFire();
                return;
            }

            BaseItem item = null;
            if (items.Count > 0)
            {
                item = items[0];
            }

            if (item != null)
            {
                // Example: items with firerate 10 and 20 give time 30 and lastTimeOfBurnItem 30,
                // so the first burns when time drops to 20, leaving the total at 20; the second
                // would burn at 0, which the stop above reaches first.
                if (time <= lastTimeOfBurnItem - item.firerate)
                {
                    BurnItem();
                }
            }

            // Distance is measured from the pivot to the local player's latest snapshot, and the
            // ID is added to nearFires only once.
            if (Vector3.Distance(pivotPosition, SteamP2PManager.activeManager.LocalPlayer.GetLatestSnapshot().position) <=
                GameConfiguration.goldenConfig.fireplace.fireplaceDistance)
            {
                if (!Character.Instance.nearFires.Contains(firePlaceID))
                {
                    Character.Instance.nearFires.Add(firePlaceID);
                }

                // Below 50 wet only the wet stat changes; at 50 or more the warm stat changes too,
                // each by plusSkillOneSecPercent of its max per second.
                if (Character.Instance.wet.GetValue() < 50)
                {
                    Character.Instance.wet.ChangeBaseValue(plusSkillOneSecPercent * Time.deltaTime * Character.Instance.wet.GetMax(), false);
                }
                else
                { // Condition only for wet effect
                    Character.Instance.wet.ChangeBaseValue(plusSkillOneSecPercent * Time.deltaTime * Character.Instance.wet.GetMax(), false);
                    Character.Instance.warm.ChangeBaseValue(plusSkillOneSecPercent * Time.deltaTime * Character.Instance.warm.GetMax(), false);
                }
            }
            else
            {
                if (Character.Instance.nearFires.Contains(firePlaceID))
                {
                    Character.Instance.nearFires.Remove(firePlaceID);
                }
            }
        }
        // Runs even when the fire is out, so the light follows time after StopFire zeroes it.
        fireLight.OnUpdate(time);
    }

    /// <summary>
    /// Called when change fire place to true. Fire calculations already stoped; Start fire
    /// </summary>
    public void IgniteFire()
    {
        // Only flags state; the visible and audible start waits for the next OnUpdate.
        InFire = true;
        ignite = true;
    }

    public void StopFire()
    {
        InFire = false;
        fireLight.StopFireAnimation();
        items.Clear();
        time = 0;
        warmthRate = 0;
        countItems = 0;
        lastTimeOfBurnItem = 0;
        audioSource.enabled = false;
        Audio.manager.StopSound(audioSource);

        // Passes false, so a GUI refresh is queued for SyncOperationsQueue instead of run
        // directly.
        ActualizeSlots(false);
        if (Character.Instance.nearFires.Contains(firePlaceID))
        {
            Character.Instance.nearFires.Remove(firePlaceID);
        }
    }

    /// <summary>
    /// Add items to fireplace, occurs after item confrimation
    /// </summary>
    public void AddItem(BaseItem item)
    {
        // Relies on countItems equalling items.Count before the add, so AddedItemTo reads the item
        // just appended.
        items.Add(item);
        AddedItemTo(countItems);
        countItems++;
    }

    private void AddedItemTo(int indexItem)
    {
        BaseItem item = items[indexItem];
        int _itemBurnTime = item.firerate;

        // Both branches extend the countdown; only a burning fire restarts the light animation
        // with the new total.
        if (InFire)
        {
            time += _itemBurnTime;
            fireLight.StartFireAnimation(time);
        }
        else
        {
            time += _itemBurnTime;
        }
        lastTimeOfBurnItem += _itemBurnTime;
        warmthRate = GetRate();
    }

    /// <summary>
    /// Always 100, so any add, delete or burn sets warmthRate to 100, even when the list becomes
    /// empty; only StopFire and RestartFireplace zero it.
    /// </summary>
    public int GetRate()
    {
        return 100;
    }

    public void DeleteItem(int slotId)
    {
        // Slots can be taken back only from an unlit fireplace; the firerate leaves both time and
        // lastTimeOfBurnItem, so the schedule stays aligned.
        if (!InFire)
        {
            int _itemBurnTime = items[slotId].firerate;

            time -= _itemBurnTime;
            items.RemoveAt(slotId);
            countItems--;
            warmthRate = GetRate();
            lastTimeOfBurnItem -= _itemBurnTime;
        }
    }

    public void BurnItem()
    {
        lock (threadLock)
        {
            // Expects a non-empty list; OnUpdate calls this only after finding items[0].
            BaseItem firstItem = items[0];
            lastTimeOfBurnItem -= firstItem.firerate;

            items.RemoveAt(0);
            countItems--;
            warmthRate = GetRate();

            // True because OnUpdate is the caller, so an open fireplace GUI refreshes at once.
            ActualizeSlots(true);
        }
    }

    /// <summary>
    /// Callers need a non-empty list; DeleteLast makes that check itself.
    /// </summary>
    public BaseItem GetLastItem()
    {
        return items[items.Count - 1];
    }
    public void DeleteLast()
    {
        // Unlike DeleteItem this works while burning, taking the last item's firerate off both the
        // countdown and the burn total.
        if (items.Count != 0)
        {
            lastTimeOfBurnItem -= items[items.Count - 1].firerate;
            time -= items[items.Count - 1].firerate;
            items.RemoveAt(items.Count - 1);
            countItems--;
        }
    }

    public List<uint> lockedSlots = new List<uint>();   // Locking same item in same time

    // Lock(slotIndex) vraci informaci jestli je item jiz su NEwlocknut ostatnim hracem
    // Budeme lockovat s z GUI a pak dostaneme informaci jestli byl zamknut
    // Pokud by byl zamknut, tak bychom ten slot jiz nemeli mit zamknuty, protoze by nam to pak nezamklo(nezamkli bychom ho)
    public void LockSlot(uint slotIndex)
    {
        if (lockedSlots.Contains(slotIndex))
        {
            Debug.LogError("chces zamknout slot ve fireplace ktery je uz zamkly " + slotIndex);
            return;
        }
        lockedSlots.Add(slotIndex);
    }

    public void UnlockSlot(uint _slotIndex)
    {
        // Unlocking an index that is not locked is logged and ignored.
        if (!lockedSlots.Contains(_slotIndex))
        {
            Debug.LogError("chces odemknout slot ale ten je uz odemkly " + _slotIndex);
            return;
        }
        lockedSlots.Remove(_slotIndex);
    }

    public override void OnReset()
    {
        FirePlace[] firePlaces = Props_Manager.GetAllFires();
        bool fireplaceExist = false;
        for (int i = 0; i < firePlaces.Length; i++)
        {
            // The scan skips this instance, so keeping its own ID only counts as a clash when
            // another fireplace holds it.
            if (firePlaces[i].firePlaceID == firePlaceID && firePlaces[i] != this)
            {
                fireplaceExist = true;
                break;
            }
        }

        if (firePlaceID == 0)
        {
            fireplaceExist = true;
        }

        if (fireplaceExist)
        {
            // Takes the lowest ID from 1 to 1999 held by no fireplace, this one included; e.g.
            // with IDs 1, 2 and 4 in use it takes 3. If every ID is taken, the old value stays.
            for (uint i = 1; i < 2000; i++)
            {
                bool isInList = false;
                for (int j = 0; j < firePlaces.Length; j++)
                {
                    if (firePlaces[j].firePlaceID == i)
                    {
                        isInList = true;
                        break;
                    }
                }
                if (isInList)
                {
                    continue;
                }
                else
                {
                    firePlaceID = i;
                    break;
                }
            }
        }
        BaseOnReset();
        // Runs after the ID is settled, so the collider is created for the final identity.
        fireCollider = Props_Manager.AddFireCollider(this);
    }

    public void AddPlayerInArea(SteamNetworkPlayer newPlayer)
    {
        inAreaPlayers.Add(newPlayer);
    }

    public void DeletePlayerInArea(SteamNetId netID)
    {
        // Removes every entry whose netId matches.
        for (int i = 0; i < inAreaPlayers.Count; i++)
        {
            if (inAreaPlayers[i].netId == netID)
            {
                inAreaPlayers.RemoveAt(i);
            }
        }
    }

    public void ClearInAreaPlayers()
    {
        inAreaPlayers.Clear();
    }

    public void ActualizeSlots(bool mainThread)
    {
        // Only acts when this fireplace is the one NetSyncManagerFireplace holds as open and the
        // GUI sheet is active.
        if (NetSyncManagerFireplace.myFireplace != null && firePlaceID == NetSyncManagerFireplace.myFireplace.firePlaceID && GUIManager.isGUISheetActive)
        {
            if (mainThread)
            {
                GUIManager.GUISheet.fireplaceManager.fireplaceArea.ActualizeSlots();
            }
            else
            {
                // The queue is locked while enqueuing; the refresh runs later, whenever
                // SyncOperationsQueue is drained.
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate { GUIManager.GUISheet.fireplaceManager.fireplaceArea.ActualizeSlots(); });
                }
            }

        }
    }

    public override void GetHelpString(ref string[] strings, out int count)
    {
        if (IsInteractive())
        {
            strings[0] = InteractoGlobalManager.strInteractoHelpFireplace;
            count = 1;
        }
        else
        {
            strings[0] = "EA, this is the reason why.";
            count = 1;
        }
    }
    public override bool IsInteractive()
    {
        return true;
    }

    public override string GetUniqueNameForCanvas()
    {
        return "" + GetTypeInteracto() + " - " + firePlaceID;
    }

    public override void SetMyPositions()
    {
        // The pivot sits half the height above the base and the icon another 1.1 half-heights
        // above it; e.g. base y 0 and height 2 give pivot 1 and icon 2.1.
        Vector3 _pivotPos = new Vector3(actualPosition.x, actualPosition.y + (height / 2), actualPosition.z);
        pivotPosition = _pivotPos;
        iconPosition = new Vector3(actualPosition.x, pivotPosition.y + ((pivotPosition.y - actualPosition.y) * 1.1f), actualPosition.z);
    }

    public override void OnButtonDown()
    {
        if (KeyManager.GetButtonDown("Interact"))
        {
            // Immortal local players and an open chat get no fireplace window.
            if (SteamP2PManager.activeManager.LocalPlayer.IsImmortal() || ChatManager.IsActive)
                return;
            GUIManager.CreateGUIFirePlace(this);
        }
    }
    public override BaseInteracto.TypeInteracto GetTypeInteracto()
    {
        return BaseInteracto.TypeInteracto.Fireplace;
    }
    public override BaseInteracto.CategoryInteracto GetCategorynteracto()
    {
        return BaseInteracto.CategoryInteracto.Fireplace;
    }

    public override void Serialize(ref BitWriter bw, bool isMainThread)
    {
        bw.Write(InFire);
        // Seven bits carry warmth values 0 to 127, enough for the 0 or 100 that GetRate and
        // StopFire produce.
        bw.WriteBits(7, (uint)_warmth);
        // Twenty bits send whole seconds only, e.g. 37.8 becomes 37, up to 1,048,575.
        bw.WriteBits(20, (uint)time);

        // Four bits hold 0 to 15, which covers MAXSLOTS; the loop assumes countItems does not
        // exceed items.Count.
        bw.WriteBits(4, (uint)countItems); //0-12
        for (int i = 0; i < countItems; i++)
        {
            BaseItem.SerializeItem(items[i], ref bw, isMainThread);
        }
    }

    public override void Deserialize(ref BitReader br)
    {
        InFire = br.ReadBool();
        // Set through the property, so the receiver's plusSkillOneSecPercent is recomputed.
        warmthRate = (int)br.ReadBits(7); //get 0, 100 

        float _time = (float)br.ReadBits(20);

        countItems = (int)br.ReadBits(4);
        items.Clear();
        lastTimeOfBurnItem = 0;
        for (int i = 0; i < countItems; i++)
        {
            BaseItem _item = BaseItem.DeserializeItem(ref br);
            items.Add(_item);
            // The burn total is rebuilt from the received items rather than sent.
            lastTimeOfBurnItem += _item.firerate;
        }

        time = _time;

        if (InFire)
        {
            fireLight.StartFireAnimation(time);
            // Sound start is left to OnUpdate via ignite.
            ignite = true;
        }
        else
        {
            time = _time;
            ignite = false;
        }
    }

    public void InitFromDataSetter(object _objSetter)
    {
        // Fields are copied from the setter, and firePlaceID is taken from it before OnReset may
        // replace it.
        FireDataSetter _setter = (FireDataSetter)_objSetter;
        _setter.OnReset();
        fireSetterIndex = _setter.GetSetterIndex();
        height = _setter.GetComponent<MeshRenderer>().bounds.size.y;
        actualPosition = _setter.transform.position;
        isPermanent = _setter.isPermanent;
        buffWarmingLevel = _setter.buffWarmingLevel;
        if (buffEffects == null)
        {
            buffEffects = new List<FireplaceBuffEffect>();
        }
        else
        {
            buffEffects.Clear();
        }
        if (_setter.buffEffects != null)
        {
            for (int i = 0; i < _setter.buffEffects.Count; i++)
            {
                FireplaceBuffEffect _buffEffect = new FireplaceBuffEffect();
                _buffEffect.buffType = _setter.buffEffects[i].buffType;
                _buffEffect.myLvl = _setter.buffEffects[i].myLvl;
                buffEffects.Add(_buffEffect);
            }
        }

        fireLight = _setter.GetComponentInChildren<FireLightScript>();
        audioSource = _setter.GetComponentInChildren<AudioSource>();

        firePlaceID = _setter.firePlaceID;
        OnReset();
        // Writes the resolved ID back so the setter keeps the unique value OnReset chose.
        _setter.firePlaceID = firePlaceID;
    }

    // Used only after changes in DataSetter
    public void ActualizeFromDataSetter(object _objsetter)
    {
        // Same copying as InitFromDataSetter, except firePlaceID is neither read from nor written
        // back to the setter.
        FireDataSetter _setter = (FireDataSetter)_objsetter;
        _setter.OnReset();
        fireSetterIndex = _setter.GetSetterIndex();
        height = _setter.GetComponent<MeshRenderer>().bounds.size.y;
        actualPosition = _setter.transform.position;
        isPermanent = _setter.isPermanent;
        buffWarmingLevel = _setter.buffWarmingLevel;
        if (buffEffects == null)
        {
            buffEffects = new List<FireplaceBuffEffect>();
        }
        else
        {
            buffEffects.Clear();
        }
        if (_setter.buffEffects != null)
        {
            for (int i = 0; i < _setter.buffEffects.Count; i++)
            {
                FireplaceBuffEffect _buffEffect = new FireplaceBuffEffect();
                _buffEffect.buffType = _setter.buffEffects[i].buffType;
                _buffEffect.myLvl = _setter.buffEffects[i].myLvl;
                buffEffects.Add(_buffEffect);
            }
        }

        fireLight = _setter.GetComponentInChildren<FireLightScript>();
        audioSource = _setter.GetComponentInChildren<AudioSource>();
        OnReset();
    }

    public void Save(BinaryFormatter bf, System.IO.FileStream stream)
    {
        // Leading true marks a record as present; Load returns early without touching state when
        // it reads false.
        bf.Serialize(stream, true);
        bf.Serialize(stream, InFire);
        bf.Serialize(stream, _warmth);
        bf.Serialize(stream, time);

        bf.Serialize(stream, countItems);
        for (int i = 0; i < countItems; i++)
        {
            BaseItem.SaveItem(items[i], bf, stream, true);
        }
    }

    public void Load(BinaryFormatter bf, System.IO.FileStream stream, float version)
    {
        bool exist = (bool)bf.Deserialize(stream);
        if (!exist)
        {
            return;
        }
        items.Clear();
        lastTimeOfBurnItem = 0;
        InFire = (bool)bf.Deserialize(stream);
        // Read in the same order Save wrote: presence flag, InFire, warmth, time, count, then
        // items.
        warmthRate = (int)bf.Deserialize(stream);
        float _time = (float)bf.Deserialize(stream);

        countItems = (int)bf.Deserialize(stream);
        for (int i = 0; i < countItems; i++)
        {
            BaseItem item = BaseItem.LoadItem(bf, stream, version, true);
            items.Add(item);
            lastTimeOfBurnItem += item.firerate;
        }

        // For saves at version 0.17 or older, a burning fire's time is the stored value minus the
        // current GameTime; e.g. 500 stored at game time 450 gives 50 seconds left.
        if (version <= 0.17f)
        {
            if (InFire)
            {
                float leftTime1 = _time;
                float allTime1 = GameTime.getTime();
                time = leftTime1 - allTime1;
            }
            else
            {
                time = _time;
            }
        }
        else
        {
            time = _time;
        }


        if (InFire)
        {
            fireLight.StartFireAnimation(time);
            ignite = true;
        }
        else
        {
            // An unlit load also silences any sound still playing on the source.
            ignite = false;
            audioSource.enabled = false;
            Audio.manager.StopSound(audioSource);
        }
    }

    public override void HO_OnBuild(Hideout _hideout)
    {
        // The hideout must be stored before the base build step and collider registration, since
        // HO_OnRemove later uses the same reference.
        HO_hideout = _hideout;
        HO_BaseOnBuild();
        HO_hideout.AddFireplaceHOCollider(this);
    }

    public override void HO_OnRemove()
    {
        HO_BaseOnRemove();
        HO_hideout.DeleteFireplaceHOCollider(this);
    }
}
