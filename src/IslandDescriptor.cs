/*
 * A scrollable panel that lists description objects for an island and fades their graphics in and
 * out with tweens. Add parents a description under the content transform, tallies its height and
 * enlarges the content once the total passes the viewport height. Reset hides everything, sets the
 * name and building header, and fades the panel's graphics back in. HideAll either fades children
 * out, or finishes tweens and returns them to the pool. Update scrolls with the mouse wheel;
 * holding the R2 special button scrolls down continuously and wraps to the top after a short pause
 * at the bottom. totalHeight is shared: Add grows it and HideAll resets it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IslandDescriptor : MonoBehaviour
{

    const float FADE_TIME = 0.75f;

    public TextMeshProUGUI islandName;

    public GameObject buildingHeader;

    public GameObject resourceCostPrefab;

    public GameObject questDisplayPrefab;

    public RectTransform islandDescriptorTransform;

    public ScrollRect scrollableRect;

    public Rewired.Player inputHandler;

    private float baseHeight;
    /// <summary>
    /// Starting value of totalHeight, so the first description already counts this offset from the
    /// top.
    /// </summary>
    const float BASE_DISTANCE_FROM_TOP = 25;
    private float totalHeight;

    const float SCROLL_SPEED = 0.5f;

    /// <summary>
    /// Time spent at the bottom while gamepad scrolling, used to delay the wrap to the top.
    /// </summary>
    float permY;

    const float SCROLL_DELAY = 0.2f;

    void OnEnable()
    {
        // The viewport height is measured only while it is still below 1, which covers the unset
        // zero.
        if (baseHeight < 1)
        {
            baseHeight = (scrollableRect.transform as RectTransform).rect.height;
        }
        inputHandler = Rewired.ReInput.players.GetPlayer(0);
    }

    public void Add(GameObject description, bool instant)
    {
        // Pending tweens, such as a fade-out from a previous hide, are finished first so the alpha
        // read below is the settled one.
        DG.Tweening.DOTween.Complete(description, true);
        description.transform.SetParent(islandDescriptorTransform);
        description.transform.localScale = Vector2.one;
        totalHeight += ((RectTransform)description.transform).sizeDelta.y;
        Graphic[] imgComps = description.GetComponentsInChildren<Graphic>(true);
        foreach (Graphic img in imgComps)
        {
            img.DOComplete(true);
            img.enabled = true;
            // The target alpha is captured before zeroing, so the fade returns each graphic to its
            // own opacity.
            float baseA = img.color.a;
            if (!instant)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
                img.DOFade(baseA, FADE_TIME);
            }
        }
        if (totalHeight > baseHeight)
        {
            // The content height becomes the overflow past the viewport; a 525 total in a 400
            // viewport gives 125.
            islandDescriptorTransform.sizeDelta = new Vector2(islandDescriptorTransform.sizeDelta.x, totalHeight - (baseHeight));
        }
        // Every Add jumps the view back to the top.
        scrollableRect.normalizedPosition = new Vector2(0, 1);
    }

    public void ScrollDown(float amount = 0.1f)
    {
        // Clamped at 0, the bottom of the normalized range.
        scrollableRect.normalizedPosition = new Vector2(0, Mathf.Max(0, scrollableRect.normalizedPosition.y - amount));
    }

    public void ScrollUp(float amount = 0.1f)
    {
        scrollableRect.normalizedPosition = new Vector2(0, Mathf.Min(1, scrollableRect.normalizedPosition.y + amount));
    }

    public void Update()
    {
        if (Input.mouseScrollDelta.y > 0.05f)
        {
            // Wheel input is scaled by the sensitivity setting and frame time; deltas within 0.05
            // of zero are ignored.
            ScrollUp(Input.mouseScrollDelta.y * Profile.getInstance().settings.mouseScrollwheelSensitivity * Time.deltaTime);
        }
        else if (Input.mouseScrollDelta.y < -0.05f)
        {
            ScrollDown(Mathf.Abs(Input.mouseScrollDelta.y * Profile.getInstance().settings.mouseScrollwheelSensitivity * Time.deltaTime));
        }
        if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName()))
        {
            ScrollGamepad();
        }
    }

    public void ScrollGamepad()
    {
        // Moves down 0.5 of the range per second; once past the bottom, permY counts time and
        // after 0.2 s the view wraps to the top.
        float y = scrollableRect.normalizedPosition.y - SCROLL_SPEED * Time.deltaTime;
        if (y < 0)
        {
            permY += Time.deltaTime;
            if (permY > SCROLL_DELAY)
            {
                y = 1;
                permY = 0;
            }
        }
        else
        {
            permY = 0;
        }
        scrollableRect.normalizedPosition = new Vector2(0, y);
    }

    public void Reset(bool notvisited, string _name, bool instant)
    {
        // Instant hide returns the previous children to the pool before the panel is shown again.
        HideAll(true);
        scrollableRect.gameObject.SetActive(true);
        if (notvisited)
        {
            buildingHeader.gameObject.SetActive(false);
        }
        else
        {
            buildingHeader.gameObject.SetActive(true);
        }
        islandName.text = _name;
        Graphic[] imgComps = gameObject.GetComponentsInChildren<Graphic>();
        foreach (Graphic img in imgComps)
        {
            // The panel's own graphic is skipped; tooltip graphics are not re-enabled here, though
            // they still fade.
            if (img.gameObject != gameObject)
            {
                if (img.gameObject.GetComponent<ButtonPressTooltip>() == null)
                {
                    img.enabled = true;
                }
                img.DOComplete(true);
                if (!instant)
                {
                    float baseA = img.color.a;
                    img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
                    img.DOFade(baseA, FADE_TIME);
                }
            }
        }
    }

    public void HideAll(bool instant)
    {
        // Reset to the base offset so the next run of Add calls tallies from scratch.
        totalHeight = BASE_DISTANCE_FROM_TOP;
        if (instant)
        {
            DG.Tweening.DOTween.Complete(gameObject, true);
        }
        // Iterates backwards because the instant path unparents each child, which shifts the
        // indices of the rest.
        for (int i = islandDescriptorTransform.childCount - 1; i >= 0; i--)
        {
            Transform child = islandDescriptorTransform.GetChild(i);
            Graphic[] imgComps = child.gameObject.GetComponentsInChildren<Graphic>(true);
            foreach (Graphic img in imgComps)
            {
                if (img.gameObject != gameObject)
                {
                    img.DOComplete(true);
                    float baseA = img.color.a;
                    if (instant)
                    {
                        img.color = new Color(img.color.r, img.color.g, img.color.b, baseA);
                    }
                    else
                    {
                        // After fading out, the original alpha is restored while the graphic is
                        // disabled, so a reused object keeps its opacity.
                        img.DOFade(0, FADE_TIME).OnComplete(delegate
                        {
                            img.color = new Color(img.color.r, img.color.g, img.color.b, baseA);
                            img.enabled = false;
                        });
                    }
                }
            }
            if (instant)
            {
                // Unparented before returning to the pool so it no longer counts toward this
                // content's children.
                child.SetParent(null);
                ColdwildPoolManager.Return(child.gameObject);
                islandDescriptorTransform.sizeDelta = new Vector2(islandDescriptorTransform.sizeDelta.x, 0);
            }
        }

        // Graphics under the panel's first child are hidden as well; the instant path only
        // disables them and leaves their alpha unchanged.
        GameObject childComps = gameObject.transform.GetChild(0).gameObject;
        for (int i = 0; i < childComps.transform.childCount; i++)
        {
            Graphic[] imgComps = childComps.transform.GetChild(i).gameObject.GetComponentsInChildren<Graphic>(true);
            foreach (Graphic img in imgComps)
            {
                if (img.gameObject != gameObject)
                {
                    img.DOComplete(true);
                    float baseA = img.color.a;
                    if (instant)
                    {
                        img.enabled = false;
                    }
                    else
                    {
                        img.DOFade(0, FADE_TIME).OnComplete(delegate
                        {
                            img.color = new Color(img.color.r, img.color.g, img.color.b, baseA);
                            img.enabled = false;
                        });
                    }
                }
            }
        }
    }
}
