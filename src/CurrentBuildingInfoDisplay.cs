/*
 * Slides a building title panel in to anchored y 0 when opened and out to y 80 when closed, over
 * 0.25 seconds each way.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class CurrentBuildingInfoDisplay : MonoBehaviour
{
    public RectTransform rt;

    public TextMeshProUGUI title;

    void Awake()
    {
        
    }

    public void Open(string _name)
    {
        // DOKill stops any running slide, so quick Open and Close calls don't tween the panel
        // against each other.
        rt.DOKill();
        rt.DOAnchorPosY(0, 0.25f).SetEase(Ease.InSine);
        title.text = _name;
    }

    public void Close()
    {
        rt.DOKill();
        rt.DOAnchorPosY(80, 0.25f).SetEase(Ease.OutSine);
    }
}
