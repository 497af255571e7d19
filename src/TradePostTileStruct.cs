using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A town's trade post. It deals in a few goods, each priced by how far the town lies from where the good comes from,
/// has a purse to buy with that refills on its weekly refresh day, taxes what the player sells to it
/// and grows with the money traded there.
/// </summary>
public class TradePostTileStruct : IslandTileStruct
{
    // Multipliers on a good's base price, from cheapest to dearest
    public static readonly float[] POSSIBLE_PRICE_RATIOS = { 0.5f, 0.75f, 1f, 1.25f, 1.5f };
    // Goods trade posts deal in: every resource but coal, scrap and paper (see QuestList.getTradeableItems)
    public static readonly string[] possible_resource_ids = {
        "res_wood", "res_stone", "res_sand", "res_iron", "res_gem", "res_apple", "res_wheat", "res_tea", "res_spices",
        "res_lumber", "res_brick", "res_glass", "res_iron_ingot", "res_flour", "res_bread", "res_apple_juice",
        "res_dyes", "res_gear", "res_medicine", "res_bottle", "res_battery", "res_golden_egg" };

    // Fewer than the stock's slots: goods sold to the post need room there
    public const int TRADED_GOODS_AMOUNT = 4;
    // Map tiles of distance from a good's origin per step up the price ratios
    public const float TILES_PER_PRICE_STEP = 2f;
    /// <summary>
    /// A refresh refills the purse to 500 × (level + 1). At level 2 that is 1500.
    /// </summary>
    public const int MONEY_PER_LEVEL = 500;
    /// <summary>
    /// Going from level L to L + 1 takes 2000 × (L + 1) of traded money.
    /// </summary>
    public const int LEVEL_UP_MONEY = 2000;
    /// <summary>
    /// Each discount level takes a quarter off the tax, so four levels remove it entirely.
    /// </summary>
    public const float TAX_DISCOUNT_PER_LEVEL = 0.25f;

    /// <summary>
    /// A good traded here, with its index into POSSIBLE_PRICE_RATIOS.
    /// </summary>
    public class ItemSaleRecord
    {
        public string key;
        public int priceIndex;
    }

    public ItemSaleRecord[] tradeableItems;
    // The goods in stock
    public ResourceContainer tileItems;
    // Day of the week (0..4) the purse and stock are refreshed
    public int refreshDay;
    /// <summary>
    /// The purse the post buys from the player with.
    /// </summary>
    public int moneyleft;
    // Percent taken from what the player sells
    public int incomeTax;
    // Tax reductions granted at this trade post
    public int discountLevel;
    // Money traded here towards the next level
    public int tradeMoneySpent;
    public bool abandoned;

    public TradePostTileStruct() { }

    public TradePostTileStruct(string _buildingType, int _buildingLevel, int _islandId, ResourceContainer _tileItems, int _refreshDay,
        Dictionary<string, Vector2> resourceOrigins, int x, int y, int _biome, bool isCapital, bool _abandoned)
        : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        tileItems = _tileItems;
        refreshDay = _refreshDay;
        biome = _biome;
        abandoned = _abandoned;
        // The tax is 5, 10, 15 or 20 percent, because the upper bound 5 is excluded.
        incomeTax = Random.Range(1, 5) * 5;

        List<string> goods = new List<string>(possible_resource_ids);
        Util.ShuffleList(ref goods);
        // The first four shuffled goods are kept. This needs possible_resource_ids to hold at
        // least TRADED_GOODS_AMOUNT entries.
        goods.RemoveRange(TRADED_GOODS_AMOUNT, goods.Count - TRADED_GOODS_AMOUNT);
        // The starting town sells wood cheaply: the tutorial has it bought here and sold in another town
        if (isCapital && !goods.Contains("res_wood"))
            goods[0] = "res_wood";

        tradeableItems = new ItemSaleRecord[goods.Count];
        for (int i = 0; i < goods.Count; i++)
        {
            tradeableItems[i] = new ItemSaleRecord();
            tradeableItems[i].key = goods[i];
            if (isCapital && goods[i] == "res_wood")
                tradeableItems[i].priceIndex = 0;
            else
                tradeableItems[i].priceIndex = Mathf.Clamp(Mathf.FloorToInt(Vector2.Distance(resourceOrigins[goods[i]], new Vector2(x, y)) / TILES_PER_PRICE_STEP), 0, POSSIBLE_PRICE_RATIOS.Length - 1);
        }
        // This must come after tradeableItems is built. Because moneyleft is still 0 here, the
        // purse starts at exactly the level's allowance, and the stock starts full with no price
        // drift.
        Refresh(false);
    }

    /// <summary>
    /// Returns -1 when the good isn't traded here.
    /// </summary>
    public int GetPriceIndex(string key)
    {
        for (int i = 0; i < tradeableItems.Length; i++)
        {
            if (tradeableItems[i].key == key)
                return tradeableItems[i].priceIndex;
        }
        return -1;
    }

    // 0 when the good isn't traded here
    public float GetPriceRatio(string key)
    {
        int index = GetPriceIndex(key);
        return index == -1 ? 0f : POSSIBLE_PRICE_RATIOS[index];
    }

    public int getPrice(string key)
    {
        // For example, a base price of 10 at ratio 1.25 gives 12.5, which RoundToInt rounds to the
        // even 12. Goods not traded here get 0.
        return Mathf.RoundToInt(ResourceLoader.activeLoader.resourceDictionary[key].basePriceBronzeCoins * GetPriceRatio(key));
    }

    public float getTaxRatio(GameSession session)
    {
        float optimization = session.captain.gameSkills.availableSkills[GameSkills.OPTIMIZATION_SKILL_ID].getPercentageBasedOnLevelEffects();
        // For example, a 20% tax with optimization 0.1 and one discount level gives 0.2 × 0.9 ×
        // 0.75 = 0.135. The Max keeps the ratio at 0 once the discount levels pass four.
        return incomeTax / 100f * (1f - optimization) * Mathf.Max(0f, 1f - discountLevel * TAX_DISCOUNT_PER_LEVEL);
    }

    public int GetMoneyToNextLevel()
    {
        return LEVEL_UP_MONEY * (buildingLevel + 1);
    }

    // Returns whether the trade post reached a new level
    public bool AddMoneySpent(int amount)
    {
        tradeMoneySpent += amount;
        // The surplus carries over, but a call raises at most one level. At level 0, adding 2500
        // gives level 1 with 500 left toward level 2.
        if (tradeMoneySpent < GetMoneyToNextLevel())
            return false;
        tradeMoneySpent -= GetMoneyToNextLevel();
        buildingLevel++;
        return true;
    }

    public override void NewDay(int dayNum)
    {
        if (dayNum == refreshDay)
            Refresh(!Profile.getInstance().activeSession.sessionSettings.stablePrices);
    }

    // Refills the purse to what the level allows and the stock to full stacks; unstable prices drift a step
    void Refresh(bool shiftPrices)
    {
        // The Max means a purse above the level's allowance is kept and never lowered.
        moneyleft = Mathf.Max(moneyleft, MONEY_PER_LEVEL * (buildingLevel + 1));
        foreach (ItemSaleRecord rec in tradeableItems)
        {
            if (shiftPrices)
                rec.priceIndex = Mathf.Clamp(rec.priceIndex + Random.Range(-1, 2), 0, POSSIBLE_PRICE_RATIOS.Length - 1);
            // The stock is topped up to one max stack of each good. Any surplus above that is left
            // as it is.
            int missing = ResourceLoader.GetMaxStackSize(rec.key) - tileItems.CountAmount(rec.key);
            if (missing > 0)
                tileItems.Add(rec.key, missing, ResourceLoader.GetMaxStackSize(rec.key));
        }
    }

    // The goods of a caravan purchase have already changed hands: only tell the map, add nothing to a storage
    public void ProduceResource(string key, int amount)
    {
        ProduceResource(key, amount, false);
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        tradeableItems = new ItemSaleRecord[reader.ReadInt32()];
        for (int i = 0; i < tradeableItems.Length; i++)
        {
            tradeableItems[i] = new ItemSaleRecord();
            tradeableItems[i].key = reader.ReadString();
            tradeableItems[i].priceIndex = reader.ReadInt32();
        }
        tileItems = new ResourceContainer(reader, saveVer);
        refreshDay = reader.ReadInt32();
        moneyleft = reader.ReadInt32();
        incomeTax = reader.ReadInt32();
        discountLevel = reader.ReadInt32();
        tradeMoneySpent = reader.ReadInt32();
        // Saves made before FULL_RELEASE don't hold this flag. The read order must match Save.
        if (saveVer < Profile.Version.FULL_RELEASE)
        {
            abandoned = false;
        }
        else
        {
            abandoned = reader.ReadBoolean();
        }
    }

    /// <summary>
    /// The field order must match Load.
    /// </summary>
    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(tradeableItems.Length);
        for (int i = 0; i < tradeableItems.Length; i++)
        {
            writer.Write(tradeableItems[i].key);
            writer.Write(tradeableItems[i].priceIndex);
        }
        tileItems.Save(writer);
        writer.Write(refreshDay);
        writer.Write(moneyleft);
        writer.Write(incomeTax);
        writer.Write(discountLevel);
        writer.Write(tradeMoneySpent);
        writer.Write(abandoned);
    }
}
