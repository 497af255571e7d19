/*
 * Builds the trade guild's interaction menu and generates the guild task it offers. The
 * constructor runs quest generation for biomes 0 to 3, guarded by canHaveQuest and the shared
 * questTracker. It stores the result in the static proposedQuest, which OfferQuest later shows.
 * getBuildingOptions assembles options for mail, mailbox building, story quests, the guild task
 * and donations. Each option's action closes the menu or opens a window or hint. The delivery and
 * fetch generators pick items and amounts at random, then pass them to QuestGenerator.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradeGuildProcessor:BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public int QUEST_FLAG_INDEX;

    /// <summary>
    /// Static, so every guild processor shares it; the constructor writes the current island and
    /// session into it before generating a quest.
    /// </summary>
    private static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();

    /// <summary>
    /// Static and shared by all guild processors, so it holds whatever the most recent generation
    /// wrote, and OfferQuest shows that value.
    /// </summary>
    public static QuestGenerator.Quest proposedQuest = null;
    public TradeGuildProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // Generation runs only when canHaveQuest approves; otherwise proposedQuest keeps its
        // previous value. The tracker is updated before the biome branch, so it is recorded even
        // for a biome outside 0 to 3, which generates nothing.
        if (canHaveQuest(proposedQuest, questTracker))
        {
            questTracker.lastProposedIslandId = Profile.getInstance().activeSession.islandId;
            questTracker.lastSession = Profile.getInstance().activeSession;
            if (tile.biome == 0)
            {
                GenerateBasicBiomeQuests(relatedStruct);
            }else if(tile.biome == 1)
            {
                GenerateRedBiomeQuests(relatedStruct);
            }
            else if (tile.biome == 2)
            {
                GenerateYellowBiomeQuests(relatedStruct);
            }
            else if (tile.biome == 3)
            {
                GenerateLightblueBiomeQuests(relatedStruct);
            }
           

        }
        // The descriptor prefab is loaded from Resources only once and then reused by every
        // instance through the static field.
        if (tradeGuildDescriptorPrefab == null)
        {
            tradeGuildDescriptorPrefab=Resources.Load("buildinginfo/tradeguild", typeof(GameObject)) as GameObject;
        }
    }

    public static GameObject tradeGuildDescriptorPrefab = null;

    /// <summary>
    /// The mailbox branch offers "check mail" only when the session has new mail; the mail object
    /// is captured when the menu is built. Without a mailbox, building one is offered if the "mbx"
    /// quest targets this island. If there is no "mbx" quest at all, it is offered when flag "8" is
    /// set. The guild task option is disabled when this tile already has a quest or no quest can be
    /// added.
    /// </summary>
    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList options = new BuildingOptionList(TranslationHandler.Translate("guild_welcome_header"), tile);
        Profile p = Profile.getInstance();
        if ((tile as TradeGuildTileStruct).hasMailbox)
        {
            Mail m = Profile.getInstance().activeSession.getNewMail();
            if (m != null)
            {
                options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CHECK_MAIL, TranslationHandler.Translate("check_mail"), delegate ()
                {
                    MailChecker.ReceiveMail(m);
                }));
            }
        }
        else
        {
            QuestGenerator.MultiLayerQuest mbxQuest = p.activeSession.GetQuest("mbx");
            if (mbxQuest != null)
            {
                if (mbxQuest.IsQuestTarget(tile.islandId))
                {
                    options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("build_mailbox"), BuildMailbox, ExplainMailboxPurchase));
                }
            }else if (Profile.getInstance().activeSession.hasFlag("8"))
            {
                options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("build_mailbox"), BuildMailbox, ExplainMailboxPurchase));
            }
        }
        if (p.activeSession.CanAddQuest())
        {
            // The medicine story quest takes precedence; the supply-chain quest is offered only
            // when the medicine one is not available.
            if (MedicineQuestAvailable(tile, p))
            {
                options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_4_name_menu"), OfferAshMedicineQuest, AshMedicineExplanation));
            }
            else if (SupplyChainQuestAvailable(tile, p))
            {
                options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_5_name_menu"), OfferAshSupplyQuest, AshQuestExplanation));
            }
        }
        if (!p.activeSession.HasQuest(tile.islandId, tile.tileId)&&p.activeSession.CanAddQuest())
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("take_guild_task"), OfferQuest, null));
        }
        else
        {
            // The trailing true builds a placeholder entry with no action or explanation, shown in
            // place of the guild task.
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("complete_quest_first"), null, null, true));
        }
        options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("donate_goods"), DonateGoods,ShowDonationHint));
        return options;
    }
    public void OfferQuest()
    {
        // The quest window opens from the close callback, so it appears only after the menu has
        // finished closing.
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate()
        {
            LocalMapScene.instance.questWindow.Show(proposedQuest);
        });
    }
    public void DonateGoods()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
            // Opens the donation screen with a fresh ResourceContainer constructed with 8, so
            // nothing carries over between visits.
            LocalMapScene.instance.OpenDonation(new ResourceContainer(8), 0);
        });
    }
    public void ShowDonationHint()
    {
        // The character is hidden first so the hint anchored to the menu container is not covered.
        BuildingInteractionMenu.activeMenu.HideCharacter();
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate("donate_goods"), TranslationHandler.Translate("donate_goods_explanation"), true, Vector2.up / 2, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, Vector2.right / 2,false);

    }
    public void OfferAshMedicineQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
            // The quest is generated when the option is chosen, not when the menu is built. It
            // uses this tile as origin and the active session.
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateAshMedicineQuest(tile.islandId, tile.tileId, Profile.getInstance().activeSession));
        });
    }
    public void AshMedicineExplanation()
    {
        
        BuildingInteractionMenu.activeMenu.ShowCharacter("ash", TranslationHandler.Translate("quest_4_intro_menu"));
    }
    public void OfferAshSupplyQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateAshIslandBuyQuest(tile.islandId, tile.tileId, Profile.getInstance().activeSession));
        });
    }
    public void AshQuestExplanation()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("ash", TranslationHandler.Translate("quest_5_intro_menu"));
    }
    public void ShowActiveQuestInfo()
    {

    }
    public GameObject getDescriptor()
    {
        // The descriptor comes from ColdwildPoolManager rather than a plain Instantiate, and its
        // first TextMeshPro child gets the translated guild name.
        GameObject mayor = ColdwildPoolManager.Create(tradeGuildDescriptorPrefab, Vector3.zero, Quaternion.identity);
        mayor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_tradeguild");
        return mayor;
    }

    void GenerateRedBiomeQuests(IslandTileStruct relatedStruct)
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;
        int linkedIslandId = relatedStruct.islandId;
        // Relationship level with this tile's faction selects both the item pool and the
        // complexity below.
        int relationshipLevel = map.factions.availableFactions[tile.getFactionKey()].relationshipLevel;
        // Candidates fall back in widening steps. First come unvisited guild islands in this
        // biome; then all guild islands in this biome; then guild islands in any biome. Each step
        // runs only while fewer than two remain.
        List<IslandMapStruct> candidates = map.getUnvisitedIslandsWithBuilding("coldwild_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, -1f, tile.biome);
        if (candidates.Count < 2)
        {
            candidates = map.getIslandsWithBuilding("coldwild_tradeguild", tile.biome);
        }
        if (candidates.Count < 2)
        {
            candidates = map.getIslandsWithBuilding("coldwild_tradeguild", -1);
        }
        linkedIslandId = candidates[Random.Range(0, candidates.Count)].islandId;
        int tileIdOnTarget = map.GetIslandWithId(linkedIslandId).GetFirstTileWithType("coldwild_tradeguild").tileId;
        // Level 1 draws from four goods at medium complexity, level 0 from three goods at basic.
        // Any other level uses dyes and iron ingots at medium.
        if (relationshipLevel == 1)
        {
            proposedQuest = GenerateDeliveryQuest(linkedIslandId, tileIdOnTarget, new string[] { "res_spices", "res_tea", "res_dyes", "res_iron_ingot" }, QuestGenerator.COMPLEXITY.MEDIUM);
        }
        else if (relationshipLevel == 0)
        {
            proposedQuest = GenerateDeliveryQuest(linkedIslandId, tileIdOnTarget, new string[] { "res_spices", "res_tea", "res_iron" }, QuestGenerator.COMPLEXITY.BASIC);

        }
        else
        {
            proposedQuest = GenerateDeliveryQuest(linkedIslandId, tileIdOnTarget, new string[] { "res_dyes", "res_iron_ingot" }, QuestGenerator.COMPLEXITY.MEDIUM);

        }
    }
    void GenerateYellowBiomeQuests(IslandTileStruct relatedStruct)
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;
        int linkedIslandId = relatedStruct.islandId;
        // Uses the same candidate fallback as the red biome; only the item pools and complexities
        // differ.
        int relationshipLevel = map.factions.availableFactions[tile.getFactionKey()].relationshipLevel;
        List<IslandMapStruct> candidates = map.getUnvisitedIslandsWithBuilding("coldwild_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, -1f, tile.biome);
        if (candidates.Count < 2)
        {
            candidates = map.getIslandsWithBuilding("coldwild_tradeguild", tile.biome);
        }
        if (candidates.Count < 2)
        {
            candidates = map.getIslandsWithBuilding("coldwild_tradeguild", -1);
        }
        linkedIslandId = candidates[Random.Range(0, candidates.Count)].islandId;
        int tileIdOnTarget = map.GetIslandWithId(linkedIslandId).GetFirstTileWithType("coldwild_tradeguild").tileId;
        // Level 1 gives a medium quest from four goods, and level 0 a basic one with wheat or
        // spices. Any other level gives an advanced one with medicine or gear.
        if (relationshipLevel == 1)
        {
            proposedQuest = GenerateDeliveryQuest(linkedIslandId, tileIdOnTarget, new string[] { "res_spices", "res_wheat", "res_gem", "res_dyes" }, QuestGenerator.COMPLEXITY.MEDIUM);
        }
        else if (relationshipLevel == 0)
        {
            proposedQuest = GenerateDeliveryQuest(linkedIslandId, tileIdOnTarget, new string[] { "res_wheat", "res_spices" }, QuestGenerator.COMPLEXITY.BASIC);

        }
        else
        {
            proposedQuest = GenerateDeliveryQuest(linkedIslandId, tileIdOnTarget, new string[] {"res_medicine", "res_gear"}, QuestGenerator.COMPLEXITY.ADVANCED);

        }
    }
    /// <summary>
    /// Offered only on biome 0 in a campaign session before flag "0" is set. CanAddQuest is checked
    /// here too, so the method gives a complete answer when called on its own.
    /// </summary>
    public static bool SupplyChainQuestAvailable(IslandTileStruct islandTile, Profile p)
    {
        return p.activeSession.CanAddQuest()&& islandTile.biome == 0 && p.activeSession.isCampaign()&&!p.activeSession.hasFlag("0");
    }
    /// <summary>
    /// Available on biome 1 once flag "4" is set and until flag "5" is set.
    /// </summary>
    public static bool MedicineQuestAvailable(IslandTileStruct islandTile,Profile p)
    {
        return p.activeSession.CanAddQuest() && islandTile.biome == 1&&p.activeSession.hasFlag("4")&&!p.activeSession.hasFlag("5");
    }
    void GenerateLightblueBiomeQuests(IslandTileStruct relatedStruct)
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;
        int linkedIslandId = relatedStruct.islandId;
        // Same candidate fallback as the other biomes.
        int relationshipLevel = map.factions.availableFactions[tile.getFactionKey()].relationshipLevel;
        List<IslandMapStruct> candidates = map.getUnvisitedIslandsWithBuilding("coldwild_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, -1f, tile.biome);
        if (candidates.Count < 2)
        {
            candidates = map.getIslandsWithBuilding("coldwild_tradeguild", tile.biome);
        }
        if (candidates.Count < 2)
        {
            candidates = map.getIslandsWithBuilding("coldwild_tradeguild", -1);
        }
        linkedIslandId = candidates[Random.Range(0, candidates.Count)].islandId;
        int tileIdOnTarget = map.GetIslandWithId(linkedIslandId).GetFirstTileWithType("coldwild_tradeguild").tileId;
        // Level 1 gives medium wheat or flour, and level 0 basic wheat or tea. Other levels give
        // advanced flour, glass or medicine.
        if (relationshipLevel == 1)
        {
            proposedQuest = GenerateDeliveryQuest(linkedIslandId, tileIdOnTarget, new string[] { "res_wheat", "res_flour" ,},QuestGenerator.COMPLEXITY.MEDIUM);
        }
        else if (relationshipLevel == 0)
        {
            proposedQuest = GenerateDeliveryQuest(linkedIslandId, tileIdOnTarget, new string[] { "res_wheat", "res_tea" }, QuestGenerator.COMPLEXITY.BASIC);

        }
        else
        {
            proposedQuest = GenerateDeliveryQuest(linkedIslandId, tileIdOnTarget, new string[] {"res_flour", "res_glass","res_medicine"}, QuestGenerator.COMPLEXITY.ADVANCED);

        }
    }
    void GenerateBasicBiomeQuests(IslandTileStruct relatedStruct)
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;
        int linkedIslandId = relatedStruct.islandId;
        int relationshipLevel = map.factions.availableFactions[tile.getFactionKey()].relationshipLevel;
        List<IslandMapStruct> candidates;
        // At level 0, unvisited guild islands within 990 of the ship are gathered. Those whose
        // first tile's biome differs from this guild's biome are then removed, iterating backwards
        // so RemoveAt does not skip entries.
        if (relationshipLevel == 0)
        {
            candidates = map.getUnvisitedIslandsWithBuilding("coldwild_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, 990f, -1);
            for (int i = candidates.Count - 1; i >= 0; i--)
            {
                if (candidates[i].tiles[0].biome != relatedStruct.biome)
                {
                    candidates.RemoveAt(i);
                }
            }
        }else if (Profile.getInstance().activeSession.getPlayerShip().isBeginnerShip())
        {
            candidates = map.getUnvisitedIslandsWithBuilding("coldwild_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, tile.biome, -1);
        }
        else
        {
            candidates = map.getUnvisitedIslandsWithBuilding("coldwild_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, -1f, -1);
        }
        // For a beginner ship this replaces the list gathered above with every guild island in
        // this tile's biome.
        if (Profile.getInstance().activeSession.getPlayerShip().isBeginnerShip())
        {
            candidates = map.getIslandsWithBuilding("coldwild_tradeguild",tile.biome);
        }
        // With fewer than two candidates, every guild island in any biome is used.
        if (candidates.Count < 2)
        {
            Debug.Log(" No relevant unvisited islands found ");
            candidates = map.getIslandsWithBuilding("coldwild_tradeguild", -1);
        }
        // All is true on an empty list, so this return covers both no candidates and only this
        // island; proposedQuest is then left unchanged. Returning here also keeps the loop below
        // from spinning forever.
        if (candidates.All(c => c.islandId == relatedStruct.islandId)) return;
        // linkedIslandId starts as this island's id, so at least one draw is made and the loop
        // ends only on a different island.
        while(linkedIslandId == relatedStruct.islandId)
        {
            linkedIslandId = candidates[Random.Range(0, candidates.Count)].islandId;
        }
        int tileIdOnTarget = map.GetIslandWithId(linkedIslandId).GetFirstTileWithType("coldwild_tradeguild").tileId;
        // Level 0 gives a letter quest from this guild to the linked one. Levels 1 to 3 flip a
        // coin between delivering to this guild itself or to the linked guild. Any other level
        // sets no quest.
        if (relationshipLevel == 0)
        {
            proposedQuest = QuestGenerator.GenerateLetterQuest(relatedStruct.islandId, relatedStruct.tileId, linkedIslandId, tileIdOnTarget);
        }
        else if (relationshipLevel == 1)
        {
            if (Random.Range(0, 2) == 0)
            {
                proposedQuest = GenerateBasicFetchQuest(tile.islandId, tile.tileId);
            }
            else
            {
                proposedQuest = GenerateBasicFetchQuest(linkedIslandId, tileIdOnTarget);
            }
        }
        else if (relationshipLevel == 2)
        {
            if (Random.Range(0, 2) == 0)
            {
                proposedQuest = GenerateIntermediateFetchQuest(tile.islandId, tile.tileId);
            }
            else
            {
                proposedQuest = GenerateIntermediateFetchQuest(linkedIslandId, tileIdOnTarget);
            }
        }
        else if (relationshipLevel == 3)
        {
            if (Random.Range(0, 2) == 0)
            {
                proposedQuest = GenerateAdvancedFetchQuest(tile.islandId, tile.tileId);
            }
            else
            {
                proposedQuest = GenerateAdvancedFetchQuest(linkedIslandId, tileIdOnTarget);
            }
        }
    }

    /// <summary>
    /// The quest has between one and min(2, possibleItems.Length) distinct items; a one-item pool
    /// always yields one. Each amount is drawn from half the item's max stack size up to the full
    /// size. For example, a max stack of 20 gives 10 to 20 and a max of 1 gives 0 or 1. The quest
    /// always starts at this tile.
    /// </summary>
    public QuestGenerator.Quest GenerateDeliveryQuest(int targetIsland, int targetTile,string[] possibleItems, QuestGenerator.COMPLEXITY assumedComplexity)
    {
        int limit = Mathf.Min(2, possibleItems.Length);
        ResourceContainer.StoredItem[] items = new ResourceContainer.StoredItem[Random.Range(1, limit + 1)];
        List<int> takenOptions = new List<int>();
        for (int i = 0; i < items.Length; i++)
        {
            int n = Random.Range(0, possibleItems.Length);
            // Redrawing until an unused index comes up keeps items distinct. It ends because at
            // most two of at least as many options are taken.
            while (takenOptions.Contains(n))
            {
                n = Random.Range(0, possibleItems.Length);
            }
            takenOptions.Add(n);
            int maxSize = ResourceLoader.GetMaxStackSize(possibleItems[n]);
            items[i] = new ResourceContainer.StoredItem(possibleItems[n], Random.Range(maxSize/2, maxSize+1));
        }
        return QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, targetIsland, targetTile, assumedComplexity, items);
    }


    public QuestGenerator.Quest GenerateBasicFetchQuest(int targetIsland, int targetTile)
    {
        // One or two items, since Random.Range with ints excludes the upper bound.
        ResourceContainer.StoredItem[] items = new ResourceContainer.StoredItem[Random.Range(1, 3)];
        List<int> taken = new List<int>();
        for (int i = 0; i < items.Length; i++)
        {
            // Four item types with distinct picks per quest; the switch covers 0 to 3, so items[i]
            // is always set.
            int chosenType = Random.Range(0, 4);
            while (taken.Contains(chosenType))
            {
                chosenType = Random.Range(0, 4);
            }
            taken.Add(chosenType);
            switch (chosenType)
            {
                case 0:
                    // The amount is base times a roll of 1 to 3, divided by the item count with
                    // integer division. With two items and a roll of 3, wood gives 5*3/2 = 7. An
                    // apple roll of 1 with two items gives 8/2 = 4.
                    items[i] = new ResourceContainer.StoredItem("res_wood", 5 * Random.Range(1, 4) / items.Length);
                    break;
                case 1:
                    items[i] = new ResourceContainer.StoredItem("res_apple", 8 * Random.Range(1, 4) / items.Length);
                        break;
                case 2:
                    items[i] = new ResourceContainer.StoredItem("res_stone", 4 * Random.Range(1, 4) / items.Length);
                    break;
                case 3:
                    items[i] = new ResourceContainer.StoredItem("res_sand", 10 * Random.Range(1, 4) / items.Length);
                    break;
            }
            // Amounts above the item's max stack size are clamped down to it.
            int maxSize = ResourceLoader.GetMaxStackSize(items[i].key);
            if(items[i].amount > maxSize)
            {
                items[i].amount = maxSize;
            }
        }
        return QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, targetIsland, targetTile, QuestGenerator.COMPLEXITY.BASIC, items);
    }

    public QuestGenerator.Quest GenerateIntermediateFetchQuest(int targetIsland, int targetTile)
    {
        // One or two items, as in the basic version, but drawn from processed goods at medium
        // complexity.
        ResourceContainer.StoredItem[] items = new ResourceContainer.StoredItem[Random.Range(1, 3)];
        List<int> taken = new List<int>();
        for (int i = 0; i < items.Length; i++)
        {
            int chosenType = Random.Range(0, 4);
            while (taken.Contains(chosenType))
            {
                chosenType = Random.Range(0, 4);
            }
            taken.Add(chosenType);
            switch (chosenType)
            {
                case 0:
                    items[i] = new ResourceContainer.StoredItem("res_brick", 5 * Random.Range(1, 5) / items.Length);
                    break;
                case 1:
                    // Iron ingot has the smallest base. With two items and a roll of 1 it gives
                    // 2*1/2 = 1.
                    items[i] = new ResourceContainer.StoredItem("res_iron_ingot", 2 * Random.Range(1, 4) / items.Length);
                    break;
                case 2:
                    items[i] = new ResourceContainer.StoredItem("res_glass", 6 * Random.Range(1, 5) / items.Length);
                    break;
                case 3:
                    items[i] = new ResourceContainer.StoredItem("res_flour", 5 * Random.Range(1, 4) / items.Length);
                    break;
            }
            int maxSize = ResourceLoader.GetMaxStackSize(items[i].key);
            if (items[i].amount > maxSize)
            {
                items[i].amount = maxSize;
            }
        }
        return QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, targetIsland, targetTile, QuestGenerator.COMPLEXITY.MEDIUM, items);
    }

    public QuestGenerator.Quest GenerateAdvancedFetchQuest(int targetIsland, int targetTile)
    {
        // Exactly one item, so the divisor is 1 and the taken list never forces a redraw.
        ResourceContainer.StoredItem[] items = new ResourceContainer.StoredItem[1];
        List<int> taken = new List<int>();
        for (int i = 0; i < items.Length; i++)
        {
            int chosenType = Random.Range(0, 2);
            while (taken.Contains(chosenType))
            {
                chosenType = Random.Range(0, 2);
            }
            taken.Add(chosenType);
            switch (chosenType)
            {
                case 0:
                    // A bottle gives 10, 20 or 30 and a gear gives 5 to 20 in steps of 5, both
                    // before clamping to the max stack size.
                    items[i] = new ResourceContainer.StoredItem("res_bottle", 10 * Random.Range(1, 4) / items.Length);
                    break;

                case 1:
                    items[i] = new ResourceContainer.StoredItem("res_gear", 5 * Random.Range(1, 5) / items.Length);
                    break;
            }
            int maxSize = ResourceLoader.GetMaxStackSize(items[i].key);
            if (items[i].amount > maxSize)
            {
                items[i].amount = maxSize;
            }
        }
        return QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, targetIsland, targetTile, QuestGenerator.COMPLEXITY.ADVANCED, items);
    }
    /// <summary>
    /// Five iron ingots and five lumber. BuildMailbox uses this for the affordability check and the
    /// purchase, and ExplainMailboxPurchase uses it for the hint.
    /// </summary>
    static readonly ResourceCostHint.ResourceCostRecord[] mailboxCosts = new ResourceCostHint.ResourceCostRecord[]
{
        new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_iron_ingot"),
        new ResourceCostHint.ResourceCostRecord(5,ResourceCostHint.ResourceCostRecord.resType.item,"res_lumber")
};

    public void BuildMailbox()
    {
        GameSession s = Profile.getInstance().activeSession;
        // Affordability is checked against the session resources together with the ship's main
        // container, the same pair Purchase draws from.
        if (ResourceCostHint.CanAfford(mailboxCosts, s.resources, s.getPlayerShip().mainShipContainer))
        {
            BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
            {
                Debug.Log("Installed mailbox");
                // Costs are deducted inside the close callback, so nothing is spent until the menu
                // has closed.
                ResourceCostHint.Purchase(mailboxCosts, s.resources, s.getPlayerShip().mainShipContainer);
                string fkey = tile.getFactionKey();
				
				// Reputation is raised by 200 only when the tile has a faction key. The rank panel
				// shows only if the increase was actually applied (amount above zero).
				if(fkey != string.Empty)
				{
					FactionRelationship.Faction.ReputationIncreaseResult res = s.currentMap.factions.availableFactions[fkey].IncreaseReputation(200);
					if(res.amount > 0)
					{
						FactionPanel.activeFactionPanel.Show(string.Format(TranslationHandler.Translate("reputation_rank"), s.currentMap.factions.availableFactions[fkey].factionName, TranslationHandler.Translate(res.repLevel.relationshipLevelNameKey)),3f,res,true);
					}
				}
                (tile as TradeGuildTileStruct).InstallMailbox();
                // Observers on the "mail" channel are notified after the mailbox flag is set, so
                // they see the installed mailbox.
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mail", new ObserverEngine.ObserverMessage("mailbox_built"));
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1, 1, 1, true, false, false, false, 0.1f);
            });
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_mailbox"), false, false);
        }
    }
    public void ExplainMailboxPurchase()
    {
        // The hint is titled with the translated building type and an empty body. The returned
        // object's ResourceCostHint is then filled with the mailbox cost against the player's
        // current stocks.
        GameObject hint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate(tile.buildingType), string.Empty, true, Vector2.up / 2, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, Vector2.right / 2,false);
        hint.GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate("construct_mailbox"),TranslationHandler.Translate("construct_mailbox_description"),mailboxCosts,Profile.getInstance().activeSession.resources,Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }
}
