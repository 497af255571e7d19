/*
 * Holds the current ambient clips and volume for the single instance assigned on Awake.
 * FadeOutSounds starts a fade that Update carries out on unscaled time, so the fade continues
 * while the game is paused. When the volume reaches zero, the clips are cleared if stopping was
 * asked for. SetLooping and InitAmbient restore full volume and cancel any fade.
 */
using UnityEngine;

//keeps the island's ambient loops; the DictionaryHolder next to it knows the loops of each island type
public class AmbientPlayer : MonoBehaviour
{
    public static AmbientPlayer instance;

    public float fadeOutTime = 0.5f;

    [HideInInspector]
    public AudioClip loopingClip;
    [HideInInspector]
    public AudioClip[] ambientLoops;
    [HideInInspector]
    public float volume = 1f;

    private bool fadingOut;
    private bool stopAfterFade;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (fadingOut)
        {
            // The volume drops by 1/fadeOutTime per second; with 0.5, it goes from full to zero in
            // half a second.
            volume = Mathf.MoveTowards(volume, 0f, Time.unscaledDeltaTime / fadeOutTime);
            if (volume <= 0f)
            {
                fadingOut = false;
                if (stopAfterFade)
                {
                    loopingClip = null;
                    ambientLoops = null;
                }
            }
        }
    }

    public void SetLooping(AudioClip clip)
    {
        loopingClip = clip;
        volume = 1f;
        fadingOut = false;
    }

    public void InitAmbient(AudioClip[] loops)
    {
        ambientLoops = loops;
        volume = 1f;
        fadingOut = false;
    }

    public void FadeOutSounds(bool stopSounds = true)
    {
        fadingOut = true;
        stopAfterFade = stopSounds;
    }
}
