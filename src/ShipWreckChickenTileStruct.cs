/*
 * Holds the saved state of the shipwreck island tile, which goes from empty to wrecked to waiting
 * for a chicken to a laying chicken, and runs its daily simulation. While the tile waits,
 * chickenStage steps from needing wheat to needing an egg to growing, and NewDay counts
 * chickenGrowth up until the chicken is grown. Once it is grown, NewDay turns stored wheat into
 * egg progress and eggs. Save and Load handle the same six fields after the base data, in the same
 * order and widths.
 */
using System;
using System.IO;
using UnityEngine;

public class ShipWreckChickenTileStruct : IslandTileStruct {
    public enum ISLAND_STATUS : short {
        NORMAL = 0,
        SHIPWRECKED = 1,
        WAITING_FOR_CHICKEN = 2,
        CHICKEN = 3
    };

    public ISLAND_STATUS status;

    public enum CHICKEN_STAGE : short {
        NEEDS_WHEAT = 0,
        NEEDS_EGG = 1,
        GROWING = 2
    };

    public CHICKEN_STAGE chickenStage;

    public int chickenGrowth;

    /// <summary>
    /// MAX_WHEAT caps wheatStored through ProvideWheat. Reaching MAX_EGGS_STORED stops egg progress
    /// entirely. MAX_CHICKEN_GROWTH is the number of growing days before the chicken is grown.
    /// </summary>
    public const int MAX_WHEAT = 15;
    public const int MAX_EGGS_STORED = 5;
    public const int MAX_CHICKEN_GROWTH = 15;

    public int wheatStored;

    public int eggsStored;

    /// <summary>
    /// Progress needed per egg. NewDay adds 6 a day with wheat or 3 without, so an egg takes 5 days
    /// when fed and 10 when not.
    /// </summary>
    public const int EGG_COMPLETION_FILL = 30;

    public int eggCompletion;

    public ShipWreckChickenTileStruct() {
        
    }

    public ShipWreckChickenTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0) {
        this.status = ISLAND_STATUS.NORMAL;
        this.wheatStored = 0;
        this.chickenStage = CHICKEN_STAGE.NEEDS_WHEAT;
        this.eggsStored = 0;
        this.eggCompletion = 0;
        this.chickenGrowth = 0;

    }

    /// <summary>
    /// The read order must stay identical to Save: two Int16 enum values, then wheat, eggs, egg
    /// completion and growth as Int32.
    /// </summary>
    public override void Load(BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        this.status = (ISLAND_STATUS)reader.ReadInt16();
        this.chickenStage = (CHICKEN_STAGE)reader.ReadInt16();
        this.wheatStored = reader.ReadInt32();
        this.eggsStored = reader.ReadInt32();
        this.eggCompletion = reader.ReadInt32();
        this.chickenGrowth = reader.ReadInt32();
    }

    public override void Save(BinaryWriter writer) {
        base.Save(writer);
        writer.Write((Int16)this.status);
        writer.Write((Int16)this.chickenStage);
        writer.Write(this.wheatStored);
        writer.Write(this.eggsStored);
        writer.Write(this.eggCompletion);
        writer.Write(this.chickenGrowth);
    }

    /// <summary>
    /// Tops wheatStored up to MAX_WHEAT from the ship container and returns the amount moved, or 0
    /// when the container holds none or RemoveItem returns 0. Example: wheatStored 10 with 3 wheat
    /// aboard gives min(15 - 10, 3) = 3, so 3 are removed and stored.
    /// </summary>
    public int ProvideWheat(ResourceContainer mainShipContainer) {
        int wheatAvailable = mainShipContainer.CountAmount("res_wheat");

        if (wheatAvailable > 0) {
            int wheatToProvide = ShipWreckChickenTileStruct.MAX_WHEAT - wheatStored;

            if (wheatAvailable < wheatToProvide) {
                wheatToProvide = wheatAvailable;
            }

            int toProvide = mainShipContainer.RemoveItem("res_wheat", wheatToProvide, true);

            if (toProvide > 0) {
                wheatStored += wheatToProvide;
                return wheatToProvide;
            }
        }

        return 0;
    }

    public override void NewDay(int dayNum) {
        // Only a grown chicken below the egg cap makes progress; at 5 stored eggs the whole day is
        // skipped and no wheat is eaten.
        if (this.status == ISLAND_STATUS.CHICKEN && this.eggsStored < MAX_EGGS_STORED) {
            if (this.eggCompletion < EGG_COMPLETION_FILL) {
                // Each fed day eats one wheat, so a full store of 15 feeds 15 days.
                if (this.wheatStored > 0) {
                    this.wheatStored--;
                    this.eggCompletion += 6; //if there is wheat we grow faster
                } else {
                    this.eggCompletion += 3;
                }
            }


            // On the day the fill reaches 30 the egg is laid at once, and progress restarts at 0
            // rather than keeping the overshoot.
            if (this.eggCompletion >= EGG_COMPLETION_FILL && this.eggsStored < MAX_EGGS_STORED) {
                this.eggsStored++;
                this.eggCompletion = 0;

                this.SendMapMessage(TranslationHandler.Translate("new_egg_laid"));
            }
        } else if (this.status == ISLAND_STATUS.WAITING_FOR_CHICKEN && this.chickenStage == CHICKEN_STAGE.GROWING) {
            // chickenStage stays GROWING after the switch, so status alone marks a grown chicken.
            // Growth 14 becomes 15 on the next day and meets MAX_CHICKEN_GROWTH.
            this.chickenGrowth++;

            if (this.chickenGrowth >= ShipWreckChickenTileStruct.MAX_CHICKEN_GROWTH) {
                this.status = ISLAND_STATUS.CHICKEN;
                this.SendMapMessage(TranslationHandler.Translate("chicken_grew_up"));
            }
        }
    }

}
