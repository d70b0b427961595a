using UnityEngine;

/// <summary>
/// The flashlight of a player. A use switches the light; for another player the state comes over
/// the network first (IsDirty, on the network thread) and the use then shows that state. Every use
/// carries a stamp, and a repeated stamp is a use already done.
/// </summary>
public class Flashlight : MonoBehaviour
{
    /// <summary>
    /// The battery is sent in 11 bits.
    /// </summary>
    public const uint MAX_BATTERY = 2047;

    public Light lightSource;
    public bool isOn;
    public uint battery = MAX_BATTERY;

    uint lastStamp;
    bool hasUse;
    bool stateReceived;

    /// <summary>
    /// The state another player's flashlight has, as sent.
    /// </summary>
    public void IsDirty(bool _isOn, uint _battery)
    {
        isOn = _isOn;
        battery = _battery;
        stateReceived = true;
    }

    /// <summary>
    /// Without a received state the light switches over; an empty battery keeps it dark.
    /// </summary>
    public void UseFlashlight(uint stamp)
    {
        if (hasUse && stamp == lastStamp)
        {
            return;
        }
        hasUse = true;
        lastStamp = stamp;
        if (!stateReceived)
        {
            isOn = !isOn;
        }
        stateReceived = false;
        lightSource.enabled = isOn && battery > 0;
    }
}
