using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class FadeUtil
{
    //fades the background image of a menu overlay from startAlpha to targetAlpha
    public static void FadeOutBg(GameObject background, float time, float targetAlpha, float startAlpha, TweenCallback onComplete = null)
    {
        Image image = background.GetComponent<Image>();
        image.DOKill();
        image.color = new Color(image.color.r, image.color.g, image.color.b, startAlpha);
        image.DOFade(targetAlpha, time).SetUpdate(true).OnComplete(onComplete);
    }
}
