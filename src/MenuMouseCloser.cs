using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Requests a close when the overlay itself is clicked, or on any right-click.
/// </summary>
public class MenuMouseCloser : MonoBehaviour, IPointerClickHandler {
    public UnityEvent closeRequest;
    
    public void OnPointerClick(PointerEventData eventData) {
        // Clicks whose raycast hits a child element do not match gameObject, so only left-clicks
        // on the bare overlay count.
        if (eventData.pointerCurrentRaycast.gameObject == gameObject || eventData.button == PointerEventData.InputButton.Right) {
            if(closeRequest!=null)
            closeRequest.Invoke();
        }
        
    }
    
}
