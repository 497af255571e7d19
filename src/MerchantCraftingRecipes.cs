/*
 * Holds a static table of crafting recipes keyed by the item each one produces; each recipe lists
 * the stacks consumed, then the stacks produced.
 */
using System.Collections.Generic;

public class MerchantCraftingRecipes {

    /// <summary>
    /// Recipes chain, for example 7 wheat → 2 flour → 8 bread, and 5 sand → 2 glass → 6 bottles,
    /// which with 18 apples make 6 apple juice. Each key matches its single output item.
    /// </summary>
    public static readonly Dictionary<string, ItemCraft.Recipe> CRAFTING_ITEMS = new Dictionary<string, ItemCraft.Recipe>() {
        {"res_brick",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_sand", 2),new ResourceContainer.StoredItem("res_stone",1) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_brick", 1) }) },
        {"res_iron_ingot",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_iron", 2) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_iron_ingot", 1) }) },
        {"res_glass",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_sand", 5) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_glass", 2) }) },
        {"res_lumber",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_wood", 1) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_lumber", 2) }) },
        {"res_bottle",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_glass", 1) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_bottle", 3) }) },
        {"res_apple_juice",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_apple", 3),new ResourceContainer.StoredItem("res_bottle",1) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_apple_juice", 1) }) },
        {"res_medicine",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_tea", 2), new ResourceContainer.StoredItem("res_spices", 1), new ResourceContainer.StoredItem("res_bottle", 1) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_medicine",1) }) },
        {"res_bread",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_flour", 1) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_bread", 4) }) },
        {"res_gear",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_iron_ingot", 1) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_gear", 3) }) },
        {"res_flour",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_wheat", 7) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_flour", 2) }) },
        {"res_dyes",new ItemCraft.Recipe(new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_spices", 3) },new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_dyes", 2) }) },
    };

}
