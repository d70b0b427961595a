/*
 * Audio categories, with Undefined as the default zero value.
 */
namespace Game.Audio
{
    public enum AudioCategory
    {
        Undefined,
        Footsteps,
        Environment,
        Music,
        UI,
        Voice
    }
}
