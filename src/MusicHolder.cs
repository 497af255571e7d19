/*
 * Holds the game's sound effect and soundtrack clips in one persistent object. It offers shortcuts
 * that pass the common button, placement and soundtrack clips to MusicHandler.currentHandler,
 * which must exist when they are called.
 */
using UnityEngine;

public class MusicHolder : MonoBehaviour
{
    public static MusicHolder instance;

    public AudioClip confirmSound;
    public AudioClip cancelSound;
    public AudioClip itemPlacedSound;
    public AudioClip successSound;
    public AudioClip failSound;
    public AudioClip gainSound;
    public AudioClip purchaseDoneSound;
    public AudioClip questDone;
    public AudioClip buildingBeingBuilt;
    public AudioClip buildingDoneBuilt;
    public AudioClip chargeUpSound;
    public AudioClip chargeUpParticleCollisionSound;
    public AudioClip coinParticleCollisionSound;
    public AudioClip grietteRestoredSound;
    public AudioClip handRestoredSound;
    public AudioClip lightningThunder;
    public AudioClip touristHmm;
    public AudioClip[] menuSlides;
    public AudioClip[] mapEventStorm;
    public AudioClip[] GENERIC_LOOPS;

    public AudioClip mainmenuSoundtrack;
    public AudioClip marketSoundtrack;
    public AudioClip giantSoundtrack;
    public AudioClip[] purchasableIslandSoundtracks;
    public AudioClip[] soundtracks;

    /// <summary>
    /// As with MusicHandler, the first instance is kept across scenes and later duplicates destroy
    /// themselves, so clips assigned on a duplicate are never used.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayButtonConfirm()
    {
        MusicHandler.currentHandler.PlayAudio(confirmSound);
    }

    public void PlayButtonCancel()
    {
        MusicHandler.currentHandler.PlayAudio(cancelSound);
    }

    public void PlayItemPlacedSound()
    {
        MusicHandler.currentHandler.PlayAudio(itemPlacedSound);
    }

    public void PlayRandomSoundtrack(float fadeInTime)
    {
        // Picks one soundtrack at random, with the upper bound excluded, and loops it at volume 1
        // after the given fade-in.
        MusicHandler.currentHandler.PlayMusic(soundtracks[Random.Range(0, soundtracks.Length)], 1f, true, fadeInTime);
    }
}
