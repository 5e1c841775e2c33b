/*
 * Plays one-shot and looping sound effects from a reusable queue of AudioSource components on this
 * object, and drives a separate music source with fades. The first instance becomes the static
 * singleton and survives scene loads, and later copies destroy themselves. Each Play overload
 * takes a source from the queue, configures it and starts a coroutine that returns it to the queue
 * when the clip length has passed or when a tracked caller object is destroyed. The music methods
 * share the PlayRoutine field, so only one fade coroutine is started at a time. Effects and music
 * are each gated by a flag read from the FX and MUSIC player preferences.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

    #region General    
    /// <summary>
    /// Every Play overload checks this flag and plays only while it is true. RefreshAudioOptions
    /// sets it to true whenever the FX preference is anything other than 1, including when the
    /// preference is missing.
    /// </summary>
    public bool Muted = false;
    /// <summary>
    /// Gates the music methods the same way: they start a routine only while this is true, which
    /// happens when the MUSIC preference is not 1.
    /// </summary>
    public bool MusicMuted = false;
    /// <summary>
    /// Every Play overload assigns this mixer group to the pooled source it uses.
    /// </summary>
    public AudioMixerGroup _audioMixer;
    public static AudioManager instance;

    // Use this for initialization
    void Start ()
    {
        // Only the first manager builds its pool and becomes the persistent instance. A duplicate
        // that arrives with a new scene is destroyed, so a second pool is never created.
        if (instance == null )
        {
            GenerateStartingSources();
            RefreshAudioOptions();

            instance = this;

            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void RefreshAudioOptions()
    {
        if (PlayerPrefs.HasKey("FX"))
        {
            // Example: FX = 1 gives Muted = false, so Play returns null. FX = 0 gives Muted =
            // true, so Play goes ahead.
            Muted = PlayerPrefs.GetInt("FX") == 1 ? false : true;
        }
        else
        {
            // A missing key is written as 0 so later reads find it, and the flag takes the same
            // value that a stored 0 would give.
            PlayerPrefs.SetInt("FX", 0);
            Muted = true;
        }

        if (PlayerPrefs.HasKey("MUSIC"))
        {
            MusicMuted = PlayerPrefs.GetInt("MUSIC") == 1 ? false : true;
        }
        else
        {
            PlayerPrefs.SetInt("MUSIC", 0);
            MusicMuted = true;
        }
    }

    #endregion

    #region CyclicSources

    public int StartSize = 3;
    /// <summary>
    /// Holds idle sources waiting for reuse. Every source is a component on this GameObject and is
    /// never removed, so the pool grows only when demand outpaces recycling.
    /// </summary>
    private Queue<AudioSource> Sources = new Queue<AudioSource>();

    private void GenerateStartingSources()
    {
        for (int i = 0; i < StartSize; i++)
        {
            GenerateSourceOnQueue();
        }
    }

    private void GenerateSourceOnQueue()
    {
        Sources.Enqueue(gameObject.AddComponent<AudioSource>());
    }

    public void RecycleSource(AudioSource ToRecycle)
    {
        if (ToRecycle != null)
        {
            // Resetting pitch here matters because the third Play overload randomizes pitch and
            // the other two overloads never set it.
            ToRecycle.Stop();
            ToRecycle.pitch = 1f;

            Sources.Enqueue(ToRecycle);
        }
    }

    /// <summary>
    /// Never returns empty-handed: when the queue is drained, a new AudioSource is added and
    /// dequeued at once, so the pool grows by one for each overflow.
    /// </summary>
    private AudioSource GetSource()
    {
        if (Sources.Count > 0)
        {
            return Sources.Dequeue();
        }
        else
        {
            GenerateSourceOnQueue();
            return Sources.Dequeue();
        }
    }

    /// <summary>
    /// With no caller, the source is recycled after the clip's length in seconds, and a looped
    /// source is left out of the queue. With a caller, the coroutine checks once per physics step
    /// until that GameObject is destroyed (Unity's null comparison turns true), then recycles the
    /// source even if it loops.
    /// </summary>
    private IEnumerator ResetSource(AudioSource pSource, GameObject caller = null)
    {
        if (caller == null)
        {
            if (pSource.clip != null)
            {
                yield return new WaitForSeconds(pSource.clip.length);
            }

            if (!pSource.loop)
            {
                RecycleSource(pSource);
            }
        }
        else
        {
            while (caller != null)
            {
                yield return new WaitForFixedUpdate();
            }

            RecycleSource(pSource);
        }
    }
    #endregion

    #region Routines

    private IEnumerator PlayAfterTime(AudioClip clip, float delay)
    {
        yield return new WaitForSeconds(delay);

        Play(clip);
    }

    /// <summary>
    /// The delayed clip goes through the first Play overload, so it uses no loop and full volume.
    /// The mute check happens when the delay ends, not when the call is made.
    /// </summary>
    public void PlayOnDelay(AudioClip clip, float delay)
    {
        StartCoroutine(PlayAfterTime(clip, delay));
    }

    public AudioSource Play(AudioClip clip, bool Looped = false, GameObject caller = null)
    {
        if (!Muted)
        {
            return null;
        }

        AudioSource source = GetSource();

        if (source != null)
        {
            source.clip = clip;
            source.loop = Looped;
            source.outputAudioMixerGroup = _audioMixer;
            // Volume is forced to 1 because a recycled source keeps whatever volume an earlier
            // random-volume call left on it.
            source.volume = 1.0f;

            source.Play();
            if (caller != null)
            {
                StartCoroutine(ResetSource(source, caller));
            }
            else
            {
                StartCoroutine(ResetSource(source));
            }
        }
        else
        {
            Debug.LogError("Audiosource creation has reached its limit");
        }

        return source;
    }

    public AudioSource Play(AudioClip clip, float MinVolume, float MaxVolume, bool Looped = false, GameObject caller = null)
    {
        if (!Muted)
        {
            return null;
        }

        AudioSource source = GetSource();

        if (source != null)
        {
            source.clip = clip;
            source.loop = Looped;            
            source.outputAudioMixerGroup = _audioMixer;
            // Float Random range includes both bounds, so equal bounds give an exact volume.
            source.volume = Random.RandomRange(MinVolume, MaxVolume);
            
            source.Play();
            if (caller != null)
            {
                StartCoroutine(ResetSource(source, caller));
            }
            else
            {
                StartCoroutine(ResetSource(source));
            }
        }
        else
        {
            Debug.LogError("Audiosource creation has reached its limit");
        }

        return source;
    }

    public AudioSource Play(AudioClip clip, float MinVolume, float MaxVolume, float MinPitch, float MaxPitch, bool Looped = false, GameObject caller = null)
    {
        if (!Muted)
        {
            return null;
        }

        AudioSource source = GetSource();

        if (source != null)
        {
            source.clip = clip;
            source.loop = Looped;
            source.outputAudioMixerGroup = _audioMixer;
            // Example: BFDManager passes 0.3 and 0.3 for volume and 1 and 1 for pitch, so it gets
            // exactly volume 0.3 and pitch 1.
            source.volume = Random.RandomRange(MinVolume, MaxVolume);
            // The random pitch stays on the source until RecycleSource resets it to 1.
            source.pitch = Random.RandomRange(MinPitch, MaxPitch);

            source.Play();
            if (caller != null)
            {
                StartCoroutine(ResetSource(source, caller));
            }
            else
            {
                StartCoroutine(ResetSource(source));
            }
        }
        else
        {
            Debug.LogError("Audiosource creation has reached its limit");
        }

        return source;
    }

    #endregion

    #region Music
    public AudioSource MusicSource;
    /// <summary>
    /// Holds the running music coroutine. While it is non-null, PlayWithFade, PauseWithFade and
    /// same-clip PlayMusic calls do nothing, and the routines set it back to null when their fade
    /// finishes.
    /// </summary>
    private IEnumerator PlayRoutine = null;
    /// <summary>
    /// Volume saved by MuteMusic for RestoreMusicVolume to put back.
    /// </summary>
    private float MusicVolume;


    public void PlayMusic(AudioClip Clip)
    {
        // A request for a different clip cancels any running fade so the new clip always gets its
        // own routine. A request for the current clip defers to the routine already running.
        if (Clip != MusicSource.clip && PlayRoutine != null)
        {
            StopCoroutine(PlayRoutine);
            PlayRoutine = null;
        }

        if (PlayRoutine == null && MusicMuted)
        {
            PlayRoutine = PlayMusicRoutine(Clip);
            StartCoroutine(PlayRoutine);
        }
    }

    public void PlayWithFade()
    {
        if (PlayRoutine == null && MusicMuted)
        {
            PlayRoutine = PlayWithFadeRoutine();
            StartCoroutine(PlayRoutine);
        }
    }

    public void PauseWithFade()
    {
        if (PlayRoutine == null && MusicMuted)
        {
            PlayRoutine = PauseWithFadeRoutine();
            StartCoroutine(PlayRoutine);
        }
    }

    public void MuteMusic()
    {
        MusicVolume = MusicSource.volume;
        MusicSource.volume = 0;
    }

    public void RestoreMusicVolume()
    {
        // A saved 0 is treated as nothing to restore. This happens when MuteMusic was never
        // called, or was called while the volume was already 0.
        if (MusicVolume != 0)
        {
            MusicSource.volume = MusicVolume;
        }
    }

    public void PlayMusic()
    {
        MusicSource.Play();
    }

    public void StopMusic()
    {
        MusicSource.Stop();

        // Clearing the handle lets the next PlayMusic or fade call start a new routine.
        if (PlayRoutine != null)
        {
            StopCoroutine(PlayRoutine);
            PlayRoutine = null;
        }
    }

    public void PauseMusic()
    {
        MusicSource.Pause();
    }

    private IEnumerator FadeOut()
    {
        // Lowers volume by 0.1 per physics step. The loop ends because AudioSource clamps volume
        // at 0; starting from 0.3 it takes three steps.
        while (MusicSource.volume > 0)
        {
            MusicSource.volume -= 0.1f;
            yield return new WaitForFixedUpdate();
        }
    }

    private IEnumerator FadeIn()
    {
        // Raises volume in 0.1 steps up to a fixed 0.3, for example 0 → 0.1 → 0.2 → 0.3 over three
        // physics steps, whatever volume MuteMusic saved.
        while (MusicSource.volume < 0.3)
        {
            MusicSource.volume += 0.1f;
            yield return new WaitForFixedUpdate();
        }
    }

    private IEnumerator PlayWithFadeRoutine()
    {
        MusicSource.Play();

        // Waiting on the nested fade keeps PlayRoutine set until the fade completes, so other fade
        // requests are refused in the meantime.
        yield return StartCoroutine(FadeIn());

        PlayRoutine = null;
    }

    private IEnumerator PauseWithFadeRoutine()
    {
        yield return StartCoroutine(FadeOut());

        // Pausing rather than stopping lets PlayWithFade resume from the same position.
        MusicSource.Pause();

        PlayRoutine = null;
    }

    private IEnumerator PlayMusicRoutine(AudioClip Clip)
    {
        // A new clip fades the current one out, swaps, then fades in. The same clip, if stopped or
        // paused, is only restarted and faded in.
        if (Clip != MusicSource.clip)
        {
            yield return StartCoroutine(FadeOut());

            MusicSource.clip = Clip;
            MusicSource.Play();

            yield return StartCoroutine(FadeIn());
            PlayRoutine = null;
        }
        else if (!MusicSource.isPlaying)
        {
            MusicSource.Play();
            yield return StartCoroutine(FadeIn());
            PlayRoutine = null;
        }

    }
    #endregion
}
