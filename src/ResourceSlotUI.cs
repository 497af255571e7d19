/*
 * Drives one inventory grid cell. Init shows an item's sprite and amount and stores its grid
 * coordinates and callbacks. InitBlank empties the cell, keeping only a hover callback. The press,
 * right-click and select handlers report the stored coordinates back through those callbacks.
 * SetMark shows or hides a marker image, and deselecting hides the effect hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceSlotUI : MonoBehaviour
{

    /// <summary>
    /// Receives the slot's grid coordinates, so one handler can serve every cell.
    /// </summary>
    public delegate void OnClick(int x,int y);

    public Image activeDisplay;
    public Image markImage;
    ResourceContainer.StoredItem item;
    public Text remainingItems;

    bool hideText;

    int indexX;
    int indexY;

    OnClick pressCallback;
    OnClick activeHoverCallback;
    OnClick rightClickCallback;

    public void Init(ResourceContainer.StoredItem _item,Sprite sprite,OnClick _activeCallback,OnClick _rightClickCallback, OnClick _hoverCallback, int _indexX,int _indexY, bool _hideText = false)
    {
        item = _item;
        hideText = _hideText;

        activeDisplay.gameObject.SetActive(true);

        activeDisplay.sprite = sprite;
        // With hideText, the amount label is left empty even though the item is set.
        if (hideText)
        {
            remainingItems.text = string.Empty;
        }
        else
        {
            remainingItems.text = item.amount.ToString();
        }


        indexX = _indexX;
        indexY = _indexY;
        pressCallback = _activeCallback;
        activeHoverCallback = _hoverCallback;
        rightClickCallback = _rightClickCallback;

        GetComponent<Button>().interactable = true;
    }
    /// <summary>
    /// Only the hover callback is replaced; press and right-click callbacks and the indices from an
    /// earlier Init stay set.
    /// </summary>
    public void InitBlank(OnClick _hoverCallback)
    {
        remainingItems.text = string.Empty;
        activeDisplay.gameObject.SetActive(false);
        markImage.gameObject.SetActive(false);
        activeHoverCallback = _hoverCallback;
        GetComponent<Button>().interactable = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// A slot without a callback ignores the input, because each handler checks for null before
    /// calling.
    /// </summary>
    public void OnPress()
    {
        if (pressCallback != null)
        {
            pressCallback(indexX, indexY);
        }
    }

    public void OnRightClick()
    {
        if(rightClickCallback != null)
        {
            rightClickCallback(indexX, indexY);
        }
    }

    public void OnSelected()
    {
        if (activeHoverCallback != null)
        {
            activeHoverCallback(indexX, indexY);
        }
    }

    public void SetMark(bool marked)
    {
        if (marked)
        {
            markImage.gameObject.SetActive(true);
        }
        else
        {
            markImage.gameObject.SetActive(false);
        }
    }

    public void OnDeselected()
    {
        EffectDirector.activeDirector.HideHint();
    }
}
