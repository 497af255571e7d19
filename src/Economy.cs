/*
 * Keeps two pieces of market state that are saved and loaded together. One is the player's average
 * purchase price per item key; the other is a bazaar supply count per key, which sets a demand
 * multiplier. The static helpers update a caller-supplied price table when items are bought or
 * removed. GetDemandRatio turns a key's share of total supply into one of four bands,
 * IncreaseSupply raises a key's supply, and DriveDemandUp decays raised supplies back toward
 * BASE_DEMAND.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Economy
{
    public class AveragePricingTableEntry
    {
        public int amount;
        public float averagePrice;

        public AveragePricingTableEntry(int _amnt, float _avgPrice)
        {
            amount = _amnt;
            averagePrice = _avgPrice;
        }
    }

    public Dictionary<string, AveragePricingTableEntry> averagePricingTablePlayer;
    public Dictionary<string, int> bazaarSupply;

    public Economy()
    {
        averagePricingTablePlayer = new Dictionary<string, AveragePricingTableEntry>();
        bazaarSupply = new Dictionary<string, int>();
    }

    /// <summary>
    /// Reads the layout Save writes. First comes a count, then key, amount and average price for
    /// each entry, then a count and key/supply pairs. A duplicate key in the data makes
    /// Dictionary.Add throw.
    /// </summary>
    public Economy(BinaryReader reader, int loadedSaveVer)
    {
        averagePricingTablePlayer = new Dictionary<string, AveragePricingTableEntry>();
        int dictCount = reader.ReadInt32();
        for (int i = 0; i < dictCount; i++)
        {
            string key = reader.ReadString();
            int avgPriceAmount = reader.ReadInt32();
            float avgPricePrice = reader.ReadSingle();

            averagePricingTablePlayer.Add(key, new AveragePricingTableEntry(avgPriceAmount, avgPricePrice));
        }

        dictCount = reader.ReadInt32();
        bazaarSupply = new Dictionary<string, int>();
        for (int i = 0; i < dictCount; i++)
        {
            bazaarSupply.Add(reader.ReadString(), reader.ReadInt32());
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(averagePricingTablePlayer.Count);
        foreach(KeyValuePair<string, AveragePricingTableEntry> kvp in averagePricingTablePlayer)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value.amount);
            writer.Write(kvp.Value.averagePrice);
        }

        writer.Write(bazaarSupply.Count);
        foreach(KeyValuePair<string, int> kvp in bazaarSupply)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value);
        }
    }

    public static void AddPurchasedItem(Dictionary<string, AveragePricingTableEntry> priceDictionary, string key, int amount, int totalCostTotalNewTransaction)
    {
        if(priceDictionary.ContainsKey(key))
        {
            int newCount = priceDictionary[key].amount + amount;
            float oldValue = priceDictionary[key].amount * priceDictionary[key].averagePrice;

            priceDictionary[key].amount = newCount;
            // Example: 10 held at 5.0 (value 50), then 5 more bought for 40 in total, gives a
            // count of 15 and an average of (40 + 50) / 15 = 6.0.
            priceDictionary[key].averagePrice = (totalCostTotalNewTransaction + oldValue) / newCount;
        } else
        {
            // For a new key with amount 0, the float division yields infinity, or NaN when the
            // cost is also 0.
            priceDictionary.Add(key, new AveragePricingTableEntry(amount, ((float)totalCostTotalNewTransaction) / amount));
        }
    }

    public static void ReduceItemAmount(Dictionary<string, AveragePricingTableEntry> priceDictionary, string key, int amount)
    {
        if (priceDictionary.ContainsKey(key))
        {
            // Reducing leaves the average price unchanged. Once the amount reaches zero or below,
            // the entry is dropped, so the next purchase starts a fresh average.
            priceDictionary[key].amount -= amount;
            if(priceDictionary[key].amount <= 0)
            {
                priceDictionary.Remove(key);
            }
        }
    }

    public static AveragePricingTableEntry GetAveragePurchasePrice(Dictionary<string, AveragePricingTableEntry> priceDictionary, string key)
    {
        if(priceDictionary.ContainsKey(key))
        {
            // Returns the stored entry object itself, so changes made by the caller alter the
            // table.
            return priceDictionary[key];
        } else
        {
            return null;
        }
    }

    /// <summary>
    /// BASE_DEMAND is both the starting supply for every key and the floor that DriveDemandUp
    /// decays back to.
    /// </summary>
    const int BASE_DEMAND = 5;
    public const float MAX_DEMAND_VALUE = 1.33f;
    const float DEMAND_DECAY = 0.15f;

    public void PopulateDemand(ResourceLoader resources)
    {
        foreach (KeyValuePair<string, ResourceLoader.Resource> kvp in resources.resourceDictionary)
        {
            // Add throws for a key that is already present, so this suits an Economy whose
            // bazaarSupply has none of these keys yet.
            bazaarSupply.Add(kvp.Key, BASE_DEMAND);
        }
    }

    public float GetDemandRatio(string key)
    {
        int totalSupply = 0;
        float supplyRatio;

        foreach (KeyValuePair<string, int> kvp in bazaarSupply)
        {
            totalSupply += kvp.Value;
        }

        if (!bazaarSupply.ContainsKey(key))
            bazaarSupply.Add(key, BASE_DEMAND);

        // The total is summed before a missing key is added, so that key's own supply isn't
        // counted on its first lookup. Example: 20 keys at 5 (total 100) give 0.05 and
        // MAX_DEMAND_VALUE; one key raised to 15 (total 110) gives about 0.136 and 1.00. An empty
        // table divides by zero, giving infinity, which lands in the 0.33 band.
        supplyRatio = (float)bazaarSupply[key] / totalSupply;

        if(supplyRatio >= 0.25f)
        {
            return 0.33f;
        } else if (supplyRatio >= 0.15f)
        {
            return 0.66f;
        } else if (supplyRatio >= 0.08f)
        {
            return 1.00f;
        } else
        {
            return MAX_DEMAND_VALUE;
        }
    }

    public void IncreaseSupply(string key, int amount)
    {
        // A missing key starts from BASE_DEMAND before the amount is added.
        if (!bazaarSupply.ContainsKey(key))
            bazaarSupply[key] = BASE_DEMAND;

        bazaarSupply[key] += amount;
    }

    public void DriveDemandUp()
    {
        for (int i = 0; i < bazaarSupply.Count; i++)
        {
            int value = bazaarSupply.ElementAt(i).Value;
            if (value > BASE_DEMAND)
            {
                // Each raised supply loses 15% rounded, at least 1, and is clamped at BASE_DEMAND.
                // Examples: 40 becomes 34, 7 becomes 6 and 6 becomes 5.
                int decayAmnt = (Mathf.Max(1, Mathf.RoundToInt(value * DEMAND_DECAY)));
                bazaarSupply[bazaarSupply.ElementAt(i).Key] -= decayAmnt;
                if (bazaarSupply[bazaarSupply.ElementAt(i).Key] < BASE_DEMAND)
                {
                    bazaarSupply[bazaarSupply.ElementAt(i).Key] = BASE_DEMAND;
                }
            }
        }
    }

}
