/*
 * Defines what must be true before a given building can be placed on the current island, and what
 * it and its upgrades cost. POSSIBLE_BUILDINGS holds one BuildingRequirements per building key.
 * Check compares an entry with the active session's island, flags and existing tiles and reports
 * the first unmet condition as a CheckResult. getUpgradeCost scales the entry's base costs by
 * level and discount. BuildingProcessor.FormatTitle reads the same table's maxLevel to decide
 * whether a title shows a level.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


public class BuildingRequirements  {

	public const string LUMBERMILL_QUEST_FLAG = "lumbermill_unlocked";

	// Institute new static class style from the start
	public readonly List<IslandMapStruct.IslandType> requiredIslandTypes;
	/// <summary>
	/// Any one of these buildings satisfies Check; a list containing string.Empty means no building
	/// is required.
	/// </summary>
	public readonly List<string> requiredBuildings;
	/// <summary>
	/// string.Empty means no flag is needed; otherwise the session's flagList must contain this
	/// value.
	/// </summary>
	public readonly string required_flag;
	public readonly string building_key;

	/// <summary>
	/// When true, Check fails with ALREADY_PRESENT if the island already has a tile whose key
	/// equals building_key.
	/// </summary>
	public readonly bool unique;
    /// <summary>
    /// Base amounts paid at level 0; getUpgradeCost multiplies them for higher levels.
    /// </summary>
    public readonly ResourceCostHint.ResourceCostRecord[] costs;
	/// <summary>
	/// The only field that is not readonly. FormatTitle shows maxLevel + 1 as the level count, and
	/// a value of 0 (fuel depot) or 1 (water tower) gives no level suffix.
	/// </summary>
	public int maxLevel;
    
	

	/// <summary>
	/// Wraps the single island type and required building in one-element lists, so IslandType.None
	/// or string.Empty passed here become the "any island" and "no building" markers that Check
	/// looks for.
	/// </summary>
	public BuildingRequirements(string _building_key, IslandMapStruct.IslandType _requiredIslandType, string _required_building, string _required_flag, bool _unique, ResourceCostHint.ResourceCostRecord[] _costs,int _maxLevel)
	{
		this.unique = _unique;
		this.building_key = _building_key;
		this.required_flag = _required_flag;

		this.requiredBuildings = new List<string> ();
		this.requiredBuildings.Add (_required_building);

		this.requiredIslandTypes = new List<IslandMapStruct.IslandType>();
		this.requiredIslandTypes.Add (_requiredIslandType);

        this.costs = _costs;

		this.maxLevel = _maxLevel;
	}

	/// <summary>
	/// Keeps the given lists themselves, not copies. Check treats them as parallel: the building at
	/// index i is the one named in the failure message for the island type at index i.
	/// </summary>
	public BuildingRequirements(string _building_key, List<IslandMapStruct.IslandType> _requiredIslandType, List<string> _required_building, string _required_flag, bool _unique, ResourceCostHint.ResourceCostRecord[] _costs, int _maxLevel)
	{

		this.unique = _unique;
		this.building_key = _building_key;
		this.required_flag = _required_flag;

		this.requiredBuildings = _required_building;
		this.requiredIslandTypes = _requiredIslandType;

		this.costs = _costs;

		this.maxLevel = _maxLevel;
	}

	/// <summary>
	/// Builds a new array the same length as costs, so the table's base records are left unchanged.
	/// </summary>
	public ResourceCostHint.ResourceCostRecord[] getUpgradeCost(int level, float discount){
		// Re-use the existing system

		ResourceCostHint.ResourceCostRecord[] recs = new ResourceCostHint.ResourceCostRecord[this.costs.Length];
		for (int i = 0; i < recs.Length; i++) {
			// Each amount becomes (int)(amount * (level + 1) * (1 - discount)), truncated toward
			// zero, keeping rType and id. Example: storage's 50 gold at level 2 with discount 0.5
			// gives 50 * 3 * 0.5 = 75, and its 2 wood at level 0 with discount 0.25 gives 1.5,
			// truncated to 1. A discount of 1 makes every amount 0.
			recs [i] = new ResourceCostHint.ResourceCostRecord ((int)(this.costs [i].amount * (level + 1) * (1.0f-discount)), this.costs [i].rType, this.costs[i].id);
		}
		return recs;
	} 

	// Use the encapsulated struct style for check results
	public struct CheckResult{
		/// <summary>
		/// After OK, listed in the order Check tests them; only the first failure found is
		/// reported.
		/// </summary>
		public enum reasonType{
			OK,
			WRONG_ISLAND_TYPE,
			REQUIRED_BUILDING_MISSING,
			QUEST_FLAG_MISSING,
			ALREADY_PRESENT
		}

		public reasonType reason;
		/// <summary>
		/// Set only for REQUIRED_BUILDING_MISSING, where it holds the missing building's key; for
		/// every other reason it stays null.
		/// </summary>
		public string message; // Carry the translation key for any reason that might happen
	}
	// Place any extra requirements that might be - money, quests items etc.
	public BuildingRequirements.CheckResult Check(Profile p){
		// The island is looked up by the session's islandId in the current map.
		IslandMapStruct island = p.activeSession.currentMap.islands[p.activeSession.islandId];

		CheckResult res = new CheckResult ();
		res.reason = CheckResult.reasonType.OK;
		// IslandType.None in the list accepts any island; otherwise the island's own type must be
		// listed.
		if (!requiredIslandTypes.Contains (IslandMapStruct.IslandType.None) && !requiredIslandTypes.Contains (island.islandType)) {
			// Island is wrong type
			res.reason = CheckResult.reasonType.WRONG_ISLAND_TYPE;
		}
		// Each later test runs only while the reason is still OK, so the earliest failing
		// condition wins.
		if (res.reason == CheckResult.reasonType.OK && required_flag != string.Empty && !p.activeSession.flagList.Contains (required_flag)) {
			// Quest flag not unlocked yet
			res.reason = CheckResult.reasonType.QUEST_FLAG_MISSING;
		}
		// Non-unique entries such as the oven, forge and lumbermill skip this test.
		if (res.reason == CheckResult.reasonType.OK && unique && island.HasTile (building_key)) {
			// Islandt already has this building
			res.reason = CheckResult.reasonType.ALREADY_PRESENT;
		}
		// A list containing string.Empty, as for storage or the fuel depot, skips the building
		// test entirely.
		if (res.reason == CheckResult.reasonType.OK && !requiredBuildings.Contains(string.Empty)) {
			// If all islands have the same requirement, no problem
			// if not, we have to determine if required building is present, and set message to the appropriate one

			// Set a default, or a random one, to a fail condition, then find a real reason
			bool anyPass = false;
			// One present building is enough, and the loop stops at the first match.
			for (int i = 0; i < requiredBuildings.Count; i++) {
				if (island.HasTile (requiredBuildings [i])) {
					anyPass = true;
					break;
				}
			}

			if (!anyPass) {
				res.reason = CheckResult.reasonType.REQUIRED_BUILDING_MISSING;
				// Names the required building paired with the island's type. Example: the water
				// tower on a Tea island without any of its buildings finds Tea at index 1 and
				// reports coldwild_tea_gatherer. If the type is absent (possible only when the
				// list held None) or the index is beyond the building list, the first required
				// building is named.
				int index = requiredIslandTypes.IndexOf(island.islandType);
				if (index > -1 && index < requiredBuildings.Count) {
					res.message = requiredBuildings [index];
				} else {
					res.message = requiredBuildings [0];
				}
			}
		}

		// A result of OK means every test passed; message is then null.
		return res;
	}

    /// <summary>
    /// Keyed by building key, which must match each entry's building_key for the unique test to
    /// look for the right tiles. The water tower is the only entry built from lists: it needs a
    /// wheat farm, tea gatherer, spice gatherer or apple garden and accepts only Wheat, Tea, Spices
    /// or Apples islands. Storage needs nothing and reaches maxLevel 6; most other entries need
    /// storage and stop at 4. The fuel depot and caravan office need quest flags, and the caravan
    /// office also needs a fuel depot.
    /// </summary>
    public static readonly Dictionary<string,BuildingRequirements> POSSIBLE_BUILDINGS = new Dictionary<string, BuildingRequirements> () {
		{ "coldwild_storage", new BuildingRequirements(
                "coldwild_storage",
                IslandMapStruct.IslandType.None,
                string.Empty,
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(50,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(2,ResourceCostHint.ResourceCostRecord.resType.item,"res_wood")
				}, 6)
		},
		{ "coldwild_lumberjack", new BuildingRequirements(
                "coldwild_lumberjack",
                IslandMapStruct.IslandType.Forest,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_wood"),
					new ResourceCostHint.ResourceCostRecord(2,ResourceCostHint.ResourceCostRecord.resType.item,"res_stone")
				}, 4)
		},
		{ "coldwild_sand_digging", new BuildingRequirements(
                "coldwild_sand_digging",
                IslandMapStruct.IslandType.Sand,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(200,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(3,ResourceCostHint.ResourceCostRecord.resType.item,"res_wood"),
					new ResourceCostHint.ResourceCostRecord(3,ResourceCostHint.ResourceCostRecord.resType.item,"res_stone")
				}, 4)
		},
		{ "coldwild_stone_quarry", new BuildingRequirements(
                "coldwild_stone_quarry",
                IslandMapStruct.IslandType.StoneMine,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(75,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(3,ResourceCostHint.ResourceCostRecord.resType.item,"res_wood")
				}, 4)
		},
		{ "coldwild_apple_garden", new BuildingRequirements(
                "coldwild_apple_garden",
                IslandMapStruct.IslandType.Apples,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(150,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_wood")
				}, 4)
		},
		{ "coldwild_gem_quarry", new BuildingRequirements(
                "coldwild_gem_quarry",
                IslandMapStruct.IslandType.GemMine,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(1000,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_brick"),
					new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_iron")
				}, 4)
		},
		{ "coldwild_iron_quarry", new BuildingRequirements(
                "coldwild_iron_quarry",
                IslandMapStruct.IslandType.IronMine,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(350,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(3,ResourceCostHint.ResourceCostRecord.resType.item,"res_brick"),
					new ResourceCostHint.ResourceCostRecord(3,ResourceCostHint.ResourceCostRecord.resType.item,"res_lumber")
				}, 4)
		},
		{ "coldwild_lumbermill", new BuildingRequirements(
                "coldwild_lumbermill",
                IslandMapStruct.IslandType.Forest,
                "coldwild_lumberjack",
				// Since we dont have support for quest flags, just depend on having built the lumberjack
                string.Empty,
                false,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(10,ResourceCostHint.ResourceCostRecord.resType.item,"res_wood"),
					new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_stone")
				}, 4)
		},
		{ "coldwild_oven", new BuildingRequirements(
                "coldwild_oven",
                IslandMapStruct.IslandType.None,
                "coldwild_storage",
                string.Empty,
                false,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(15,ResourceCostHint.ResourceCostRecord.resType.item,"res_wood"),
					new ResourceCostHint.ResourceCostRecord(15,ResourceCostHint.ResourceCostRecord.resType.item,"res_stone")
				},  4)
		},
		{ "coldwild_forge", new BuildingRequirements(
                "coldwild_forge",
                IslandMapStruct.IslandType.None,
                "coldwild_storage",
                string.Empty,
                false,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_brick"),
					new ResourceCostHint.ResourceCostRecord(3,ResourceCostHint.ResourceCostRecord.resType.item,"res_iron")
				},  4)
		},
		{ "coldwild_fueldepot", new BuildingRequirements(
                "coldwild_fueldepot",
                IslandMapStruct.IslandType.None,
                string.Empty,
                "HR", // Quest flag required
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(350,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(2,ResourceCostHint.ResourceCostRecord.resType.item,"res_iron_ingot"),
					new ResourceCostHint.ResourceCostRecord(2,ResourceCostHint.ResourceCostRecord.resType.item,"res_battery")
				}, 0)
		},
		{ "coldwild_tool_workshop", new BuildingRequirements(
                "coldwild_tool_workshop",
                IslandMapStruct.IslandType.None,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(10,ResourceCostHint.ResourceCostRecord.resType.item,"res_brick"),
					new ResourceCostHint.ResourceCostRecord(20,ResourceCostHint.ResourceCostRecord.resType.item,"res_lumber"),
					new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_iron_ingot")
				}, 4)
		},
		{ "coldwild_alchemist", new BuildingRequirements(
                "coldwild_alchemist",
                IslandMapStruct.IslandType.None,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(16,ResourceCostHint.ResourceCostRecord.resType.item,"res_glass"),
					new ResourceCostHint.ResourceCostRecord(8,ResourceCostHint.ResourceCostRecord.resType.item,"res_brick"),
					new ResourceCostHint.ResourceCostRecord(8,ResourceCostHint.ResourceCostRecord.resType.item,"res_lumber")
				}, 4)
		},
		{ "coldwild_caravan_office", new BuildingRequirements(
                "coldwild_caravan_office",
                IslandMapStruct.IslandType.None,
                "coldwild_fueldepot",
                "LR", // Quest Flag Required
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(2000,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(20,ResourceCostHint.ResourceCostRecord.resType.item,"res_brick"),
					new ResourceCostHint.ResourceCostRecord(20,ResourceCostHint.ResourceCostRecord.resType.item,"res_lumber")
				},2)
		},
		{ "coldwild_wheat_farm", new BuildingRequirements(
                "coldwild_wheat_farm",
                IslandMapStruct.IslandType.Wheat,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(300,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_wood"),
					new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_stone")
				}, 4)
		},
		{ "coldwild_windmill",new BuildingRequirements(
                "coldwild_windmill",
                IslandMapStruct.IslandType.None,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(250,ResourceCostHint.ResourceCostRecord.resType.resource,"gold"),
					new ResourceCostHint.ResourceCostRecord(10,ResourceCostHint.ResourceCostRecord.resType.item,"res_lumber"),
					new ResourceCostHint.ResourceCostRecord(10,ResourceCostHint.ResourceCostRecord.resType.item,"res_brick")
				}, 4)
		},
		{ "coldwild_tea_gatherer", new BuildingRequirements(
                "coldwild_tea_gatherer",
                IslandMapStruct.IslandType.Tea,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(10,ResourceCostHint.ResourceCostRecord.resType.item,"res_sand"),
					new ResourceCostHint.ResourceCostRecord(4,ResourceCostHint.ResourceCostRecord.resType.item,"res_brick")
				}, 4)
		},
		{ "coldwild_spice_gatherer", new BuildingRequirements(
                "coldwild_spice_gatherer",
                IslandMapStruct.IslandType.Spices,
                "coldwild_storage",
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(10,ResourceCostHint.ResourceCostRecord.resType.item,"res_sand"),
					new ResourceCostHint.ResourceCostRecord(4,ResourceCostHint.ResourceCostRecord.resType.item,"res_brick")
				}, 4)
		},
        {"coldwild_watertower", new BuildingRequirements(
                "coldwild_watertower",
                new List<IslandMapStruct.IslandType>(){IslandMapStruct.IslandType.Wheat, IslandMapStruct.IslandType.Tea, IslandMapStruct.IslandType.Spices, IslandMapStruct.IslandType.Apples },
                new List<string>(){"coldwild_wheat_farm", "coldwild_tea_gatherer", "coldwild_spice_gatherer","coldwild_apple_garden"},
                string.Empty,
                true,
				new ResourceCostHint.ResourceCostRecord []{
					new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber"),
					new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_brick")
				}, 1)
        }
    };
}
