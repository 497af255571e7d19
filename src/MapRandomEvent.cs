/*
 * A map event that fades in, briefly enlarges its collider to test for overlaps, and then reacts
 * to the ship entering or leaving its area. OnEnable fades the icon in over 4 to 6.5 seconds,
 * scales the collider by sizeIncreaseForInitialCheck and sets resizeFrameDelay to 3. Update counts
 * that down and restores baseSize. During that window, contact with anything other than the ship
 * calls removalRequest and ship contact is ignored. Afterwards, ship entry enables the event.
 * While it is enabled and the window's interact button is visible, player 0's confirm press and
 * release call InteractStart and InteractStop, which subclasses override.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Rewired;

public class MapRandomEvent : MonoBehaviour
{
    public Image icon;
    public BoxCollider2D collider;
    /// <summary>
    /// The collider size before enlargement, restored when the check window ends.
    /// </summary>
    private Vector2 baseSize;

    public float sizeIncreaseForInitialCheck = 1.0f;

    protected bool finished = false;
    private Player inputHandler;

    public enum RandomEventType
    {
        Storm,
        Scrap,
        Passenger,
        Wind,
        ResourceCrate,
        /// <summary>
        /// Amount is a count, not a real type. The integer Random.Range excludes its upper bound,
        /// so generateRandomEventIndex returns one of the five types above it.
        /// </summary>
        Amount
    }

    public RandomEventType eventType;

    public delegate void EventInteraction(MapRandomEvent mapEvent);

    public EventInteraction removalRequest;

    protected MapWindow window;

    protected bool eventEnabled = true;

    /// <summary>
    /// Update calls left in the enlarged-collider check; 0 means normal behaviour.
    /// </summary>
    private int resizeFrameDelay = 0;

    public RandomEventType generateRandomEventIndex()
    {
        return (RandomEventType)Random.Range(0, (int)RandomEventType.Amount);
    }

    protected virtual void Update()
    {
        // Starting from 3, the first Update lowers the value to 2, the second to 1, and the third
        // resets it to 0 and restores the collider.
        if(resizeFrameDelay == 1)
        {
            resizeFrameDelay = 0;
            collider.size = baseSize;
        }
        else if(resizeFrameDelay > 0)
        {
            resizeFrameDelay -= 1;
        }

        if (eventEnabled)
        {
            if (window.eventInteractButton.gameObject.activeInHierarchy)
            {
                if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
                {
                    InteractStart();
                }
                else if (inputHandler.GetButtonUp(PlayerInputAxes.GetConfirmButtonName(0)))
                {
                    InteractStop();
                }
            }
        }
    }

    public void OnEnable()
    {
        // Finishing pending tweens first makes a re-enable start from alpha 0 rather than
        // mid-fade.
        icon.DOComplete(true);
        icon.color = new Color(1, 1, 1, 0);
        icon.DOFade(1, Random.Range(4.0f, 6.5f));
        inputHandler = ReInput.players.GetPlayer(0);
        finished = false;
        // The event stays inactive until the ship enters after the check window.
        eventEnabled = false;
        // baseSize is captured only when no check is running, so re-enabling mid-check does not
        // record the already enlarged size as the base.
        if(resizeFrameDelay < 1)
        {
            baseSize = collider.size;
            collider.size = collider.size * sizeIncreaseForInitialCheck;
        }
        resizeFrameDelay = 3;
    }

    public virtual void OnEventEnabled()
    {
        Debug.Log("Enabling event basic");
    }

    public virtual void OnEventDisabled()
    {

    }

    public void Init(MapWindow _window, RandomEventType _eventType, EventInteraction _removalRequest)
    {
        eventType = _eventType;
        removalRequest = _removalRequest;
        window = _window;
    }

    private void CheckEnter(string tag)
    {
        if(tag == "ship")
        {
            // Ship contact counts only after the check window and before the event is finished.
            if (resizeFrameDelay == 0 && !finished)
            {
                eventEnabled = true;
                icon.DOComplete(true);
                Debug.LogWarning("Enabling event " + name);
                OnEventEnabled();
            }
        }
        else
        {
            // A freshly enabled event touching anything other than the ship asks to be removed.
            // Once the window has passed, such contacts are ignored.
            if(resizeFrameDelay > 0)
            {
                removalRequest(this);
            }
        }
    }

    private void CheckExit(string tag)
    {
        if(tag == "ship")
        {
            // A ship exit during the check window is ignored, so OnEventDisabled runs only for
            // exits after it.
            if(resizeFrameDelay == 0)
            {
                eventEnabled = false;
                OnEventDisabled();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        CheckEnter(other.gameObject.tag);
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        CheckEnter(collision.collider.gameObject.tag);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        CheckExit(collision.tag);
    }

    public void OnCollisionExit2D(Collision2D collision)
    {
        CheckExit(collision.collider.gameObject.tag);
    }

    public void OnSelect()
    {

    }

    public void OnDeselect()
    {

    }

    public virtual string GetInteractionName()
    {
        return "map_event";
    }

    public virtual void Dissolve()
    {

    }

    public virtual void Interact()
    {

    }

    public virtual void InteractStart()
    {

    }

    public virtual void InteractStop()
    {

    }

    public void Disappear()
    {
        // Fades out over 1.5 seconds and only then asks the owner to remove this event.
        DOTweenModuleUI.DOFade(icon, 0, 1.5f).OnComplete(delegate () { removalRequest(this); });
    }

    public void OnMouseDown()
    {
        // This is the component's enabled flag, not eventEnabled. Mouse-up calls InteractStop with
        // no check.
        if (enabled)
        {
            InteractStart();
        }
    }

    public void OnMouseUp()
    {
        InteractStop();
    }

    public void HideInteractionButton()
    {
        window.eventInteractButton.gameObject.SetActive(false);
    }
}
