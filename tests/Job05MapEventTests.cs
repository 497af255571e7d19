using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Job05MapEventTests : GameTest
{
	static T EventPrefab<T>(string name) where T : MapRandomEvent
	{
		T prefab = Job04SailingTests.Prefab(name, typeof(Image), typeof(BoxCollider2D)).AddComponent<T>();
		prefab.icon = prefab.GetComponent<Image>();
		prefab.collider = prefab.GetComponent<BoxCollider2D>();
		prefab.collider.isTrigger = true;
		prefab.collider.size = new Vector2(40, 40);
		if (prefab is ResourceGatherEvent crate) crate.minCharge = crate.maxCharge = 3;
		return prefab;
	}

	[Fact]
	public void A_storm_spawned_near_the_ship_slows_it_and_held_confirm_gathers_a_battery_each_half_second_wearing_the_lightning_catcher_until_spent()
	{
		Job04SailingTests.NewGame(51);
		ShipData ship = Session.getPlayerShip();
		ship.InstallAddon(0, ShipData.SHIP_ADDON.LIGHTNING_CATCHER);
		MapWindow window = Job04SailingTests.NavigationScene(w =>
		{
			w.eventFactory.stormPrefab = EventPrefab<StormEvent>("Storm");
			w.eventFactory.stormPrefab.minCharge = w.eventFactory.stormPrefab.maxCharge = 2;
			w.eventFactory.resourceEventPrefabs = new ResourceGatherEvent[0];
			w.eventFactory.maxActiveEvents = 1;
			w.eventFactory.spawnInterval = 0.5f;
			w.eventFactory.minSpawnDistance = w.eventFactory.maxSpawnDistance = 100;
		});
		Job04SailingTests.FramesUntil(() => Object.FindObjectOfType<StormEvent>() != null, 60);
		StormEvent storm = Object.FindObjectOfType<StormEvent>();
		Assert.NotNull(storm);
		Assert.Equal(100, Vector2.Distance(window.shipImage.rectTransform.anchoredPosition, storm.icon.rectTransform.anchoredPosition), 0);

		window.MoveTowardsWithRouteDrawn(storm.icon.rectTransform.anchoredPosition);
		Job04SailingTests.FramesUntil(() => window.speedFactor < 1f, 300);
		Assert.Equal(0.25f, window.speedFactor);
		Assert.True(window.eventInteractButton.gameObject.activeSelf);

		int batteries = ship.mainShipContainer.CountAmount("res_battery");
		Rewired.ReInput.players.GetPlayer(0).Press("Confirm", 63);
		Frames(32);
		Assert.Equal(batteries + 1, ship.mainShipContainer.CountAmount("res_battery"));
		Assert.Equal(1f - storm.module_wearoff_per_piece, ship.addonSlots[0].durability, 4);
		window.eventFactory.stormChance = 0f;
		window.eventFactory.resourceEventPrefabs = new[] { EventPrefab<ResourceGatherEvent>("Crate") };
		Frames(32);
		Assert.Equal(batteries + 2, ship.mainShipContainer.CountAmount("res_battery"));
		Assert.False(storm.gameObject.activeSelf);
		Assert.False(window.eventInteractButton.gameObject.activeSelf);
		Assert.Equal(1f, window.speedFactor);
		Assert.NotNull(Object.FindObjectOfType<ResourceGatherEvent>());
	}

	static ResourceGatherEvent SailIntoCrate(MapWindow window, string resource)
	{
		ResourceGatherEvent crate = Object.Instantiate(EventPrefab<ResourceGatherEvent>("Crate"), window.mapDisplay);
		crate.res_key = resource;
		crate.Init(window, e => e.gameObject.SetActive(false));
		(crate.transform as RectTransform).anchoredPosition = window.shipImage.rectTransform.anchoredPosition + new Vector2(100, 0);
		window.shipImage.rectTransform.anchoredPosition += new Vector2(50, 0);
		Frames(4);
		window.shipImage.rectTransform.anchoredPosition = (crate.transform as RectTransform).anchoredPosition;
		Frames(1);
		Rewired.ReInput.players.GetPlayer(0).Press("Confirm", 39);
		Frames(40);
		return crate;
	}

	[Fact]
	public void Scrap_repairs_the_most_damaged_module_and_crates_refuse_when_nothing_needs_repair_or_the_hold_is_full()
	{
		Job04SailingTests.NewGame(52);
		ShipData ship = Session.getPlayerShip();
		ship.addonSlots[0] = new ShipData.ShipAddonSlot(ShipData.SHIP_ADDON.AXES, 0.5f);
		ship.addonSlots[1] = new ShipData.ShipAddonSlot(ShipData.SHIP_ADDON.BASKETS, 0.8f);
		MapWindow window = Job04SailingTests.NavigationScene();

		ResourceGatherEvent crate = SailIntoCrate(window, "res_scrap");
		Assert.Equal(0.5f + 1f / 10, ship.addonSlots[0].durability, 4);
		Assert.Equal(0.8f, ship.addonSlots[1].durability, 4);
		Assert.Equal(crate.maxCharge - 1, crate.charge);

		ship.addonSlots[0].durability = ship.addonSlots[1].durability = 1f;
		crate = SailIntoCrate(window, "res_scrap");
		Assert.False(window.eventInteractButton.gameObject.activeSelf);
		Assert.Equal(crate.maxCharge, crate.charge);

		for (int i = 0; i < 6; i++) ship.mainShipContainer.currentItems[i] = new ResourceContainer.StoredItem("res_stone", ResourceLoader.GetMaxStackSize("res_stone"));
		crate = SailIntoCrate(window, "res_wood");
		Assert.False(window.eventInteractButton.gameObject.activeSelf);
		Assert.Equal(0, ship.mainShipContainer.CountAmount("res_wood"));
		ship.mainShipContainer.currentItems[5] = null;
		crate = SailIntoCrate(window, "res_wood");
		Assert.Equal(1, ship.mainShipContainer.CountAmount("res_wood"));
	}
}
