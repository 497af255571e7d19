/*
 * Plays out a customer's purchase attempt after a delay. TriggerPurchase or TriggerCancel sets the
 * countdown and the outcome. Once attemptedpurchase has been set true elsewhere, Update counts
 * down. It then either spawns a yes effect and calls the purchase callback, or plays the fail
 * sound and spawns a no effect. OnEnable clears attemptedpurchase each time the object is enabled.
 */
using UnityEngine;

public class Customer : MonoBehaviour
{
    [HideInInspector]
    public bool attemptedpurchase;
    float attemptTime;

    bool successful;
    public delegate void OnPurchaseCallback();
    OnPurchaseCallback activeCallback;

    public void TriggerPurchase(float timeLeft, OnPurchaseCallback _onPurchaseCb)
    {
        activeCallback = _onPurchaseCb;
        attemptTime = timeLeft;
        successful = true;
    }
    /// <summary>
    /// Leaves activeCallback as it was, but the callback is never called because successful is
    /// false.
    /// </summary>
    public void TriggerCancel(float timeLeft)
    {
        attemptTime = timeLeft;
        successful = false;
    }

    private void OnEnable()
    {
        attemptedpurchase = false;
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The attemptTime > 0 guard makes the outcome fire once. After the countdown reaches 0,
        // nothing happens until a Trigger method sets a new time. Scaled deltaTime pauses the
        // countdown when time scale is 0.
        if (attemptedpurchase && attemptTime > 0f)
        {
            attemptTime -= Time.deltaTime;
            if(attemptTime <= 0)
            {
                if (successful)
                {
                    // Outcome effects appear 5 units above the customer.
                    ColdwildPoolManager.Create(EffectDirector.activeDirector.yesEffectPrefab, transform.position + new Vector3(0f, 5f));

                    if (activeCallback != null)
                        activeCallback();
                } else
                {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.failSound, 1f, 1f, 0.8f);
                    ColdwildPoolManager.Create(EffectDirector.activeDirector.noEffectPrefab, transform.position + new Vector3(0f, 5f));
                }
            }
        }
    }
}
