/*
 * Drives the botanical garden's visuals on the map: one looping animation per upgrade level, a
 * highlighter animation played when a level is gained, a row of trees that grow one at a time, and
 * a scripted closing sequence. Refresh reads the tile's upgradeProgress to choose the level
 * animation. Bump starts the Upgrade coroutine, which calls Refresh partway through the
 * highlighter. Appear is a chain of nested tween callbacks, and each step starts only when the
 * previous tween or text has finished.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class BotanicalDisplay : MonoBehaviour
{
    public BasicAnimation[] levelAnimations;
    public BuildingInteractionIcon targetIcon;
    public BasicAnimation currentAnimation;
    public GameObject highlighter;
    public BasicAnimation[] highlighterAnimations;
    public BotanicalTree[] trees;
    public SpriteRenderer grietteSprite;
    public SpriteRenderer spriteCloud;
    public GraduallyFillingText finalText;

    public AudioClip restorationSound;

    /// <summary>
    /// Set by the latest Bump; Upgrade reads this field on every frame, so a later Bump changes
    /// what a running coroutine waits on.
    /// </summary>
    private BasicAnimation currentHighligherAnimation;

    private void Start()
    {
        Refresh();
    }

    private bool bumping;

    public void Bump(int newLevel)
    {
        targetIcon.gameObject.SetActive(false);

        // newLevel is 1-based, so level 2 uses highlighterAnimations[1]; if no highlighter exists
        // for the level, the icon stays hidden and nothing is refreshed.
        if (newLevel - 1 < highlighterAnimations.Length)
        {
            currentHighligherAnimation = highlighterAnimations[newLevel - 1];
            currentHighligherAnimation.gameObject.SetActive(true);
            highlighterAnimations[newLevel - 1].enabled = true;
            StartCoroutine(Upgrade());
        }
    }

    IEnumerator Upgrade()
    {
        MusicHandler.currentHandler.PlayAudio(restorationSound, 1f, 1f, 1f);

        // The level visual swaps once the highlighter reaches frame index 3, so the change happens
        // under the highlight rather than before it.
        while (currentHighligherAnimation.GetIndex() < 3)
        {
            yield return null;
        }

        Refresh();

        // Waits until the animation's enabled flag turns false before the highlighter is hidden
        // and the icon is restored.
        while (currentHighligherAnimation.enabled == true)
        {
            yield return null;
        }

        currentHighligherAnimation.gameObject.SetActive(false);
        targetIcon.gameObject.SetActive(true);
    }

    int treeIdx;

    /// <summary>
    /// Grows at most one tree per call, the one at treeIdx, and only when idx is past it. With
    /// three trees and treeIdx 2, GrowTree(3, cb) grows trees[2] and wraps treeIdx to 0. When it
    /// returns false, onAppearDone is not called.
    /// </summary>
    public bool GrowTree(int idx, Util.VoidCallback onAppearDone)
    {
        if (idx > treeIdx)
        {
            trees[treeIdx].Appear(onAppearDone);
            treeIdx++;
            treeIdx = treeIdx % trees.Length;
            return true;
        }
        else return false;
    }

    public void Refresh()
    {
        // upgradeProgress indexes levelAnimations directly, so it must stay below that array's
        // length.
        BotanicalGardenTileStruct t = targetIcon.islandTile as BotanicalGardenTileStruct;

        if (currentAnimation != null)
            currentAnimation.enabled = false;
        levelAnimations[t.upgradeProgress].enabled = true;
        currentAnimation = levelAnimations[t.upgradeProgress];
    }

    public void Appear(Util.VoidCallback onComplete)
    {
        grietteSprite.gameObject.SetActive(true);
        spriteCloud.gameObject.SetActive(false);

        // Setting alpha to 0 first makes the fade to white a fade-in.
        grietteSprite.color = new Color(1f, 1f, 1f, 0f);
        grietteSprite.DOColor(Color.white, 1.25f).OnComplete(()=>
        {
            // Pans the camera 90 units left over 1 second; the 1-second interval below waits for
            // the pan before the cloud shows.
            Camera.main.transform.DOLocalMoveX(Camera.main.transform.localPosition.x - 90f, 1f);
            DOTween.Sequence().AppendInterval(1f).AppendCallback(()=>
            {
                spriteCloud.gameObject.SetActive(true);
                spriteCloud.color = new Color(1f, 1f, 1f, 0f);
                spriteCloud.DOColor(Color.white, 1.25f).OnComplete(() =>
                {
                    // handle the cloud
                    finalText.gameObject.SetActive(true);
                    finalText.Init(TranslationHandler.Translate("griette_1"), false, ()=>
                    {
                        DOTween.Sequence().AppendInterval(1.5f).Append(finalText.messageOnSprite.DOFade(0f, 1.5f)).OnComplete(()=>
                        {
                            // Clearing the text and restoring its alpha lets the second line type
                            // into a visible, empty label.
                            finalText.messageOnSprite.text = string.Empty;
                            finalText.messageOnSprite.DOFade(1f, 0.25f);
                            finalText.Init(TranslationHandler.Translate("griette_2"), false, ()=>
                            {
                                MusicHandler.currentHandler.FadeOutMusic(1f);
                                // After 1.5 seconds the cloud fades over 1 second while the text
                                // fades over 0.5 seconds alongside it (Join); onComplete runs when
                                // the longer fade ends.
                                DOTween.Sequence().AppendInterval(1.5f).Append(spriteCloud.DOFade(0f, 1f)).Join(finalText.messageOnSprite.DOFade(0f, 0.5f)).OnComplete(() =>
                                { 
                                    onComplete(); 
                                });
                            }, 0.0625f);
                        });
                    }, 0.0625f);
                });
            });
        });
    }
}
