/*
 * Keeps one on-screen loading indicator, reached through static Show and Hide calls. While active
 * it bobs above a base position captured on the first Show. A Show with limitedShowTime starts a
 * one-second minimum display. A Hide that arrives during that second is deferred: Update counts
 * the time down and then calls Hide again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoadingIndicator : MonoBehaviour
{
    public static LoadingIndicator instance;
    public GameObject loadingIcon;
    public TextMeshProUGUI loadingText;
    public Canvas parentCanvas; //Needed because we sometimes hide this while using global effects

    public bool unscaledTime = false;
    /// <summary>
    /// Set when Hide arrives before showTime has run out; Update clears it once the countdown ends.
    /// </summary>
    private bool shouldHide = false;
    private float showTime;

    private float[] SLIDE_TIMES = new float[] { 0.4f, 0.3f };

    bool posSet = false;
    /// <summary>
    /// Anchored position taken on the first Show; until then it is the zero vector, which Update
    /// bobs around.
    /// </summary>
    Vector2 basePos;

    public BasicAnimation targetAnim;
    int slideIndex = 0;

    public static void Show(string text = "", bool limitedShowTime = false)
    {
        if (instance != null)
        {
            if (!instance.posSet)
            {
                instance.posSet = true;
                // Captured only once, so later position changes made by the bobbing in Update are
                // not taken as the new base.
                instance.basePos = ((RectTransform)instance.transform).anchoredPosition;
            }

            instance.parentCanvas.enabled = false;
            instance.loadingIcon.gameObject.SetActive(true);
            instance.loadingText.gameObject.SetActive(true);

            if (text != string.Empty)
            {
                instance.loadingText.text = text;
            }
            else
            {
                instance.loadingText.text = string.Empty;
            }

            if (limitedShowTime)
            {
                // A Show without limitedShowTime leaves showTime as it was, so after a finished
                // countdown a later Hide acts at once.
                instance.showTime = 1f;
            }
            // Show always ends with the canvas enabled, so a canvas disabled elsewhere becomes
            // visible again.
            instance.parentCanvas.enabled = true;
        }
    }

    public static void Hide()
    {
        if (instance != null)
        {
            if (instance.showTime <= 0f)
            {
                instance.loadingIcon.gameObject.SetActive(false);
                instance.loadingText.gameObject.SetActive(false);
            }
            else
            {
                instance.shouldHide = true;
            }
        }
    }

    private void Awake()
    {
        // The first indicator to wake becomes the instance; any later copy destroys itself.
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            gameObject.SetActive(false); //Has to start inactive because we lazy-instantiate
        }
    }

    private void Update()
    {
        ((RectTransform)transform).anchoredPosition = basePos + 
                                                      new Vector2(0f, 
                                                                  100f * Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 1.25f)));

        if (shouldHide)
        {
            // unscaledTime chooses whether the minimum display time ignores timeScale.
            if (unscaledTime)
            {
                showTime -= Time.unscaledDeltaTime;
            }
            else
            {
                showTime -= Time.deltaTime;
            }

            if (showTime <= 0f)
            {
                shouldHide = false;
                // Runs with showTime at or below zero, so this call hides the icon and text
                // directly.
                LoadingIndicator.Hide();
            }
        }
    }
}
