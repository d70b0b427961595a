/*
 * Tests the game's audio singletons, the footstep surface lookup and the blood overlay, building
 * each scene by hand from GameObjects. Field initializers run before the constructor body, so they
 * save the static Audio.manager, AudioEffects.instance and BleedBehavior values before the
 * constructor clears the two singletons. Dispose destroys every tracked object and restores those
 * values, so no test leaks state into the next. Effects must run before Item, because Item
 * registers sounds in the database that Effects reads. Frames advances time by stepping the player
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Game.Audio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AudioTests : IDisposable
{
    readonly List<GameObject> objects = new List<GameObject>();
    readonly Audio savedAudio = Audio.manager;
    readonly AudioEffects savedEffects = AudioEffects.instance;
    readonly float savedBlood = BleedBehavior.BloodAmount;
    readonly bool savedFadeOut = BleedBehavior.autoFadeOut;
    AudioDatabase database;

    public AudioTests()
    {
        Audio.manager = null;
        AudioEffects.instance = null;
    }

    public void Dispose()
    {
        foreach (GameObject go in objects)
            if (go) UnityEngine.Object.DestroyImmediate(go);
        Audio.manager = savedAudio;
        AudioEffects.instance = savedEffects;
        BleedBehavior.BloodAmount = savedBlood;
        BleedBehavior.autoFadeOut = savedFadeOut;
    }

    T Add<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        objects.Add(go);
        return go.AddComponent<T>();
    }

    // The scene's Audio object with its database, and the AudioEffects with the sources a scene gives it.
    AudioEffects Effects()
    {
        Audio audio = Add<Audio>("Audio");
        // Item registers sounds into this private field, so database stays null until Effects has
        // run, and Item throws if called first.
        database = (AudioDatabase)Field(typeof(Audio), "database").GetValue(audio);
        return Add<AudioEffects>("AudioEffects");
    }

    AudioItem Item(string tag, AudioCategory category, float volume)
    {
        AudioItem item = Add<AudioItem>(tag);
        item.category = category;
        item.volume = volume;
        item.clips = new[] { new AudioClip { name = tag } };
        database.sounds.Add(Audio.StringToHash(tag), item);
        return item;
    }

    static FieldInfo Field(Type type, string name)
    {
        // Finds private instance fields only. A misspelt name gives null, and the GetValue or
        // SetValue call on it then throws.
        return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
    }

    static AudioSource Source(AudioEffects effects, string field)
    {
        // Expects AudioEffects to have child objects named after its source fields. Find returns
        // null otherwise, and GetComponent then throws.
        return effects.transform.Find(field).GetComponent<AudioSource>();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.RunFrame();
    }

    [Fact]
    public void SfxVolumeReachesPlayingLoops_StunMufflesOnlyWorldSounds()
    {
        AudioEffects effects = Effects();
        Item("amb_Pub", AudioCategory.Environment, 0.8f);
        Item("Music_Menu", AudioCategory.Music, 0.6f);
        Item("Stunned", AudioCategory.Undefined, 1f);
        AudioItem click = Item("Clicked", AudioCategory.UI, 1f);
        AudioItem steps = Item("Footsteps_Concrete", AudioCategory.Footsteps, 1f);
        AudioItem voice = Item("Voice_Hey", AudioCategory.Voice, 1f);
        AudioSource ambient = Source(effects, "ambientSource");
        AudioSource stun = Source(effects, "stunSource");
        AudioSource music = Add<AudioSource>("music");

        effects.PlayInsideAmbient(Audio.StringToHash("amb_Pub"));
        // The constructor cleared Audio.manager, so this call needs the Audio added by Effects to
        // have set it again.
        Audio.manager.PlaySoundLoop(Audio.StringToHash("Music_Menu"), music);
        Assert.True(ambient.isPlaying && ambient.loop);
        Assert.Equal(0.8f, ambient.volume, 4);

        // At 50 the ambient loop drops from 0.8 to 0.8 × 50 / 100 = 0.4. The music keeps 0.6, so
        // the SFX setting reaches playing loops but not music.
        effects.SetSfxVolume(50);
        Assert.Equal(0.4f, ambient.volume, 4);
        Assert.Equal(0.6f, music.volume, 4);

        // The stun cuts world sounds to a fifth: ambient 0.4 × 0.2 = 0.08, and footsteps and voice
        // 1 × 0.5 × 0.2 = 0.1. The UI click keeps the plain SFX scale of 0.5.
        effects.PlayerStunned(true);
        Assert.True(stun.isPlaying && stun.loop);
        Assert.Equal(0.08f, ambient.volume, 4);
        Assert.Equal(0.1f, steps.Volume, 4);
        Assert.Equal(0.1f, voice.Volume, 4);
        Assert.Equal(0.5f, click.Volume, 4);
        Assert.Equal(0.6f, music.volume, 4);

        effects.PlayerStunned(false);
        Assert.False(stun.isPlaying);
        Assert.Equal(0.4f, ambient.volume, 4);
        Assert.Equal(0.5f, steps.Volume, 4);
    }

    [Fact]
    public void UnknownHash_PlaysNothingAndWarnsOnce()
    {
        AudioEffects effects = Effects();
        Item("amb_Church", AudioCategory.Environment, 1f);
        AudioSource ambient = Source(effects, "ambientSource");
        effects.PlayInsideAmbient(Audio.StringToHash("amb_Church"));
        AudioClip playing = ambient.clip;

        int warnings = 0;
        // Counts warnings only. The handler is removed in finally, so a throwing call cannot leave
        // it attached to the static event.
        Application.LogCallback count = (text, stack, type) => { if (type == LogType.Warning) warnings++; };
        Application.logMessageReceived += count;
        try
        {
            int missing = Audio.StringToHash("amb_Nowhere");
            effects.PlayUISound(missing);
            effects.PlayInsideAmbient(missing);
            effects.PlayUISound(missing);
        }
        finally
        {
            Application.logMessageReceived -= count;
        }
        // Three lookups of one missing hash, through two different methods, must give a single
        // warning, and the ambient loop keeps its old clip.
        Assert.Equal(1, warnings);
        Assert.Same(playing, ambient.clip);
        Assert.True(ambient.isPlaying);
    }

    [Fact]
    public void SurfaceHash_DefaultWithoutSurface_ParentSoundForChildren_PatchSoundOverPatch()
    {
        int concrete = Audio.StringToHash(AudioSurface.DefaultSound);
        Vector3 up = Vector3.up;
        Assert.Equal(concrete, AudioSurface.GetSurfaceHash(null, Vector3.zero, up));
        Transform bare = Add<BoxCollider>("pavement").transform;
        Assert.Equal(concrete, AudioSurface.GetSurfaceHash(bare, Vector3.zero, up));

        // A park away from the origin: its patch is placed in the park's own space.
        AudioSurface park = Add<AudioSurface>("park");
        park.transform.position = new Vector3(100f, 0f, 0f);
        Field(typeof(AudioSurface), "sound").SetValue(park, "Footsteps_Grass");
        Field(typeof(AudioSurface), "patches").SetValue(park, new[] {
            new AudioSurface.Patch { sound = "Footsteps_Metal", bounds = new Bounds(new Vector3(5f, 0f, 5f), new Vector3(2f, 1f, 2f)) } });
        Transform lawn = new GameObject("lawn").transform;
        lawn.SetParent(park.transform, false);

        // (100, 1, 0) is (0, 1, 0) in the park's space, away from the patch, so the child
        // transform gets the park's grass sound.
        Assert.Equal(Audio.StringToHash("Footsteps_Grass"), AudioSurface.GetSurfaceHash(lawn, new Vector3(100f, 1f, 0f), up));
        // (105, 1, 5) is (5, 1, 5) locally, with x and z inside the patch's 4 to 6 range, so the
        // metal patch wins.
        Assert.Equal(Audio.StringToHash("Footsteps_Metal"), AudioSurface.GetSurfaceHash(lawn, new Vector3(105f, 1f, 5f), up));
        // (5, 1, 5) in world space is (-95, 1, 5) for the park, so the patch does not apply:
        // patches are not matched in world coordinates.
        Assert.Equal(Audio.StringToHash("Footsteps_Grass"), AudioSurface.GetSurfaceHash(lawn, new Vector3(5f, 1f, 5f), up));
    }

    [Fact]
    public void Blood_FadesByAFifthPerSecondToZero_OnlyWhileAutoFadeOut()
    {
        BleedBehavior bleed = Add<BleedBehavior>("blood");
        Image image = bleed.transform.Find("bloodImage").GetComponent<Image>();
        BleedBehavior.autoFadeOut = true;
        BleedBehavior.BloodAmount = 0.5f;

        Frames(15); // half a second (the frame clock's time, summed over long runs, is too coarse to subtract)
        // 15 frames are half a second, so the expected amount is 0.5 − 0.2 × 0.5 = 0.4, and the
        // image alpha must match it.
        Assert.Equal(0.5f - 0.2f * 15 * Time.frameLength, BleedBehavior.BloodAmount, 4);
        Assert.Equal(BleedBehavior.BloodAmount, image.color.a, 4);

        // 90 more frames are three seconds, enough to remove 0.6, but only 0.4 is left, so the
        // amount must stop at exactly 0 rather than go negative.
        Frames(90);
        Assert.Equal(0f, BleedBehavior.BloodAmount);

        // A stun keeps the blood on the screen.
        BleedBehavior.autoFadeOut = false;
        BleedBehavior.BloodAmount = 0.7f;
        Frames(10);
        Assert.Equal(0.7f, BleedBehavior.BloodAmount);
        Assert.Equal(0.7f, image.color.a, 4);
    }
}
