using System.Collections;
using System.Collections.Generic;
using log4net;
using UnityEngine;

/// <summary>
/// Plays the music and the sound effects through AudioSource components on its own object, at
/// the volumes saved in Settings. Effect clips are found by name through the ResourceManager.
/// </summary>
internal class AudioManager : ExtendedBehaviour
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(AudioManager));

    /// <summary>
    /// Fades run in this many steps over FadeSeconds of real time, so pausing the game does not
    /// stop them.
    /// </summary>
    private const int FadeSteps = 10;
    private const float FadeSeconds = 1f;

    private AudioSource MusicSource;

    /// <summary>
    /// PlayEffect plays here, one effect at a time, so FadeoutEffect has one effect to fade.
    /// </summary>
    private AudioSource EffectSource;

    /// <summary>
    /// PlayEffectSeperately takes a source that is not playing, or adds one, so such effects
    /// overlap freely.
    /// </summary>
    private readonly List<AudioSource> SeparateEffectSources = new List<AudioSource>();

    private Coroutine MusicFade;
    private Coroutine EffectFade;

    public float MusicVolume
    {
        get { return Settings.Audio_MusicVolume; }
        set
        {
            Settings.Audio_MusicVolume = value;
            ApplyVolumes();
        }
    }

    public float EffectsVolume
    {
        get { return Settings.Audio_EffectsVolume; }
        set
        {
            Settings.Audio_EffectsVolume = value;
            ApplyVolumes();
        }
    }

    private void Awake()
    {
        MusicSource = gameObject.AddComponent<AudioSource>();
        MusicSource.loop = true;
        EffectSource = gameObject.AddComponent<AudioSource>();
        ApplyVolumes();
    }

    /// <summary>
    /// Applies the volumes saved in Settings again, after Settings changed behind this manager.
    /// Running fades are ended.
    /// </summary>
    public void ReloadSettings()
    {
        StopFade(ref MusicFade);
        StopFade(ref EffectFade);
        ApplyVolumes();
    }

    /// <summary>
    /// Stops the effect PlayEffect played last, if it is still playing, and plays this one.
    /// </summary>
    public void PlayEffect(string clipName)
    {
        AudioClip clip = GetEffectClip(clipName);
        if (clip == null)
        {
            return;
        }

        StopFade(ref EffectFade);
        EffectSource.Stop();
        EffectSource.volume = EffectsVolume;
        EffectSource.clip = clip;
        EffectSource.Play();
        Log.Debug("Playing effect " + clipName);
    }

    /// <summary>
    /// Plays the effect alongside everything else; nothing stops or fades it.
    /// </summary>
    public void PlayEffectSeperately(string clipName)
    {
        AudioClip clip = GetEffectClip(clipName);
        if (clip == null)
        {
            return;
        }

        AudioSource source = SeparateEffectSources.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            SeparateEffectSources.Add(source);
        }

        source.volume = EffectsVolume;
        source.clip = clip;
        source.Play();
        Log.Debug("Playing effect separately " + clipName);
    }

    /// <summary>
    /// Fades out the effect PlayEffect played last.
    /// </summary>
    public void FadeoutEffect()
    {
        if (EffectSource.isPlaying && EffectFade == null)
        {
            Log.Debug("Fading out effect " + EffectSource.clip.name);
            EffectFade = StartCoroutine(FadeOut(EffectSource, () => EffectFade = null));
        }
    }

    /// <summary>
    /// Cuts the current music and loops this clip; a null clip leaves the music off.
    /// </summary>
    public void StartMusicImmediately(AudioClip clip)
    {
        StopFade(ref MusicFade);
        PlayMusic(clip);
    }

    /// <summary>
    /// Fades out the current music, then loops this clip.
    /// </summary>
    public void StartMusicFadeoutCurrent(AudioClip clip)
    {
        StopFade(ref MusicFade);

        if (!MusicSource.isPlaying)
        {
            PlayMusic(clip);
            return;
        }

        Log.Debug("Fading out music " + MusicSource.clip.name);
        MusicFade = StartCoroutine(FadeOut(MusicSource, () =>
        {
            MusicFade = null;
            PlayMusic(clip);
        }));
    }

    private void PlayMusic(AudioClip clip)
    {
        MusicSource.Stop();
        MusicSource.volume = MusicVolume;
        MusicSource.clip = clip;

        if (clip == null)
        {
            Log.Debug("Music stopped (no clip)");
            return;
        }

        MusicSource.Play();
        Log.Debug("Playing music " + clip.name);
    }

    private AudioClip GetEffectClip(string clipName)
    {
        AudioClip clip = MainManager.ResourceManager.GetSoundEffect(clipName);
        if (clip == null)
        {
            Log.Debug("No sound effect named " + clipName);
        }
        return clip;
    }

    /// <summary>
    /// Lowers the source's volume to nothing, stops it, then runs whenDone.
    /// </summary>
    private IEnumerator FadeOut(AudioSource source, System.Action whenDone)
    {
        float startVolume = source.volume;
        for (int step = 1; step <= FadeSteps; step++)
        {
            yield return new WaitForSecondsRealtime(FadeSeconds / FadeSteps);
            source.volume = startVolume * (1f - (float)step / FadeSteps);
        }

        source.Stop();
        ApplyVolumes();
        whenDone();
    }

    private void StopFade(ref Coroutine fade)
    {
        if (fade != null)
        {
            StopCoroutine(fade);
            fade = null;
        }
    }

    private void ApplyVolumes()
    {
        MusicSource.volume = MusicVolume;
        EffectSource.volume = EffectsVolume;
        foreach (AudioSource source in SeparateEffectSources)
        {
            source.volume = EffectsVolume;
        }
    }
}
