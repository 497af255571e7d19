/*
 * Crafts recipe items inside a resource container in two passes. DetermineCraftResult works out
 * how many crafts fit by actually trying them on the container and then undoing the trial.
 * CraftItem then repeats the removals and additions for real, but only when the trial reports
 * FULLY_DONE or PARTIALLY_DONE. Recipe amounts are per single craft and get multiplied by the
 * number of crafts that fit. CraftResultRecord carries the status and the taken and produced item
 * lists back to the caller.
 */
using System.Collections.Generic;

/// <summary>
/// Item craft.
/// </summary>
public class ItemCraft {

  /// <summary>
  /// Determines the craft result.
  /// </summary>
  /// <returns>The craft result.</returns>
  /// <param name="recipe">Recipe.</param>
  /// <param name="requestedAmount">Requested amount.</param>
  /// <param name="activeContainer">Active container.</param>
  /// <param name="activeLoader">Active loader.</param>
  /// <param name="extraAmount">Extra amount.</param>
  public static CraftResultRecord DetermineCraftResult(Recipe recipe, int requestedAmount, ResourceContainer activeContainer, ResourceLoader activeLoader, int extraAmount) {
    CraftResultRecord result = new CraftResultRecord();
    result.craftStatus = CRAFT_STATUS.FULLY_DONE;

    // Shrinks to the most crafts that every requirement can cover; it only ever decreases, so
    // requirements checked earlier stay covered.
    int realAmount = requestedAmount;

    for (int i = 0; i < recipe.requirements.Length; i++) {
      int availAmount = activeContainer.CountAmount(recipe.requirements[i].key);
      if (availAmount < recipe.requirements[i].amount * realAmount) {
        // Integer division floors the count. With 5 requested, a requirement of 2 per craft and 7
        // available gives 3 crafts; a later requirement of 1 per craft with 2 available then cuts
        // it to 2.
        realAmount = availAmount / recipe.requirements[i].amount;
        if (realAmount == 0) {
          // Zero crafts means nothing is taken or produced below, even if an earlier requirement
          // had already set PARTIALLY_DONE.
          result.craftStatus = CRAFT_STATUS.CANT_PLACE_NO_RESOURCES;
          break;
        } else {
          result.craftStatus = CRAFT_STATUS.PARTIALLY_DONE;
        }
      }
    }

    if (realAmount > 0) {
      for (int i = 0; i < recipe.requirements.Length; i++) {
        // This is a trial removal; the amounts actually taken are kept so they can be put back
        // afterwards.
        int takenAmount = activeContainer.RemoveItem(recipe.requirements[i].key, recipe.requirements[i].amount * realAmount, false);
        result.takenItems.Add(new ResourceContainer.StoredItem(recipe.requirements[i].key, takenAmount));
      }

      for (int i = 0; i < recipe.results.Length; i++) {
        int realProd = recipe.results[i].amount * realAmount;
        ResourceContainer.AddRecord producedAmount = activeContainer.Add(recipe.results[i].key, realProd, activeLoader.GetStackSize(recipe.results[i].key));
        // None of this result fit, so the trial stops here; the items already taken are still put
        // back below.
        if (producedAmount.notAdded == realProd) {
          result.craftStatus = CRAFT_STATUS.CANT_PLACE_INVENTORY_FULL;
          break;
        } else {
          if (producedAmount.notAdded > 0) {
            result.craftStatus = CRAFT_STATUS.PARTIALLY_DONE;
          }

          // Records only what fit: 6 wanted with 2 not added records 4.
          result.producedItems.Add(new ResourceContainer.StoredItem(recipe.results[i].key, realProd - producedAmount.notAdded));
        }
      }
    }

    // Undoes the trial: produced items come back out, and taken items go back in with extraAmount
    // added to each returned amount.
    for (int i = 0; i < result.producedItems.Count; i++) {
      activeContainer.RemoveItem(result.producedItems[i].key, result.producedItems[i].amount, false);
    }

    for (int i = 0; i < result.takenItems.Count; i++) {
      activeContainer.Add(result.takenItems[i].key, result.takenItems[i].amount + extraAmount, activeLoader.GetStackSize(result.takenItems[i].key));
    }

    return result;
  }

  /// <summary>
  /// Craft item
  /// </summary>
  /// <returns>The item.</returns>
  /// <param name="recipe">Recipe.</param>
  /// <param name="requestedAmount">Requested amount.</param>
  /// <param name="activeContainer">Active container.</param>
  /// <param name="activeLoader">Active loader.</param>
  public static CraftResultRecord CraftItem(Recipe recipe, int requestedAmount, ResourceContainer activeContainer, ResourceLoader activeLoader, int extraAmount = 0) {
    CraftResultRecord result = DetermineCraftResult(recipe, requestedAmount, activeContainer, activeLoader, extraAmount);

    // Any other status leaves the container as the trial left it.
    if (result.craftStatus == CRAFT_STATUS.FULLY_DONE || result.craftStatus == CRAFT_STATUS.PARTIALLY_DONE) {
      foreach (ResourceContainer.StoredItem removedItem in result.takenItems) {
        // Applies the amounts the trial found, so a partial craft takes and gives only for the
        // crafts that fit.
        activeContainer.RemoveItem(removedItem.key, removedItem.amount, true);
      }

      foreach (ResourceContainer.StoredItem producedItem in result.producedItems) {
        activeContainer.Add(producedItem.key, producedItem.amount, activeLoader.GetStackSize(producedItem.key));
      }

      activeContainer.AutoArrange();
    }

    return result;
  }

  /// <summary>
  /// Recipe.
  /// </summary>
  public class Recipe {
    /// <summary>
    /// Amounts needed for one craft; they are multiplied by the craft count during crafting.
    /// </summary>
    public ResourceContainer.StoredItem[] requirements;

    /// <summary>
    /// Amounts made by one craft.
    /// </summary>
    public ResourceContainer.StoredItem[] results;

    public Recipe(ResourceContainer.StoredItem[] _requirements, ResourceContainer.StoredItem[] _results) {
      requirements = _requirements;
      results = _results;
    }
  }

  /// <summary>
  /// Craft result record.
  /// </summary>
  public class CraftResultRecord {
    public List<ResourceContainer.StoredItem> producedItems;
    public List<ResourceContainer.StoredItem> takenItems;
    public CRAFT_STATUS craftStatus;

    public CraftResultRecord() {
      producedItems = new List<ResourceContainer.StoredItem>();
      takenItems = new List<ResourceContainer.StoredItem>();
      // Starts as success; DetermineCraftResult downgrades it as limits are found.
      craftStatus = CRAFT_STATUS.FULLY_DONE;
    }
  }

  /// <summary>
  /// Craft status.
  /// </summary>
  public enum CRAFT_STATUS {
    CANT_PLACE_NO_RESOURCES = 0,
    CANT_PLACE_INVENTORY_FULL = 1,
    FULLY_DONE = 2,
    PARTIALLY_DONE = 3
  }
}
