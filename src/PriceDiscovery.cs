/*
 * Records which towns (by island id) and which price indexes per resource key the player has seen,
 * and turns an item's actual price index into a perceived one based on that knowledge. Discover
 * merges a trade post into the two shared collections, and GetPerceivedPriceIndex reads them. Save
 * writes the town count and ids, then the price count and key/PriceInfo pairs. Load reads the same
 * order and appends to the existing collections, so it expects a freshly constructed instance.
 */
using System;
using System.Collections.Generic;
using System.IO;

// Keep track of gold ratio between Avg market cost of item in town as well as current transactions
public class PriceDiscovery {
    // ids of towns the player has already visited
    public List<int> discoveredTowns;
    // Key is the resource key, value holds the price indexes discovered so far
    public Dictionary<string, PriceInfo> discoveredPrices;

    public PriceDiscovery() {
        discoveredTowns = new List<int>();
        discoveredPrices = new Dictionary<string, PriceInfo>();
    }

    // returns whether a new town was discovered as part of the operation
    public bool Discover (TradePostTileStruct tradePost) {
        // The result is true only the first time this island id is seen; the price records are
        // merged either way.
        bool discoveredTown = false;
        if (!discoveredTowns.Contains(tradePost.islandId)) {
            discoveredTowns.Add(tradePost.islandId);
            discoveredTown = true;
        }
        foreach (TradePostTileStruct.ItemSaleRecord rec in tradePost.tradeableItems) {
            if (!discoveredPrices.ContainsKey(rec.key)) {
                discoveredPrices.Add(rec.key, new PriceInfo());
            }
            // Duplicates are skipped and the list is re-sorted ascending after each add, so
            // IndexOf in GetPerceivedPriceIndex gives the rank of an index among those discovered.
            if (!discoveredPrices[rec.key].discoveredIndexes.Contains(rec.priceIndex)) {
                discoveredPrices[rec.key].discoveredIndexes.Add(rec.priceIndex);
                discoveredPrices[rec.key].discoveredIndexes.Sort((a, b) => {
                    return a.CompareTo(b);
                });
            }
        }

        return discoveredTown;
    }

    public int GetPerceivedPriceIndex (string key, int actualIndex) {
        if (!discoveredPrices.ContainsKey(key)) {
            // For a key with nothing discovered, the middle ratio index is returned; for example,
            // with 5 ratios this is 5 / 2 = 2.
            return TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length / 2;
        }

        PriceInfo info = discoveredPrices[key];

        // Once every possible index has been discovered, the perceived index is the real one.
        if (info.discoveredIndexes.Count == TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length) {
            return actualIndex;
        }

        // The rank among discovered indexes is shifted to the top of the range. For example, with
        // 5 ratios and discovered [1, 3], actual 3 gives 5 - 2 + 1 = 4 and actual 1 gives 3. An
        // undiscovered actual index makes IndexOf return -1.
        return TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length - info.discoveredIndexes.Count + info.discoveredIndexes.IndexOf(actualIndex);
    }

    public void Load (BinaryReader reader, int saveVer) {
        // The read order must mirror Save: town ids first, then keyed price entries.
        int townCount = reader.ReadInt32();
        for (int i = 0 ; i < townCount ; i++) {
            discoveredTowns.Add(reader.ReadInt32());
        }

        int priceCount = reader.ReadInt32();
        for (int i = 0 ; i < priceCount ; i++) {
            string key = reader.ReadString();
            PriceInfo newInfo = new PriceInfo();
            newInfo.Load(reader, saveVer);
            discoveredPrices.Add(key, newInfo);
        }
    }

    public void Save (BinaryWriter writer) {
        writer.Write(discoveredTowns.Count);
        for (int i = 0 ; i < discoveredTowns.Count ; i++) {
            writer.Write(discoveredTowns[i]);
        }

        writer.Write(discoveredPrices.Count);
        foreach (KeyValuePair<string, PriceInfo> info in discoveredPrices) {
            writer.Write(info.Key);
            info.Value.Write(writer);
        }
    }

    /// <summary>
    /// Per-key list of distinct discovered indexes; Discover keeps it sorted, while Load restores
    /// the stored order without re-sorting.
    /// </summary>
    public class PriceInfo {
        // sorted list of discovered price indexes
        public List<int> discoveredIndexes;

        public PriceInfo () {
            discoveredIndexes = new List<int>();
        }

        public void Load (BinaryReader reader, int saveVer) {
            // The count prefix is the one written by Write.
            int undiscoveredCount = reader.ReadInt32();
            for (int i = 0 ; i < undiscoveredCount ; i++) {
                discoveredIndexes.Add(reader.ReadInt32());
            }
        }

        public void Write (BinaryWriter writer) {
            writer.Write(discoveredIndexes.Count);
            for (int i = 0 ; i < discoveredIndexes.Count ; i++) {
                writer.Write(discoveredIndexes[i]);
            }
        }
    }
}
