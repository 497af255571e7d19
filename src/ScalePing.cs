using UnityEngine;
using DG.Tweening;

//briefly scales the object up and back, e.g. when something arrives at it
public class ScalePing : MonoBehaviour
{
    public void Ping(float time, float scale)
    {
        DOTween.Complete(transform);
        Vector3 baseScale = transform.localScale;
        DOTween.Sequence()
            .Append(transform.DOScale(baseScale * scale, time / 2f))
            .Append(transform.DOScale(baseScale, time / 2f))
            .SetTarget(transform);
    }
}
