/*
 * Shows a coloured full-screen overlay under the given UI parent and tweens its alpha. Fade wraps
 * a UnityEvent into the tween callback that FadeNormalCallback runs when the fade ends. The colour
 * set by SetColor applies to every later fade, and each call builds a new overlay.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

//fades a full-screen overlay in the given canvas; the overlay goes away with the canvas' scene
public class Fader : SingletonTemplate<Fader>
{
    private Color fadeColor = Color.black;

    public void SetColor(Color color)
    {
        fadeColor = color;
    }

    public void Fade(RectTransform parent, float from, float to, float time, bool triggerExpectedWebEvent, UnityEvent onComplete = null)
    {
        FadeNormalCallback(parent, from, to, time, triggerExpectedWebEvent, () =>
        {
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        });
    }

    public void FadeNormalCallback(RectTransform parent, float from, float to, float time, bool triggerExpectedWebEvent, TweenCallback callback)
    {
        Image overlay = new GameObject("FadeOverlay").AddComponent<Image>();
        RectTransform overlayRect = overlay.transform as RectTransform;
        overlayRect.SetParent(parent, false);
        // As the last sibling, the overlay draws above the parent's other children.
        overlayRect.SetAsLastSibling();
        // Anchors from 0 to 1 with a zero sizeDelta stretch the overlay over the whole parent
        // rect.
        overlayRect.anchorMin = Vector2.zero;
        overlayRect.anchorMax = Vector2.one;
        overlayRect.sizeDelta = Vector2.zero;
        overlay.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, from);
        // SetUpdate(true) keeps the fade running while timeScale pauses the game. Only a fade down
        // to 0 destroys the overlay; any other target leaves it covering the parent.
        overlay.DOFade(to, time).SetUpdate(true).OnComplete(() =>
        {
            if (to <= 0f)
            {
                Destroy(overlay.gameObject);
            }
            if (callback != null)
            {
                callback();
            }
        });
    }
}
