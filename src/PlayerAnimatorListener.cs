/*
 * Sends animation-event callbacks to the local PlayerController when one is assigned, otherwise to
 * the networked player; on recovery only the local player calls PlayerStunned(false) and enables
 * bleed auto fade-out.
 */
using UnityEngine;
using Game.Audio;
using Steamworks;

public class PlayerAnimatorListener : AnimatorListener
{
    [SerializeField]
    PlayerController controller = null;
    [SerializeField]
    SteamNetworkPlayer netPlayer = null;

    protected override void AudioHandler(int dir)
    {
        if (controller != null)
            controller.InternalAudioHandler(dir);
        else
            netPlayer.InternalAudioHandler(dir);
    }

    protected override void Recover()
    {
        if (controller != null)
        {
            AudioEffects.instance.PlayerStunned(false);
            BleedBehavior.autoFadeOut = true;
        }
    }
}
