/*
 * Holds one mansion tile option: its sprite, costs, optional alternative prefab, required flag,
 * side, line break and sub-group, all copied from the constructor arguments.
 */
using UnityEngine;
using UnityEngine.UI;

public class MansionTileImage
{
    public Sprite tileSprite;

    public readonly ResourceCostHint.ResourceCostRecord[] costs;

    public string name;

    public GameObject alternativePrefab;

    public bool hasPrefab;

    public string requiredFlag = string.Empty;

    public bool isOnLeftSide;

    public bool newLine;
    public string subGroupIndex;

    public MansionTileImage(string _name, Sprite sprite, ResourceCostHint.ResourceCostRecord[] _costs, GameObject _alternativePrefab, bool isLeftSide, bool newline, string groupIdx, string _flag = "")
    {
        this.name = _name;
        this.tileSprite = sprite;
        this.costs = _costs;
        this.requiredFlag = _flag;
        this.alternativePrefab = _alternativePrefab;
        // hasPrefab is fixed at construction, so later changes to alternativePrefab don't update
        // it.
        this.hasPrefab = (this.alternativePrefab != null);
        this.isOnLeftSide = isLeftSide;
        this.subGroupIndex = groupIdx;
        this.newLine = newline;
    }
}
