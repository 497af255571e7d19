/*
 * Stores a market tile's five per-day visitor levels: generated as a shuffled set, saved as five
 * ints after the base data, and turned into a visitor count for a given day.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarketTileStruct : IslandTileStruct{
    public const int PEOPLE_PER_INDEX = 10;
    public const int MAX_INDICATOR_VALUE = 5;


    public int[] peopleIndicator;
    public MarketTileStruct() { }
    public MarketTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId,0) {
        Init();
    }

    public override void Load(System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        // Reads exactly five ints after the base data, matching the order Save writes them in.
        peopleIndicator = new int[MAX_INDICATOR_VALUE];
        for(int i=0;i<MAX_INDICATOR_VALUE;i++) {
            peopleIndicator[i] = reader.ReadInt32();
        }
    }

    public override void Save(System.IO.BinaryWriter writer) {
        base.Save(writer);
        for(int i=0;i<MAX_INDICATOR_VALUE;i++) {
            writer.Write(peopleIndicator[i]);
        }
    }

    /// <summary>
    /// 1+i%5 for i from 0 to 4 yields 1 to 5 once each, so after shuffling the days hold a
    /// permutation of the five levels.
    /// </summary>
    public void Init() {
        peopleIndicator = new int[5];
        List<int> amounts = new List<int>();
        for(int i=0;i<peopleIndicator.Length;i++) {
            amounts.Add(1+i%5);
        }
        Util.ShuffleList(ref amounts);

        for(int i=0;i<peopleIndicator.Length;i++) {
            peopleIndicator[i] = amounts[i];
        }
    }

    /// <summary>
    /// day must be 0 to 4. The count is level × 10 minus 3, 4 or 5 (the maximum is exclusive); for
    /// example, level 2 gives 15 to 17.
    /// </summary>
    public int GetPeopleAmountAt(int day) {
        return peopleIndicator[day]*PEOPLE_PER_INDEX - UnityEngine.Random.Range(3,6);
    }

}
