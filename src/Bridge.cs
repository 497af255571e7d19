/*
 * Clears the bridge sprite at once and enables its build animation after the given delay in
 * seconds.
 */
using DG.Tweening;
using UnityEngine;

public class Bridge : MonoBehaviour
{
    public BasicAnimation buildAnimation;
    public SpriteRenderer sr;

    public void GradualAppear(float delay)
    {
        sr.sprite = null;
        Sequence s = DOTween.Sequence();
        s.AppendInterval(delay).OnComplete(()=>
        {
            buildAnimation.enabled = true;
        });
    }
}
