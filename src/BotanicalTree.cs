/*
 * Reveals a tree: it keeps the main sprite hidden from Awake, then Appear waits 0.75 seconds,
 * switches on the reveal animation and starts the AppearTree coroutine. That coroutine plays the
 * restoration sound and shows the main sprite partway through the animation. When the animation's
 * object goes inactive, it calls the completion callback after a further half second.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BotanicalTree : MonoBehaviour
{
    public BasicAnimation revealAnimation;
    public SpriteRenderer mainSr;
    public AudioClip restorationSound;

    private bool appeared;

    void Awake()
    {
        mainSr.enabled = false;
    }

    public void Appear(Util.VoidCallback onAppearDone)
    {
        Sequence s = DOTween.Sequence();
        // The delayed callback runs on the DOTween sequence, so Appear returns at once and the
        // caller learns of completion only through onAppearDone.
        s.AppendInterval(0.75f).OnComplete(() =>
        {
            revealAnimation.gameObject.SetActive(true);
            revealAnimation.enabled = true;
            StartCoroutine(AppearTree(onAppearDone));
        });
    }

    public IEnumerator AppearTree(Util.VoidCallback onAppearDone)
    {
        MusicHandler.currentHandler.PlayAudio(restorationSound, 1f, 1f, 1f, true, false, false, false);

        // The main sprite turns on once the animation reaches frame index 3, so the tree appears
        // under the reveal effect rather than before it starts.
        while (revealAnimation.GetIndex() < 3)
        {
            yield return null;
        }

        mainSr.enabled = true;

        // This waits for the reveal animation's GameObject to become inactive in the hierarchy;
        // the loop cannot end while that object stays active.
        while (revealAnimation.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        // A null callback skips the half-second tail, so nothing is scheduled.
        if (onAppearDone != null)
        {
            Sequence s = DOTween.Sequence();
            s.AppendInterval(0.5f).OnComplete(()=>
            {
                onAppearDone();
            });
        }
        
    }   
}
