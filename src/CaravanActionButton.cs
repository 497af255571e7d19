/*
 * Drives one row in the caravan's action list. Init stores the label, hint texts, the row's index
 * and three callbacks. Add, Select and Remove pass that index to the matching callback and do
 * nothing if it was not set. The Explain methods show an EffectDirector hint next to the add
 * button, the remove button or the row itself and record which one in hintMode. Each HideHint
 * method then closes a hint only when its own element opened the last one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CaravanActionButton : MonoBehaviour
{
    public TextMeshProUGUI actionName;
    /// <summary>
    /// Passed unchanged to the callbacks, so it must match this action's position in whatever list
    /// the owner keeps.
    /// </summary>
    public int index;
    private Util.VoidIndexedCallback onDelete;
    private Util.VoidIndexedCallback onAdd;
    private Util.VoidIndexedCallback onSelect;

    public Button addButton;
    public Button removeButton;
 
    string tip;
    string tipDesc;

    const int ADD_HINT_MODE = 0;
    const int REMOVE_HINT_MODE = 1;
    const int ACTION_HINT_MODE = 2;

    /// <summary>
    /// Holds -1 until the first Explain call, so no HideHint method acts before a hint has been
    /// shown here.
    /// </summary>
    public int hintMode = -1;

    public void Init(string _name, string _tip, string _tip_desc, int actionIdx, Util.VoidIndexedCallback _onDelete, Util.VoidIndexedCallback _onAdd, Util.VoidIndexedCallback _onSelect)
    {
        actionName.text = _name;
        tip = _tip;
        tipDesc = _tip_desc;
        index = actionIdx;
        onAdd = _onAdd;
        onDelete = _onDelete;
        onSelect = _onSelect;
    }

    public void ExplainAdd()
    {
        hintMode = ADD_HINT_MODE;
        // The new hint is moved under the button's fourth ancestor, so that chain of parents must
        // exist.
        EffectDirector.activeDirector.ShowHint(
                EffectDirector.activeDirector.errorHintPrefab, addButton.transform as RectTransform, addButton.transform.position, TranslationHandler.Translate("caravan_add_action"), TranslationHandler.Translate("caravan_add_action_tip"), true, new Vector2(1, 0), addButton.transform as RectTransform, new Vector2(-1, 0)
                ).transform.SetParent(addButton.transform.parent.parent.parent.parent);
    }

    public void HideHintAdd()
    {
        // 0 is the value of ADD_HINT_MODE.
        if(hintMode == 0)
        {
            EffectDirector.activeDirector.HideHint();
        }
    }

    public void HideHintRemove()
    {
        // 1 is the value of REMOVE_HINT_MODE.
        if (hintMode == 1)
        {
            EffectDirector.activeDirector.HideHint();
        }
    }

    public void ExplainRemove()
    {
        hintMode = REMOVE_HINT_MODE;

        EffectDirector.activeDirector.ShowHint(
                EffectDirector.activeDirector.errorHintPrefab, removeButton.transform as RectTransform, removeButton.transform.position, TranslationHandler.Translate("caravan_remove_action"), TranslationHandler.Translate("caravan_remove_action_tip"), true, new Vector2(1, 0), removeButton.transform as RectTransform, new Vector2(-1, 0)
                ).transform.SetParent(addButton.transform.parent.parent.parent.parent);
    }

    public void ExplainAction()
    {
        hintMode = ACTION_HINT_MODE;

        // The action hint uses the row's own tip and tipDesc from Init instead of fixed
        // translation keys.
        EffectDirector.activeDirector.ShowHint(
                EffectDirector.activeDirector.errorHintPrefab, gameObject.transform as RectTransform, gameObject.transform.position, tip, tipDesc, true, new Vector2(1, 0), gameObject.transform as RectTransform, new Vector2(-0.5f, 0)
                ).transform.SetParent(gameObject.transform.parent.parent.parent.parent);
    }

    public void HideHintAction()
    {
        if (hintMode == ACTION_HINT_MODE)
        {
            EffectDirector.activeDirector.HideHint();
        }
    }

    public void Add()
    {
        if(onAdd != null)
        {
            onAdd(index);
        }
    }

    public void Select()
    {
        if(onSelect != null)
        {
            onSelect(index);
        }
    }

    public void Remove()
    {
        if (onDelete != null)
        {
            onDelete(index);
        }
    }
}
