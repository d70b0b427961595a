/*
 * Vending machine interacto set up from a VendingMachineDataSetter in the scene. Interacting hands
 * it to Props_Manager, and while isGenerated is true the machine is not interactive. TryRestart
 * clears that flag once GenerateTimeoutRS real seconds have passed since timeOfGenerating. Save
 * and Load write and read this state with BinaryFormatter in a fixed order, while hideout
 * serialization only logs an error.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System;
using Steamworks;

[Serializable]
public class VendingMachine : BaseInteracto, IInteractoFromSetter
{
    public enum Size { S, M, L }
    public int machineID;
    public Size mySize;
    public bool isGenerated;
    public float timeOfGenerating;
    public float timeTimeoutInGameMinutes;
    /// <summary>
    /// Default of 20 real seconds; OnAwake replaces it with the value from the game configuration.
    /// </summary>
    public float GenerateTimeoutRS = 20;//realSeconds

    /// <summary>
    /// Clears the generated state and converts the real-second timeout to game minutes through
    /// GameTime.
    /// </summary>
    public void OnAwake()
    {
        GenerateTimeoutRS = GameConfiguration.goldenConfig.generate_VendingMachine_RS;
        timeTimeoutInGameMinutes = GameTime.transform_RStoGM(GenerateTimeoutRS);
        isGenerated = false;
        timeOfGenerating = 0;
        BaseInit();
    }

    public override CategoryInteracto GetCategorynteracto()
    {
        return CategoryInteracto.VendingMachine;
    }

    public override TypeInteracto GetTypeInteracto()
    {
        return TypeInteracto.VendingMachine;

    }

    #region dataSetter
    public void ActualizeFromDataSetter(object _setter)
    {
        InitFromDataSetter(_setter);
    }

    /// <summary>
    /// Throws InvalidCastException if _objSetter is not a VendingMachineDataSetter. machineID comes
    /// from the setter's name, e.g. "Machine (2)" gives 2.
    /// </summary>
    public void InitFromDataSetter(object _objSetter)
    {
        VendingMachineDataSetter setter = (VendingMachineDataSetter)_objSetter;
        machineID = setter.GetSetterIndex();

        actualPosition = setter.transform.position;

        pivotPosition = new Vector3(actualPosition.x, actualPosition.y, actualPosition.z);
        OnReset();
    }
    #endregion

    #region HO
    public override void Serialize(ref BitWriter bw, bool isMainThread)
    {
        Debug.LogError("VendingMachine nelze serializovat jako HOInteracto");
    }

    public override void Deserialize(ref BitReader br)
    {
        Debug.LogError("VendingMachine nelze deserializovat jako HOinteracto");
    }

    #endregion

    #region IMonoGame

    /// <summary>
    /// Always reports one string, so strings needs at least one slot.
    /// </summary>
    public override void GetHelpString(ref string[] strings, out int count)
    {
        count = 1;
        if (IsInteractive())
        { 
            strings[0] = InteractoGlobalManager.strInteractoHelpVendingMachine;
        }
        else
        {
            strings[0] = InteractoGlobalManager.strInteractoHelpVendingMachine_Checked;
        }
    }

    public override void OnButtonDown()
    {
        if (this.IsInteractive())
        {
            if (SteamP2PManager.activeManager.LocalPlayer.IsImmortal() || ChatManager.IsActive)
            {
                return;
            }
            if (KeyManager.GetButtonDown("Interact"))
            {
                Props_Manager.InteractWithVendingMachine(this);
            }
        }
    }


    /// <summary>
    /// Not interactive while any GUI is open or while the machine is in its generated state.
    /// </summary>
    public override bool IsInteractive()
    {
        if (!GUIManager.isGUIActive)
        {
            if (isGenerated)
            {
                return false;
            }
            return true;
        }
        else
        {
            return false;
        }
    }
    public override string GetUniqueNameForCanvas()
    {
        return GetTypeInteracto() + " - " + machineID;
    }

    public override bool isFromHO()
    {
        return false;
    }

    public override void HO_OnBuild(Hideout _hideout)
    {
    }

    public override void HO_OnRemove()
    {
    }

    public override void OnReset()
    {
        BaseOnReset();
    }

    public override void SetMyPositions()
    {
        pivotPosition = new Vector3(actualPosition.x, actualPosition.y, actualPosition.z);
        iconPosition = new Vector3(actualPosition.x, pivotPosition.y + ((pivotPosition.y - actualPosition.y) * 1.1f), actualPosition.z);
    }
    /// <summary>
    /// The sprite arguments are not used; this overload only re-runs InitFromDataSetter.
    /// </summary>
    public void ActualizeFromDataSetter(object _objSetter, Sprite defaultSpriteBackground, Sprite defaultHead, Sprite defaultBigHead)
    {
        InitFromDataSetter(_objSetter);
    }
    #endregion

    #region generator
    /// <summary>
    /// Example with GenerateTimeoutRS 20 and timeOfGenerating 100: at Time.time 115 it returns
    /// false, and at 121 it clears isGenerated and returns true. A timeOfGenerating later than
    /// Time.time, as when Load restores a time from an earlier run, also counts as expired.
    /// </summary>
    public bool TryRestart()
    {
        if (!isGenerated)
        {
            return true;
        }
        else
        {
            if (isGenerated && (timeOfGenerating + GenerateTimeoutRS < Time.time || timeOfGenerating > Time.time))
            {
                isGenerated = false;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    #endregion

    #region Save

    /// <summary>
    /// Layout: an existence flag and isGenerated, then, only if generated, the time and eight false
    /// placeholder flags. Load must read them in the same order.
    /// </summary>
    public void Save(BinaryFormatter bf, FileStream stream)
    {
        bf.Serialize(stream, true); //exist
        bf.Serialize(stream, isGenerated);
        if (isGenerated)
        {
            bf.Serialize(stream, timeOfGenerating);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
        }
    }

    public void Load(BinaryFormatter bf, FileStream stream)
    {
        bool exist = (bool)bf.Deserialize(stream);
        if (exist)
        {
            isGenerated = (bool)bf.Deserialize(stream);
            if (isGenerated)
            {
                timeOfGenerating = (float)bf.Deserialize(stream);
                // A stored time of 0 is treated as not generated; the eight placeholders are still
                // read below to keep the stream aligned.
                if (timeOfGenerating == 0)
                { 
                    isGenerated = false;
                }
                else
                {
                    // Generated machines are added to
                    // Props_Manager.Instance.generatedVendingMachine rather than restarted here.
                    Props_Manager.Instance.generatedVendingMachine.Add(this);
                }

                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);

            }
        }
    }
    #endregion
}
