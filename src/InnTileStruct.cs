/*
 * Holds an inn's stored bread and juice and its trust rating, saves them after the base tile
 * fields, and runs the inn's daily economy. NewDay serves guests only while both stocks are
 * positive: it consumes two bread and one juice, raises trust and pays out an amount scaled by
 * trust. Otherwise trust drops by one. ProvideBread and ProvideJuice move goods from a ship
 * container into stock, up to the caps. Load must read the three ints in the same order Save
 * writes them.
 */
using System.IO;
using UnityEngine;
public class InnTileStruct : IslandTileStruct
{

    public int breadStored;
    public int juiceStored;

    public int trustRating;

    public const int TRUST_RATING_MIN = 0;
    public const int TRUST_RATING_MAX = 4;

    public const int MAX_BREAD = 20;
    public const int MAX_JUICE = 20;

    public const int BREAD_CONSUMPTION = 2;
    public const int JUICE_CONSUMPTION = 1;

    public const int BREAD_PRICE = 25;
    public const int JUICE_PRICE = 75;

    public InnTileStruct()
    {

    }

    /// <summary>
    /// A new inn starts with empty stocks and the lowest trust rating.
    /// </summary>
    public InnTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        breadStored = 0;
        juiceStored = 0;
        trustRating = 0;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Read right after the base fields, in the same order Save writes them.
        breadStored = reader.ReadInt32();
        juiceStored = reader.ReadInt32();
        trustRating = reader.ReadInt32();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(breadStored);
        writer.Write(juiceStored);
        writer.Write(trustRating);
    }

    public override void NewDay(int dayNum)
    {
        // One loaf with any juice still counts as serving; the bread drops to -1 and is clamped
        // back to 0.
        if (breadStored > 0 && juiceStored > 0)
        {
            breadStored -= BREAD_CONSUMPTION;
            juiceStored -= JUICE_CONSUMPTION;

            if (breadStored < 0)
            {
                breadStored = 0;
            }

            if (juiceStored < 0)
            {
                juiceStored = 0;
            }

            // Trust rises before the payout, so today's pay already uses the raised rating.
            if (trustRating < TRUST_RATING_MAX)
            {
                trustRating++;
            }

            // The division is in floats: at trust 1 the multiplier is 0.75, giving 75 from the 100
            // combined price; at trust 4 it is 2.25, giving 225.
            float moneyMult = 0.25f + (trustRating / 2f);

            MakeMoney(Mathf.RoundToInt(moneyMult * (BREAD_PRICE + JUICE_PRICE)), true);
        }
        else
        {
            if (trustRating > TRUST_RATING_MIN)
            {
                // A day without both goods costs one trust level, never going below 0.
                trustRating -= 1;
            }
        }
    }

    public int ProvideBread(ResourceContainer mainShipContainer)
    {
        int storageAvailable = mainShipContainer.CountAmount("res_bread");
        if (storageAvailable > 0)
        {
            // Fills up to the cap, limited by the ship's count. Stock grows by the requested
            // amount whenever RemoveItem reports any removal, and the return value is 0 when
            // nothing moved.
            int wantsToDeposit = MAX_BREAD - breadStored;
            if (storageAvailable < wantsToDeposit)
            {
                wantsToDeposit = storageAvailable;
            }
            int itemsDiminished = mainShipContainer.RemoveItem("res_bread", wantsToDeposit);
            if (itemsDiminished > 0)
            {
                breadStored += wantsToDeposit;
                return wantsToDeposit;
            }
        }
        return 0;
    }

    public int ProvideJuice(ResourceContainer mainShipContainer)
    {
        int storageAvailable = mainShipContainer.CountAmount("res_apple_juice");
        if (storageAvailable > 0)
        {
            // Same flow as ProvideBread, for apple juice and the juice cap.
            int wantsToDeposit = MAX_JUICE - juiceStored;
            if (storageAvailable < wantsToDeposit)
            {
                wantsToDeposit = storageAvailable;
            }
            int itemsDiminished = mainShipContainer.RemoveItem("res_apple_juice", wantsToDeposit);
            if (itemsDiminished > 0)
            {
                juiceStored += wantsToDeposit;
                return wantsToDeposit;
            }
        }
        return 0;
    }
}
