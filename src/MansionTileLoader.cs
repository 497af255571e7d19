/*
 * Turns the serialized preloadtiles array into lookup tables of MansionTileImage, one dictionary
 * per mansion layer, keyed by a hash of the tile name. Start keeps the object alive across scene
 * loads and fills the tables. The remaining public methods edit preloadtiles in place. They fill
 * missing costs, clear costs whose first id is blank, retype small amounts as items, name empty
 * groups after their layer and insert an _alt tile after each stairs tile.
 */
using CommandTerminal;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MansionTileLoader : SingletonTemplate<MansionTileLoader>
{
    [Serializable]
    public class PredefinedTile
    {
        public string name;

        public Sprite icon;

        public MansionTileStruct.MansionLayer tileStage;

        public ResourceCostHint.ResourceCostRecord[] costs;

        public GameObject specialTilePrefab;

        public bool newLineAfter;

        public string requiredFlag = string.Empty;

        public bool leftSide = true;

        public string groupIdx = string.Empty;
    }

    public MansionTileLoader.PredefinedTile[] preloadtiles;

    public Dictionary<int, MansionTileImage> structTileImages = new Dictionary<int, MansionTileImage>();

    public Dictionary<int, MansionTileImage> structureDecorTileImages = new Dictionary<int, MansionTileImage>();

    public Dictionary<int, MansionTileImage> facadeTileImages = new Dictionary<int, MansionTileImage>();

    public Dictionary<int, MansionTileImage> columnTileImages = new Dictionary<int, MansionTileImage>();

    public Dictionary<int, MansionTileImage> groundDecorImages = new Dictionary<int, MansionTileImage>();

    /// <summary>
    /// The key comes from UnlockableSkill.GetHashCode of the name. An existing key is logged first
    /// and Add then throws for it, so a duplicate name ends the loading loop in Start.
    /// </summary>
    private void TryAdd(MansionTileImage tile, Dictionary<int, MansionTileImage> dict)
    {
        if (dict.ContainsKey(UnlockableSkill.GetHashCode(tile.name)))
        {
            Debug.LogError("Key exists: " + tile.name);
        }
        dict.Add(UnlockableSkill.GetHashCode(tile.name), tile);
    }

    private void Start()
    {
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        GetComponent<Terminal>().enabled = false;
        Dictionary<int, MansionTileImage> dict = null;
        MansionTileLoader.PredefinedTile[] tiles = this.preloadtiles;
        for (int i = 0; i < tiles.Length; i++)
        {
            MansionTileLoader.PredefinedTile predefinedTile = tiles[i];
            // The layer picks the target dictionary, so a FACADE_COLUMNS tile goes into
            // columnTileImages.
            switch (predefinedTile.tileStage)
            {
                case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
                    dict = this.structTileImages;
                    break;
                case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
                    dict = this.structureDecorTileImages;
                    break;
                case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
                    dict = this.facadeTileImages;
                    break;
                case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
                    dict = this.columnTileImages;
                    break;
                case MansionTileStruct.MansionLayer.GROUND_DECOR:
                    dict = this.groundDecorImages;
                    break;
            }
            // Copies the PredefinedTile fields, with specialTilePrefab becoming alternativePrefab
            // and newLineAfter becoming newline.
            TryAdd(new MansionTileImage(predefinedTile.name, predefinedTile.icon, predefinedTile.costs, predefinedTile.specialTilePrefab,
                       predefinedTile.leftSide, predefinedTile.newLineAfter, predefinedTile.groupIdx, predefinedTile.requiredFlag), dict);
        }
    }

    public void AssignDefaultValues()
    {
        MansionTileLoader.PredefinedTile[] tiles = this.preloadtiles;
        for (int i = 0; i < tiles.Length; i++)
        {
            MansionTileLoader.PredefinedTile predefinedTile = tiles[i];
            Debug.Log("Going through preload tile " + predefinedTile.name + " stage ?" + predefinedTile.tileStage);
            Debug.Log("Costs ?" + (predefinedTile.costs == null ? 0 : predefinedTile.costs.Length));
            // Null or empty costs become a single record of 1 res_brick item, and tiles that
            // already have costs are left alone.
            if (predefinedTile.costs == null || predefinedTile.costs.Length == 0)
            {
                predefinedTile.costs = new ResourceCostHint.ResourceCostRecord[]
                {
                    new ResourceCostHint.ResourceCostRecord(1, ResourceCostHint.ResourceCostRecord.resType.item, "res_brick")
                };
                Debug.Log("Assigned default value to " + predefinedTile.name);
            }
        }
    }

    public void ClearBadValues()
    {
        MansionTileLoader.PredefinedTile[] tiles = this.preloadtiles;
        for (int i = 0; i < tiles.Length; i++)
        {
            MansionTileLoader.PredefinedTile predefinedTile = tiles[i];

            if (predefinedTile.costs != null )
            {
                if (predefinedTile.costs.Length != 0)
                {
                    // Only the first record is checked. A null or whitespace id replaces the whole
                    // array with an empty one, which drops any later records too.
                    if (predefinedTile.costs[0].id == null || predefinedTile.costs[0].id.Trim() == String.Empty)
                    {
                        predefinedTile.costs = new ResourceCostHint.ResourceCostRecord[]
                        {
                        };
                        Debug.Log("Cleared error costs of " + predefinedTile.name);
                    }
                    else
                    {
                        Debug.Log("Skipping costs of " + predefinedTile.name + " resource " + predefinedTile.costs[0].id);
                    }
                }
            }
        }
    }

    public void ChangeResourcesToItems()
    {
        MansionTileLoader.PredefinedTile[] tiles = this.preloadtiles;
        for (int i = 0; i < tiles.Length; i++)
        {
            MansionTileLoader.PredefinedTile predefinedTile = tiles[i];
            
            if (predefinedTile.costs != null) 
            {
                if(predefinedTile.costs.Length != 0)
                {
                    for (int j = 0; j<predefinedTile.costs.Length; j++)
                    {
                        // Records under 100 are rebuilt as item records with the same amount and
                        // id. A 50 gold record stays at 50 but becomes an item, while 5000 keeps
                        // its type.
                        if (predefinedTile.costs[j].amount < 100)
                        {
                            predefinedTile.costs[j] = new ResourceCostHint.ResourceCostRecord(predefinedTile.costs[j].amount, ResourceCostHint.ResourceCostRecord.resType.item, predefinedTile.costs[j].id);
                        }
                    }
                }
            }

        }
    }

    public void AssignDefaultGroups()
    {
        int tileCount = this.preloadtiles.Length;
        for (int i = 0; i < tileCount; i++)
        {
            // A blank or whitespace group is replaced by coldwild_ plus the lowercased layer name,
            // so STRUCTURE_FACADE gives coldwild_structure_facade.
            if (this.preloadtiles[i].groupIdx.Trim() == string.Empty)
            {
                this.preloadtiles[i].groupIdx = "coldwild_" + this.preloadtiles[i].tileStage.ToString().ToLower();
            }
        }
    }

    public void ExpandTiles()
    {
        // tileCount is read before any insertion, so the loop covers that many positions of the
        // growing array.
        int tileCount = this.preloadtiles.Length;
        for (int i = 0; i < tileCount; i++)
        {
            if (this.preloadtiles[i].name.Contains("f_stairs_left_") || this.preloadtiles[i].name.Contains("f_stairs_right_"))
            {
                // Names containing alt are skipped, which also skips the tiles this loop inserts.
                if (!preloadtiles[i].name.Contains("alt"))
                {
                    // Grows the array by one and shifts the entries after i up by one. For
                    // example, [f_stairs_left_1, B] at i=0 becomes [f_stairs_left_1,
                    // f_stairs_left_1_alt, B], and at i=1 the new tile contains alt and is
                    // skipped.
                    Array.Resize<MansionTileLoader.PredefinedTile>(ref this.preloadtiles, this.preloadtiles.Length + 1);
                    for (int j = preloadtiles.Length - 1; j > i + 1; j--)
                    {
                        preloadtiles[j] = preloadtiles[j - 1];
                    }
                    // The inserted tile keeps the class defaults: leftSide true, an empty flag and
                    // group, and null costs and icon.
                    preloadtiles[(i + 1)] = new MansionTileLoader.PredefinedTile();
                    preloadtiles[(i + 1)].name = preloadtiles[i].name + "_alt";
                }
            }
        }
    }
}
