/*
 * Drives sailing on the navigation map with simulated key presses to check two map events. A storm
 * slows the ship and yields batteries while wearing down an installed addon. Gather events repair
 * the most damaged module or hand out crate goods. Both tests start a fixed-seed game, put the
 * ship at map point 600,600, load the navigation scene and play frames until the event object
 * exists. Each then steers onto the event with SailTo before holding confirm.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapEventTests : GameTest
{
	/// <summary>
	/// Events and the ship image are placed by RectTransform anchored position, so every distance
	/// in these tests is in UI units.
	/// </summary>
	static Vector2 At(Component c) => (c.transform as RectTransform).anchoredPosition;

	/// <summary>Sails by the held direction keys, one axis after the other, until the ship is at the point.</summary>
	void SailTo(Vector2 target)
	{
		MapWindow map = SailingTests.Map;
		// At most eight rounds are run, and the loop stops once the ship is within 3 units. Each
		// round holds the keys for the number of frames the remaining gap needs, so a slowdown or
		// an overshoot gets corrected in the next round. Example: a step of 2 per frame and a gap
		// of 50 in x holds right for 25 frames.
		for (int i = 0; i < 8 && Vector2.Distance(At(map.shipImage), target) > 3; i++)
		{
			Vector2 d = target - At(map.shipImage);
			// Distance moved per frame at 60 frames a second. It is recomputed every round because
			// entering a storm changes speedFactor on the way.
			float step = Session.getPlayerShip().shipSpeed * map.speedFactor / 60f;
			// A gap smaller than one step is left alone, so no key is ever held for zero frames.
			if (Mathf.Abs(d.x) > step) Key((d.x > 0 ? "right " : "left ") + (int)(Mathf.Abs(d.x) / step));
			if (Mathf.Abs(d.y) > step) Key((d.y > 0 ? "up " : "down ") + (int)(Mathf.Abs(d.y) / step));
		}
	}

	[Fact]
	public void A_storm_spawned_near_the_ship_slows_it_and_held_confirm_gathers_a_battery_each_half_second_wearing_the_lightning_catcher_until_spent()
	{
		SailingTests.NewGame(53);
		ShipData ship = Session.getPlayerShip();
		ship.InstallAddon(0, ShipData.SHIP_ADDON.LIGHTNING_CATCHER);
		ship.mapPosition = new Vector2(600, 600);
		Load("NavigationScene");
		MapWindow map = SailingTests.Map;
		// Waits up to eight seconds of frames for the spawner. The next assertion checks that it
		// placed the storm 150 to 400 units from the ship.
		PlayUntil(() => Object.FindObjectOfType<StormEvent>() != null, 8 * 60);
		StormEvent storm = Object.FindObjectOfType<StormEvent>();
		Assert.InRange(Vector2.Distance(At(map.shipImage), At(storm)), 150, 400);

		SailTo(At(storm));
		// Inside the storm the ship moves at a quarter of its speed and the interact button is
		// shown.
		Assert.Equal(0.25f, map.speedFactor);
		Assert.True(map.eventInteractButton.gameObject.activeSelf);
		int batteries = ship.mainShipContainer.CountAmount("res_battery"), charge = storm.charge;
		// 32 frames of held confirm are just past half a second. That gathers exactly one battery,
		// uses one charge and takes one wear step off the full durability of the addon in slot 0.
		Key("confirm 32");
		Assert.Equal(batteries + 1, ship.mainShipContainer.CountAmount("res_battery"));
		Assert.Equal(1f - storm.module_wearoff_per_piece, ship.addonSlots[0].durability, 4);
		Assert.Equal(charge - 1, storm.charge);
		// Holding for the original charge times 30 frames outlasts all remaining charges. The
		// storm then deactivates, the button hides and the speed factor returns to 1.
		Key("confirm " + charge * 30);
		Assert.False(storm.gameObject.activeSelf);
		Assert.False(map.eventInteractButton.gameObject.activeSelf);
		Assert.Equal(1f, map.speedFactor);
	}

	[Fact]
	public void Scrap_repairs_the_most_damaged_module_and_crates_refuse_when_nothing_needs_repair_or_the_hold_is_full()
	{
		SailingTests.NewGame(71);
		ShipData ship = Session.getPlayerShip();
		// Slot 0 at half durability is the most damaged module, so the scrap must go to it and
		// leave slot 1 at 0.8.
		ship.addonSlots[0] = new ShipData.ShipAddonSlot(ShipData.SHIP_ADDON.AXES, 0.5f);
		ship.addonSlots[1] = new ShipData.ShipAddonSlot(ShipData.SHIP_ADDON.BASKETS, 0.8f);
		ship.mapPosition = new Vector2(600, 600);
		ship.TotalRefill();
		Load("NavigationScene");
		MapWindow map = SailingTests.Map;
		PlayUntil(() => Object.FindObjectOfType<ResourceGatherEvent>() != null, 8 * 60);
		ResourceGatherEvent scrap = Object.FindObjectOfType<ResourceGatherEvent>();
		Assert.Equal("res_scrap", scrap.res_key);

		SailTo(At(scrap));
		int charge = scrap.charge;
		Key("confirm 32");
		// One scrap restores a tenth of durability, so 0.5 becomes 0.6.
		Assert.Equal(0.5f + 1f / 10, ship.addonSlots[0].durability, 4);
		Assert.Equal(0.8f, ship.addonSlots[1].durability, 4);
		Assert.Equal(charge - 1, scrap.charge);
		// With every module at full durability the scrap has nothing to repair. The button stays
		// hidden and the charge is not used.
		ship.addonSlots[0].durability = ship.addonSlots[1].durability = 1f;
		Key("confirm 32");
		Assert.False(map.eventInteractButton.gameObject.activeSelf);
		Assert.Equal(charge - 1, scrap.charge);

		// Full stone stacks in slots 0 to 5 leave the hold without room for a crate's goods.
		for (int i = 0; i < 6; i++) ship.mainShipContainer.currentItems[i] = new ResourceContainer.StoredItem("res_stone", ResourceLoader.GetMaxStackSize("res_stone"));
		// Plays up to 24 seconds of frames until a gather event that is not scrap exists.
		PlayUntil(() => Object.FindObjectsOfType<ResourceGatherEvent>().Any(c => c.res_key != "res_scrap"), 24 * 60);
		ResourceGatherEvent crate = Object.FindObjectsOfType<ResourceGatherEvent>().First(c => c.res_key != "res_scrap");
		SailTo(At(crate));
		Key("confirm 32");
		Assert.False(map.eventInteractButton.gameObject.activeSelf);
		Assert.Equal(0, ship.mainShipContainer.CountAmount(crate.res_key));
		ship.mainShipContainer.currentItems[5] = null;
		// After slot 5 is emptied, the ship sails 100 units away and back to re-enter the crate
		// before confirming again.
		SailTo(At(crate) + new Vector2(100, 0));
		SailTo(At(crate));
		Key("confirm 32");
		Assert.Equal(1, ship.mainShipContainer.CountAmount(crate.res_key));
	}
}
