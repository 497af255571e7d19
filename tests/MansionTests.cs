/*
 * Checks the mansion island. It is bought through the mansion and refuels for free, its wall
 * designs are paid in gold and bricks, saved and reloaded, and its grounds are expanded by parts.
 * Mansion docks at the generated mansion island and returns its first tile.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static IslandMapStruct;

public class MansionTests : IslandTest
{
	// the generated map's mansion island (the player's unless said otherwise); the scene's tile catalogue starts with a 2×2 wall for 100 gold and 2 bricks
	private static MansionTileStruct Mansion(bool owned = true) => (MansionTileStruct)Dock(IslandType.Mansion, owned).tiles[0];

	[Fact]
	public void The_mansion_island_is_bought_through_the_mansion_and_then_refuels_the_ship_for_free()
	{
		MansionTileStruct mansion = Mansion(false);
		// 7500 on top of the starting 150. The purchase leaves 150, so the island costs 7500.
		Session.resources.ChangeMoneyBy(7500);
		Ship.currentFuel = 1;
		Open();
		Tap(mansion);
		Assert.Null(Option(T("build_mansion")));
		Choose(T("purchase_island"));
		Key("confirm");
		Assert.Equal(Ownership.ByPlayer, Island.ownership);
		Assert.Equal(150, Gold);

		Tap(mansion);
		// Refueling from 1 to full costs 0 gold.
		Choose(string.Format(T("action_refuel"), 0));
		Assert.Equal(Ship.maxFuel, Ship.currentFuel);
		Assert.Equal(150, Gold);
	}

	[Fact]
	public void A_mansion_design_is_placed_paid_for_and_found_again_by_the_next_run()
	{
		MansionTileStruct mansion = Mansion();
		Open();
		Tap(mansion);
		Choose(T("build_mansion"));
		// Opens the design view.
		Key("confirm", "confirm");
		MansionDisplay display = Scene.islandRenderer.islandList[0].GetComponent<MansionDisplay>();
		// The first catalogue tile costs 100 gold.
		Assert.Equal(100, display.mansionCosts["gold"].amount);

		// Tries to place without bricks, and nothing is placed.
		Key("cancel", "cancel", "confirm");
		Assert.Empty(mansion.layerTiles[0]);
		Stow("res_brick", 2);
		Key("cancel", "confirm");
		// 150 - 100 = 50 gold, and both bricks are used.
		Assert.Equal(50, Gold);
		Assert.Equal(0, Cargo("res_brick"));
		Assert.Single(mansion.layerTiles[0]);

		Profile.getInstance().Save(true);
		Load("MainMenuScene");
		NewProfile().SetSession(0);
		mansion = (MansionTileStruct)Island.tiles[0];
		// The layer stores the wall as the hash of its key, m_wall.
		Assert.Equal(UnlockableSkill.GetHashCode("m_wall"), mansion.layerTiles[0].Values.Single());
		Open();
		display = Scene.islandRenderer.islandList[0].GetComponent<MansionDisplay>();
		// Exactly one renderer in the structure draws a sprite whose texture is 4 pixels wide.
		Assert.Single(display.structureContainer.GetComponentsInChildren<SpriteRenderer>(true), r => r.sprite != null && r.sprite.texture.width == 4);
	}

	[Fact]
	public void Expanding_the_mansion_grounds_costs_5000_gold_per_part_bought()
	{
		MansionTileStruct mansion = Mansion();
		Open();
		Tap(mansion);
		Choose(T("expand_mansion"));
		Assert.Equal(T("cant_afford_mansion_expansion"), Toast);
		Session.resources.ChangeMoneyBy(15000);
		Tap(mansion);
		Choose(T("expand_mansion"));
		// With 15150 gold one press buys three parts at 5000 each. That leaves 150 and brings
		// partsBought to 4.
		Assert.Equal(4, mansion.partsBought);
		Assert.Equal(150, Gold);
		Assert.Equal(20, mansion.inventory.storageCapacity);
		// The display width is 28 plus 32 per part: 28 + 4 × 32 = 156.
		Assert.Equal(28 + 4 * 32, Scene.islandRenderer.islandList[0].GetComponent<MansionDisplay>().GetWidth());
	}
}
