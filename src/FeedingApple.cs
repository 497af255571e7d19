using UnityEngine;
using DG.Tweening;

//a reward that flies from where it was created to its target, plays its clip on arrival and goes back to the pool
public class FeedingApple : MonoBehaviour
{
    public AudioClip rewardClip;

    public void Init(Vector3 target, float flyTime)
    {
        transform.DOMove(target, flyTime).OnComplete(() =>
        {
            MusicHandler.currentHandler.PlayAudio(rewardClip, 0.95f, 1.05f, 0.5f, true);
            ColdwildPoolManager.Return(gameObject);
        });
    }
}
