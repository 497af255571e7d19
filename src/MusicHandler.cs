/*
 * Keeps one persistent handler that plays music through musicSource with timed fades, and records
 * the clip, pitch and volume picked for each accepted sound effect request. Each frame, Update
 * moves the music volume towards the target set by FadeMusicTo. It uses unscaled time so fades run
 * during pause, and it stops playback once a fade-out reaches its target.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicHandler : MonoBehaviour
{
    public static MusicHandler currentHandler;

    public AudioSource musicSource;
    public float musicVolume = 1f;
    public float soundVolume = 1f;
    [HideInInspector]
    public Settings settings;

    //what the last sound effect would have played with
    [HideInInspector]
    public AudioClip lastPlayedAudio;
    [HideInInspector]
    public float lastPlayedVolume;
    [HideInInspector]
    public float lastPlayedPitch;

    private float targetVolume;
    private float fadeSpeed;
    private bool stopAfterFade;
    private Dictionary<AudioClip, float> lastPlayTimes = new Dictionary<AudioClip, float>();

    /// <summary>
    /// The first handler becomes currentHandler and survives scene loads; any later copy destroys
    /// its own object, so static callers reach the first one.
    /// </summary>
    void Awake()
    {
        if (currentHandler != null)
        {
            Destroy(gameObject);
            return;
        }
        currentHandler = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // fadeSpeed is volume per second: fading 0 to 0.8 over 2 s moves 0.4 per second.
        // MoveTowards lands exactly on the target, which the equality check below relies on.
        musicSource.volume = Mathf.MoveTowards(musicSource.volume, targetVolume, fadeSpeed * Time.unscaledDeltaTime);
        if (stopAfterFade && musicSource.volume == targetVolume)
        {
            stopAfterFade = false;
            musicSource.Stop();
        }
    }

    //the profile's settings the handler plays by
    public void Connect(Settings _settings)
    {
        settings = _settings;
    }

    public void PlayMusic(AudioClip clip, float volume, bool loop, float fadeInTime)
    {
        musicSource.clip = clip;
        musicSource.loop = loop;
        musicSource.volume = 0f;
        musicSource.Play();
        // The clip starts silent, and the fade target scales the requested volume by musicVolume.
        FadeMusicTo(volume * musicVolume, fadeInTime, false);
    }

    public void FadeOutMusic(float fadeOutTime)
    {
        FadeMusicTo(0f, fadeOutTime, true);
    }

    private void FadeMusicTo(float volume, float time, bool stop)
    {
        targetVolume = volume;
        // A zero or negative time makes the speed float.MaxValue, so the next Update jumps
        // straight to the target.
        fadeSpeed = time > 0f ? Mathf.Abs(volume - musicSource.volume) / time : float.MaxValue;
        stopAfterFade = stop;
    }

    public void PlayAudio(AudioClip clip, float minPitch = 1f, float maxPitch = 1f, float volume = 1f, bool stackable = false, bool loop = false, bool ignorePause = false, bool ignoreVolumeSettings = false, float minInterval = 0f)
    {
        if (clip == null)
        {
            return;
        }
        float lastPlayTime;
        // Only stackable clips are throttled: a repeat within minInterval real-time seconds is
        // dropped. With the default interval of 0, nothing is dropped.
        if (stackable && lastPlayTimes.TryGetValue(clip, out lastPlayTime) && Time.realtimeSinceStartup - lastPlayTime < minInterval)
        {
            return;
        }
        lastPlayTimes[clip] = Time.realtimeSinceStartup;
        lastPlayedAudio = clip;
        lastPlayedPitch = Random.Range(minPitch, maxPitch);
        lastPlayedVolume = ignoreVolumeSettings ? volume : volume * soundVolume;
    }

    public void PlayRandomizedAudio(AudioClip[] clips, float minPitch = 1f, float maxPitch = 1f, float volume = 1f)
    {
        // Picks a clip uniformly, since the int Random.Range excludes clips.Length; an empty array
        // has no valid index.
        PlayAudio(clips[Random.Range(0, clips.Length)], minPitch, maxPitch, volume);
    }
}
