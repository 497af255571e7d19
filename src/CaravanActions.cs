/*
 * Carries out what a caravan ship does at one stop of its route: selling at a trade post or
 * market, storing and loading goods, supplying an inn or shipwreck, and moving water. Each method
 * finds the target building by tile type on the island named by the route point and works on
 * Profile's active session. A bool result says whether the stop is done: true lets the ship move
 * on, and false keeps it at the point to retry. The two selling methods use the point's
 * lastDayChecked so they act at most once per game day.
 */
using UnityEngine;

public static class CaravanActions
{
    /// <summary>
    /// Sells the point's listed items to the island's trade post, limited by the money the post has
    /// left.
    /// </summary>
    public static bool CaravanSell(int day, ShipData ship, ShipRoute.TradeRoutePoint trp, ShipRoute.PointType pointType) {
        // A second call on the same day changes nothing and keeps the ship waiting.
        if(day == trp.lastDayChecked)
        {
            return false;
        }

        trp.lastDayChecked = day;


        var session = Profile.getInstance().activeSession;
        TradePostTileStruct villageTile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_tradepost") as TradePostTileStruct;

        int totalGainedMoney = 0;

        float tr = villageTile.getTaxRatio(Profile.getInstance().activeSession);
        foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
        {
            if (item != null)
            {

                int price = villageTile.getPrice(item.key);

                // Integer division caps the sale by what the post can pay: with 100 money left and
                // a price of 30, it takes at most 3.
                int amountCanBuy = villageTile.moneyleft / price;

                int amountRemoved = ship.mainShipContainer.RemoveItem(item.key, amountCanBuy);
                int moneyGained = amountRemoved * price;

                if (amountRemoved > 0)
                {
                    // The post's money and the player's money both move by the share left after
                    // tax: 60 earned at a tax ratio of 0.1 moves 54.
                    villageTile.moneyleft -= Mathf.RoundToInt(moneyGained * (1 - tr));
                    totalGainedMoney += Mathf.RoundToInt(moneyGained * (1 - tr));
                    session.resources.ChangeMoneyBy(Mathf.RoundToInt(moneyGained * (1 - tr)));
                }
            }
        }

        // If the ship still holds any listed item, the sale counts as incomplete.
        bool fullwait = false;
        foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
        {
            if (item != null && item.key != null && ship.mainShipContainer.hasItem(item.key))
            {
                fullwait = true;
                break;
            }
        }

        if (totalGainedMoney != 0)
        {
            villageTile.MakeMoney(-totalGainedMoney);
        }

        // SELL_DONT_WAIT finishes at once; any other point type waits until no listed item remains
        // aboard.
        return pointType == ShipRoute.PointType.SELL_DONT_WAIT || !fullwait;
    }


    /// <summary>
    /// Sells random goods at the island's market, one batch for each visitor the market reports for
    /// the day.
    /// </summary>
    public static bool CaravanBazaarSell(int day, ShipData ship, ShipRoute.RoutePoint trp)
    {
        // An empty hold finishes the stop straight away, even on a day already checked.
        if(ship.mainShipContainer.IsEmpty())
        {
            return true;
        }

        if (day == trp.lastDayChecked)
        {
            return false;
        }

        trp.lastDayChecked = day;

        var session = Profile.getInstance().activeSession;
        MarketTileStruct villageTile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_market") as MarketTileStruct;

        int amount = villageTile.GetPeopleAmountAt(day);

        int totalGainedMoney = 0;
        for (int i = 0; i < amount; i++)
        {
            // With int bounds Random.Range excludes the upper one, so each visitor takes 1 or 2.
            int itemAmountToBeSold = Random.Range(1, 3);
            var item = ship.mainShipContainer.RemoveAt(ship.mainShipContainer.GetRandomItemIndex(), itemAmountToBeSold);

            float demand = session.economy.GetDemandRatio(item.key);
            int priceForOne = Mathf.RoundToInt(ResourceLoader.activeLoader.resourceDictionary[item.key].basePriceBronzeCoins * demand);
            // The unit price is the base bronze price times current demand, rounded, and the batch
            // gets the market price skill bonus. Base 10 and demand 1.2 give 12, and 2 units with
            // a 0.1 bonus give round(26.4) = 26.
            totalGainedMoney += Mathf.RoundToInt(item.amount * priceForOne * (1 + session.captain.gameSkills.availableSkills[GameSkills.MARKET_PRICE_SKILL_ID].getPercentageBasedOnLevelEffects()));

            // Each sale lowers the player's average pricing entry for the item and raises its
            // supply in the economy.
            Economy.ReduceItemAmount(session.economy.averagePricingTablePlayer, item.key, item.amount);
            session.economy.IncreaseSupply(item.key, item.amount);

            if (ship.mainShipContainer.IsEmpty())
            {
                break;
            }
        }

        if (totalGainedMoney != 0)
        {
            session.resources.ChangeMoneyBy(totalGainedMoney);
            villageTile.MakeMoney(totalGainedMoney);
        }

        // The stop is done only when the hold is empty; otherwise the ship waits for the next
        // day's visitors.
        return ship.mainShipContainer.IsEmpty();
    }

    /// <summary>
    /// Unloads the listed amounts into the island's storage or, if it has none, into its mansion;
    /// an island with neither leaves the ship unchanged.
    /// </summary>
    public static void CaravanStoreSpecific(ShipData ship, ShipRoute.TradeRoutePoint trp)
    {
        var session = Profile.getInstance().activeSession;
        IslandTileStruct storage = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_storage");
        if (storage != null)
        {
            StorageTileStruct sts = storage as StorageTileStruct;
            foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
            {
                if (item != null && item.amount > 0)
                {
                    // Whatever the target inventory does not accept is added back to the ship.
                    int removed = ship.mainShipContainer.RemoveItem(item.key, item.amount);
                    ResourceContainer.AddRecord ar = sts.inventory.Add(item.key, removed, ResourceLoader.GetMaxStackSize(item.key));
                    if(ar.notAdded > 0)
                    {
                        ship.mainShipContainer.Add(item.key, ar.notAdded, ResourceLoader.GetMaxStackSize(item.key));
                    }
                }
            }
        }
        else
        {
            storage = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_mansion");
            if (storage != null)
            {
                MansionTileStruct sts = storage as MansionTileStruct;
                foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
                {
                    if (item != null && item.amount > 0)
                    {
                        int removed = ship.mainShipContainer.RemoveItem(item.key, item.amount);
                        ResourceContainer.AddRecord ar = sts.inventory.Add(item.key, removed, ResourceLoader.GetMaxStackSize(item.key));
                        if (ar.notAdded > 0)
                        {
                            ship.mainShipContainer.Add(item.key, ar.notAdded, ResourceLoader.GetMaxStackSize(item.key));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same storage-then-mansion choice as CaravanStoreSpecific but moves the whole hold
    /// rather than a list.
    /// </summary>
    public static void CaravanStore(ShipData ship, ShipRoute.RoutePoint trp)
    {
        var session = Profile.getInstance().activeSession;

        IslandTileStruct storage = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_storage");
        if (storage != null)
        {
            StorageTileStruct sts = storage as StorageTileStruct;
            ship.mainShipContainer.MoveItemsIfPossible(sts.inventory);
        }
        else
        {
            storage = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_mansion");
            if (storage != null)
            {
                MansionTileStruct sts = storage as MansionTileStruct;
                ship.mainShipContainer.MoveItemsIfPossible(sts.inventory);
            }
        }
    }

    /// <summary>
    /// Loads the listed goods from the island's storage into the ship.
    /// </summary>
    public static bool CaravanTake(ShipData ship, ShipRoute.TradeRoutePoint trp)
    {
        var session = Profile.getInstance().activeSession;
        StorageTileStruct storage = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_storage") as StorageTileStruct;

        if (storage != null)
        {
            for(int i = 0; i < trp.resourcesInvolved.currentItems.Count; i++)
            {
                if(trp.resourcesInvolved.currentItems[i] != null)
                {
                    string key = trp.resourcesInvolved.currentItems[i].key;
                    int amount = trp.resourcesInvolved.currentItems[i].amount;

                    if (trp.pointType == ShipRoute.PointType.LOAD_WAIT_FOR_X)
                    {
                        // LOAD_WAIT_FOR_X tops the ship up to the listed total: a target of 10
                        // with 4 aboard asks for 6.
                        amount = trp.resourcesInvolved.CountAmount(key) - ship.mainShipContainer.CountAmount(key);
                    }

                    if (amount > 0)
                    {
                        int toBeAdded = storage.inventory.RemoveItem(key, amount);
                        int maxstack = ResourceLoader.GetMaxStackSize(key);
                        // If the ship cannot fit the removed batch, the whole batch is added back
                        // to storage rather than loading part of it.
                        if (ship.mainShipContainer.CanAddItem(key, toBeAdded, maxstack))
                        {
                            ship.mainShipContainer.Add(key, toBeAdded, maxstack);
                        }
                        else
                        {
                            // add it back
                            storage.inventory.Add(key, toBeAdded, maxstack);
                        }
                    }
                }
            }
        }

        if (trp.pointType == ShipRoute.PointType.LOAD)
        {
            return true;
        }

        // Waits until every listed item is aboard in at least its listed amount; on an island
        // without storage this keeps the ship waiting while it is short.
        if (trp.pointType == ShipRoute.PointType.LOAD_WAIT_FOR_X)
        {
            foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
            {
                if (item != null && ship.mainShipContainer.CountAmount(item.key) < trp.resourcesInvolved.CountAmount(item.key))
                {
                    return false;
                }
            }
            return true;
        }

        // Any other point type counts as done.
        return true;
    }

    public static void CaravanSupplyInn(ShipData ship, ShipRoute.RoutePoint trp)
    {
        InnTileStruct its = Profile.getInstance().activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_inn") as InnTileStruct;
        // The returned amounts are passed to ProduceResource as bread and apple juice when they
        // are not zero.
        int amount = its.ProvideBread(ship.mainShipContainer);
        int amount2 = its.ProvideJuice(ship.mainShipContainer);
        if (amount != 0)
        {
            its.ProduceResource("res_bread", amount);
        }
        if (amount2 != 0)
        {
            its.ProduceResource("res_apple_juice", amount2);
        }
    }

    public static void CaravanSupplyChicken(ShipData ship, ShipRoute.RoutePoint trp)
    {
        ShipWreckChickenTileStruct its = Profile.getInstance().activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_shipwreck") as ShipWreckChickenTileStruct;
        // The returned amount is passed to ProduceResource as wheat when it is not zero.
        int amount = its.ProvideWheat(ship.mainShipContainer);
        if (amount != 0)
        {
            its.ProduceResource("res_wheat", amount);
        }
    }

    public static void CaravanTakeWater(ShipData ship, ShipRoute.RoutePoint trp)
    {
        var session = Profile.getInstance().activeSession;
        WaterTowerTileStruct wtts = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_watertower") as WaterTowerTileStruct;
        if(wtts != null)
        {
            // Takes only what the tower holds: needing 30 with 20 left takes 20 and empties the
            // tower.
            int amountNeeded = ship.getWaterNeeded();
            if(wtts.waterLeft < amountNeeded)
            {
                amountNeeded = (short)wtts.waterLeft;
            }
            wtts.waterLeft -= amountNeeded;
            ship.waterStored += amountNeeded;
        } else
        {
            // Without a tower, a lake island fills the ship to its maximum water.
            if(session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_lake_island") != null)
            {
                ship.waterStored = ship.getMaxWaterStored();
            }
        }
    }

    public static void CaravanDeliverWater(ShipData ship, ShipRoute.RoutePoint trp)
    {
        var session = Profile.getInstance().activeSession;
        WaterTowerTileStruct wtts = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_watertower") as WaterTowerTileStruct;
        if (wtts != null)
        {
            // Delivers the smaller of the tower's free room and the ship's water: a tower of 100
            // holding 70 takes at most 30.
            int maxH20 = wtts.getMaxWater() - wtts.waterLeft;
            if(ship.waterStored < maxH20)
            {
                maxH20 = ship.waterStored;
            }

            if(maxH20 != 0)
            {
                wtts.waterLeft += maxH20;
                ship.waterStored -= maxH20;
            }
        }
    }

    /// <summary>
    /// Buys the listed goods from the island's trade post with the player's gold.
    /// </summary>
    public static bool CaravanBuy(ShipData ship, ShipRoute.TradeRoutePoint trp, ShipRoute.PointType purchaseType)
    {
        var session = Profile.getInstance().activeSession;
        TradePostTileStruct villageTile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("coldwild_tradepost") as TradePostTileStruct;

        int totalMoney = 0;
        foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
        {
            if (item != null)
            {
                int toBuy = trp.resourcesInvolved.CountAmount(item.key);

                Debug.Log("Caravan: trying to buy " + item.key);

                // Items the post does not have in stock are skipped.
                int currentlyStored = villageTile.tileItems.CountAmount(item.key);

                if (currentlyStored > 0)
                {
                    int price = villageTile.getPrice(item.key);
                    // Integer division limits the purchase by gold: 50 gold at price 7 buys at
                    // most 7.
                    int amountCanBuy = session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / price; // how many?

                    if (purchaseType == ShipRoute.PointType.BUY_UP_TO)
                    {
                        // For BUY_UP_TO the limit becomes the listed total minus what is aboard,
                        // so 5 listed with 2 aboard allows 3; for BUY it stays the post's stock.
                        currentlyStored = toBuy - ship.mainShipContainer.CountAmount(item.key);
                    }

                    if (amountCanBuy > currentlyStored)
                    {
                        amountCanBuy = currentlyStored;
                    }

                    if (amountCanBuy > 0)
                    {
                        int maxstack = ResourceLoader.GetMaxStackSize(item.key);
                        // The purchase for this item is skipped entirely when the ship cannot fit
                        // it.
                        if (ship.mainShipContainer.CanAddItem(item.key, amountCanBuy, maxstack))
                        {
                            currentlyStored = villageTile.tileItems.RemoveItem(item.key, amountCanBuy);
                            // The charge uses the amount actually removed from the post, which can
                            // be less than asked.
                            if (currentlyStored < amountCanBuy)
                            {
                                amountCanBuy = currentlyStored;
                            }

                            session.resources.ChangeMoneyBy(-villageTile.getPrice(item.key) * amountCanBuy);
                            totalMoney += villageTile.getPrice(item.key) * amountCanBuy;

                            ship.mainShipContainer.Add(item.key, amountCanBuy, maxstack);
                            villageTile.ProduceResource(item.key, amountCanBuy); //produce resource to not rush econ
                        }
                    }
                }
            }
        }

        if(totalMoney != 0)
        {
            // MakeMoney receives the total spent with a negative sign.
            villageTile.MakeMoney(-totalMoney);
        }

        // BUY finishes at once, and BUY_UP_TO waits until every listed item reaches its listed
        // amount. Any other type returns false.
        if (purchaseType == ShipRoute.PointType.BUY)
        {
            return true;
        }

        if (purchaseType == ShipRoute.PointType.BUY_UP_TO)
        {
            foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
            {
                if (item != null && ship.mainShipContainer.CountAmount(item.key) < trp.resourcesInvolved.CountAmount(item.key))
                {
                    return false;
                }
            }
            return true;
        }

        return false;
    }
}
