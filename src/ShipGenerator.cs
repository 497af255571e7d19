// Makes a new ship of a type with that type's stats, half a tank of fuel (as ShipPurchaseMenu hands over a bought ship) and one crew member.
public static class ShipGenerator
{
    public static ShipData GenerateShip(ShipData.SHIP_TYPE shipType)
    {
        // storage, optimal crew, max crew, weekly maintenance, max fuel, fuel per second, module slots, price, speed
        switch (shipType)
        {
            case ShipData.SHIP_TYPE.TINY:
                return Make(shipType, 4, 1, 2, 5, 15f, 0.3f, 1, 300, 45f);
            case ShipData.SHIP_TYPE.STARTER:
                return Make(shipType, 6, 2, 4, 10, 20f, 0.5f, 2, 500, 40f);
            case ShipData.SHIP_TYPE.VERY_SMOL:
                return Make(shipType, 6, 3, 6, 15, 25f, 0.6f, 2, 900, 40f);
            case ShipData.SHIP_TYPE.SMOL:
                return Make(shipType, 8, 4, 9, 20, 30f, 0.75f, 3, 1600, 40f);
            case ShipData.SHIP_TYPE.MEDIUM:
                return Make(shipType, 12, 6, 14, 35, 40f, 1f, 3, 3200, 45f);
            case ShipData.SHIP_TYPE.LARGE:
                return Make(shipType, 16, 10, 20, 60, 50f, 1.25f, 4, 6500, 45f);
            case ShipData.SHIP_TYPE.YUGE:
                return Make(shipType, 24, 16, 30, 100, 70f, 1.75f, 5, 12000, 40f);
            case ShipData.SHIP_TYPE.YELLOWZONE:
                return Make(shipType, 18, 10, 22, 70, 60f, 1.2f, 5, 9000, 55f);
            case ShipData.SHIP_TYPE.REDZONE:
                return Make(shipType, 20, 12, 24, 80, 60f, 1.4f, 4, 9000, 50f);
            default: // LIGHTBLUEZONE
                return Make(shipType, 16, 8, 20, 70, 80f, 1f, 4, 9000, 60f);
        }
    }

    private static ShipData Make(ShipData.SHIP_TYPE shipType, int storage, int optimalCrew, int maxCrew, int maintenance, float maxFuel, float consumption, int addonSlots, int price, float speed)
    {
        return new ShipData(shipType, storage, 1, optimalCrew, maxCrew, maintenance, maxFuel / 2f, maxFuel, consumption, addonSlots, price, speed);
    }
}
