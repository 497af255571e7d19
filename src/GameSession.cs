/// <summary>
/// Holds the state of one playthrough: money, the fleet with the player's ship at index 0, the
/// current map, quests, flags, mail and notes, captain, economy and session settings. A new game
/// runs init, which builds fresh subsystems and the starting ship; when map generation is skipped,
/// AssignMap then places that ship and sets the start flags. Load reads every section in the order
/// Save writes it and patches older save versions, but it loads into the existing resources and
/// priceDiscovery objects, so those must already exist, as init creates them. Quest, mail and
/// tutorial changes notify the ObserverEngine singleton.
/// </summary>
public class GameSession
{
    /// <summary>
    /// Upper bound on quest slots. CanAddQuest and AddQuest treat the first entries of questList up
    /// to this count as slots, and a null entry counts as a free slot.
    /// </summary>
    public const int MAX_QUEST_AMOUNT = 4;
    
    public bool gameStarted;
    public float gameTime;
    /// <summary>
    /// Fuel used by caravans; getCaravanMaintenance rounds it and adds it without the maintenance
    /// multiplier.
    /// </summary>
    public float caravanFuelConsumed;
    public ResourceHolder resources;
    /// <summary>
    /// Index 0 is the player's ship, as used by getPlayerShip, SetPlayerShip, init and AssignMap.
    /// </summary>
    public System.Collections.Generic.List<ShipData> ships;
    public GameMap currentMap;
    /// <summary>
    /// Set to the capital island's id by init and AssignMap, and saved right after the map.
    /// </summary>
    public int islandId;
    public Economy economy;
    public PriceDiscovery priceDiscovery;
    public InGameTimer timer;
    /// <summary>
    /// Entries may be null to mark a free slot, which AddQuest refills before it appends.
    /// </summary>
    public System.Collections.Generic.List<QuestGenerator.Quest> questList;
    /// <summary>
    /// Checked through hasFlag; AssignMap, Load and ReadMail add entries, and Load's version
    /// upgrades add entries that older saves lack.
    /// </summary>
    public System.Collections.Generic.List<string> flagList;
    public System.Collections.Generic.List<Mail> playerMail;
    public System.Collections.Generic.List<Mail> playerNotes;
    public Captain captain;
    public System.Collections.Generic.List<string> markedItems;
    public SessionPreferences preferences;
    public bool dailyActionTaken;
    public GameSession.CURRENT_SCREEN currentScreen;
    public GameSession.SessionSettings sessionSettings;

    /// <summary>
    /// The setter is private, so outside code changes the step through SetStep; init and Load
    /// assign it directly without sending a message.
    /// </summary>
    public GameSession.TUTORIAL_STEP tutorialStep { get; private set; }

    /// <summary>
    /// Passing false for sendMessage skips the objrefresh message on the objectives channel, so
    /// objective listeners are not told about that change.
    /// </summary>
    public void SetStep(GameSession.TUTORIAL_STEP newStep, bool sendMessage = true)
    {
        tutorialStep = newStep;
        if (sendMessage)
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("objectives", new ObserverEngine.ObserverMessage("objrefresh"));
    }

    /// <summary>
    /// On a campaign map whose top condition bundles several, the requested type is looked up
    /// inside the bundle; otherwise the single top condition is returned only if its type matches.
    /// Example: asking for BUILD_A_LIGHTHOUSE on a map whose only condition has that type returns
    /// it, while a map with no condition, or a bundle without that type, gives null.
    /// </summary>
    public Wincondition GetMajorGoal(Wincondition.ConditionType conditionType)
    {
        if (currentMap.gamemodeSettings.wincondition != null)
        {
            if (currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
            {
                Wincondition condition = currentMap.gamemodeSettings.GetCondition(conditionType);
                if (condition != null)
                    return condition;
            }
            else if (currentMap.gamemodeSettings.wincondition.conditionType == conditionType)
                return currentMap.gamemodeSettings.wincondition;
        }
        return null;
    }

    public void init(bool skipMapGeneration, GameSession.SessionSettings _sessionSettings) {
        this.gameStarted = false;
        this.playerMail = new System.Collections.Generic.List<Mail>();
        this.playerNotes = new System.Collections.Generic.List<Mail>();
        this.economy = new Economy();
        // Demand is filled from the active resource loader right away, so the economy works before
        // any save data exists; Load does the same for saves older than version 7.
        this.economy.PopulateDemand(ResourceLoader.activeLoader);
        this.priceDiscovery = new PriceDiscovery();
        this.timer = new InGameTimer(InGameTimer.DAYS_IN_A_WEEK, InGameTimer.SECONDS_IN_A_DAY);
        this.preferences = new SessionPreferences();
        this.ships = new System.Collections.Generic.List<ShipData>();
        this.captain = new Captain();
        this.flagList = new System.Collections.Generic.List<string>();
        this.markedItems = new System.Collections.Generic.List<string>();
        this.questList = new System.Collections.Generic.List<QuestGenerator.Quest>();
        this.resources = new ResourceHolder();
        this.sessionSettings = _sessionSettings;
        // Starting gold comes from the settings, so sessionSettings has to be assigned before this
        // line.
        this.resources.ChangeMoneyBy(this.sessionSettings.startingGold);
        if (!skipMapGeneration)
        {
            this.currentMap = MapGenerator.Generate(6, 6, new GameMap.MapSettings());
            this.ships.Add(ShipGenerator.GenerateShip(this.sessionSettings.startingShip));
        }
        else
            this.ships.Add(ShipGenerator.GenerateShip(this.sessionSettings.startingShip));
        // The player's ship starts docked, holds 10 res_battery and is manned with its optimal
        // crew.
        this.ships[0].docked = true;
        this.ships[0].mainShipContainer.Add("res_battery", 10, 500);
        this.ships[0].crew = this.ships[0].optimalCrew;
        // Without a generated map there is no capital to place the ship at; AssignMap sets the
        // position and islandId once a map is supplied.
        if (!skipMapGeneration)
        {
            this.ships[0].mapPosition = this.currentMap.capitalIsland.mapPos;
            this.islandId = this.currentMap.capitalIsland.islandId;
        }
        // Assigned directly rather than through SetStep, so setup sends no objectives message.
        this.tutorialStep = GameSession.TUTORIAL_STEP.START_SHOW_INTRO;
    }

    /// <summary>
    /// Gives the same answer as AddQuest without changing the list. It is true if a null entry lies
    /// among the first MAX_QUEST_AMOUNT entries or the list is still shorter than that. Example:
    /// [q, null, q] gives true from the null, and four non-null quests give false.
    /// </summary>
    public bool CanAddQuest()
    {
        for (int index = 0; index < this.questList.Count && index < MAX_QUEST_AMOUNT; ++index)
        {
            if (this.questList[index] == null)
                return true;
        }
        return this.questList.Count < MAX_QUEST_AMOUNT;
    }

    public bool AddQuest(QuestGenerator.Quest quest)
    {
        bool added = false;
        // A null slot is reused first, which leaves the other quests at their indices; the quest
        // is appended only when no slot within the limit is free.
        for (int index = 0; index < this.questList.Count && index < MAX_QUEST_AMOUNT; ++index)
        {
            if (this.questList[index] == null)
            {
                this.questList[index] = quest;
                added = true;
                break;
            }
        }
        if (!added && this.questList.Count < MAX_QUEST_AMOUNT)
        {
            this.questList.Add(quest);
            added = true;
        }
        // False when every slot is full; the quest is then stored nowhere.
        return added;
    }

    /// <summary>
    /// Advances the current step of each multi-layer quest in response to msg. Mailbox steps count
    /// only mailbox_built messages. Build and buy-island steps ignore msg and complete whenever
    /// getIslandsWithBuilding for the step's charLine returns an island owned by the player.
    /// </summary>
    public void CheckPlotQuests(string msg)
    {
        bool stepCompleted = false;
        foreach (QuestGenerator.Quest quest in this.questList)
        {
            if (quest != null && quest.qType == QuestGenerator.QUEST_TYPE.MULTILAYER)
            {
                QuestGenerator.MultiLayerQuest multiLayerQuest = (QuestGenerator.MultiLayerQuest) quest;
                QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP currentStep = multiLayerQuest.GetCurrentStep();
                if (currentStep != null)
                {
                    switch (currentStep.stepType)
                    {
                        case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.MAILBOX_BUILDING:
                            if (msg == "mailbox_built")
                            {
                                QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING mailboxStep = currentStep as QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING;
                                // Each mailbox_built message adds one. Below the target, the
                                // quest-done sound plays and a toast shows the step description.
                                // Reaching the target completes the step instead, with no toast.
                                // Example: with 3 needed, going from 1 to 2 shows the toast, and
                                // going from 2 to 3 completes the step.
                                ++mailboxStep.mailboxesBuilt;
                                if (mailboxStep.mailboxesBuilt >= mailboxStep.mailboxesNeeded)
                                {
                                    multiLayerQuest.CompleteStep(Profile.getInstance());
                                    stepCompleted = true;
                                    // This break leaves only the switch, so the remaining quests
                                    // are still checked.
                                    break;
                                }
                                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questDone, 1f, 1f, 1f);
                                ToastPanel.activeToastPanel.Show(currentStep.GetDescription(Profile.getInstance().activeSession.currentMap));
                                break;
                            }
                            break;
                        case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.BUILD_BUILDING:
                        case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.BUY_ISLAND:
                            // Build and buy steps share this ownership check. The inner break
                            // stops only the island scan, and the outer loop goes on to the next
                            // quest.
                            foreach (IslandMapStruct islandMapStruct in this.currentMap.getIslandsWithBuilding(currentStep.charLine, -1))
                            {
                                if (islandMapStruct.ownership == IslandMapStruct.Ownership.ByPlayer)
                                {
                                    multiLayerQuest.CompleteStep(Profile.getInstance());
                                    stepCompleted = true;
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
        }
        // After any completion the method calls itself with an empty message, so newly current
        // steps that owned islands already satisfy complete at once. Mailbox steps cannot match
        // the empty message. The recursion ends on the first pass that completes nothing.
        if (!stepCompleted)
            return;
        this.CheckPlotQuests(string.Empty);
    }

    public void RemoveQuest(QuestGenerator.Quest quest) => this.questList.Remove(quest);

    /// <summary>
    /// A tileId of -1 matches any tile of the origin island. Example: HasQuest(3, -1) is true for a
    /// quest from island 3, tile 7, but HasQuest(3, 5) is false for it.
    /// </summary>
    public bool HasQuest(int islandId, int tileId)
    {
        for (int index = 0; index < this.questList.Count; ++index)
        {
            if (this.questList[index].originIslandId == islandId && (this.questList[index].originIslandTile == tileId || tileId == -1))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Finds a multi-layer quest by its specialIndex. Other quest types are skipped, and null means
    /// no match.
    /// </summary>
    public QuestGenerator.MultiLayerQuest GetQuest(string key)
    {
        for (int index = 0; index < this.questList.Count; ++index)
        {
            if (this.questList[index].qType == QuestGenerator.QUEST_TYPE.MULTILAYER)
            {
                QuestGenerator.MultiLayerQuest multiLayerQuest = this.questList[index] as QuestGenerator.MultiLayerQuest;
                if (multiLayerQuest.specialIndex == key)
                    return multiLayerQuest;
            }
        }
        return null;
    }

    /// <summary>
    /// Expects ships to hold at least one entry, as init and AssignMap also do.
    /// </summary>
    public ShipData getPlayerShip() => this.ships[0];

    /// <summary>
    /// The new ship takes over the old ship's map position, so swapping ships does not move the
    /// player on the map. With transferItems set, the contents of the old main container move into
    /// the new ship's container before the old ship leaves slot 0.
    /// </summary>
    public void SetPlayerShip(ShipData ship, bool transferItems = true)
    {
        // Read before the swap because slot 0 is overwritten below.
        UnityEngine.Vector2 mapPosition = this.ships[0].mapPosition;
        ShipData previousShip = this.ships[0];
        if (previousShip != null && transferItems)
            previousShip.mainShipContainer.MoveItems(ship.mainShipContainer);
        this.ships[0] = ship;
        this.ships[0].mapPosition = mapPosition;
    }

    /// <summary>
    /// A flat 5 scaled by the session multiplier; a multiplier of 2 gives 10.
    /// </summary>
    public int getCrewSalary() => 5 * this.sessionSettings.maintenanceCostMultiplier;

    /// <summary>
    /// Sums, over every caravan office tile on player-owned islands, each listed ship's
    /// maintenanceCost plus 2 per optimal crew member. It scales that sum by the multiplier and
    /// then adds the rounded fuel, which is not scaled. Example: two ships costing 10 with a crew
    /// of 3 give 2 × 16 = 32; multiplier 2 makes 64, and fuel of 12.6 rounds to 13, for 77.
    /// </summary>
    public int getCaravanMaintenance()
    {
        int shipMaintenance = 0;
        for (int islandIndex = 0; islandIndex < this.currentMap.islands.Count; ++islandIndex)
        {
            if (this.currentMap.islands[islandIndex].ownership == IslandMapStruct.Ownership.ByPlayer)
            {
                for (int tileIndex = 0; tileIndex < this.currentMap.islands[islandIndex].tiles.Count; ++tileIndex)
                {
                    if (this.currentMap.islands[islandIndex].tiles[tileIndex].buildingType == "coldwild_caravan_office")
                    {
                        // The cast expects every tile with this building type to be a
                        // ShippingOfficeTileStruct.
                        foreach (ShipData availableShip in (this.currentMap.islands[islandIndex].tiles[tileIndex] as ShippingOfficeTileStruct).availableShipList)
                            shipMaintenance += availableShip.maintenanceCost + availableShip.optimalCrew * 2;
                    }
                }
            }
        }
        return UnityEngine.Mathf.RoundToInt(this.caravanFuelConsumed) + shipMaintenance * this.sessionSettings.maintenanceCostMultiplier;
    }

    /// <summary>
    /// Each player-owned island costs 2, plus 3 per person assigned across its tiles, and the total
    /// is scaled by the multiplier. Example: one owned island with 1 and 2 people assigned costs 2
    /// + 3 + 6 = 11, or 22 at multiplier 2.
    /// </summary>
    public int getBaseMaintenance()
    {
        int maintenance = 0;
        for (int islandIndex = 0; islandIndex < this.currentMap.islands.Count; ++islandIndex)
        {
            if (this.currentMap.islands[islandIndex].ownership == IslandMapStruct.Ownership.ByPlayer)
            {
                maintenance += 2;
                for (int tileIndex = 0; tileIndex < this.currentMap.islands[islandIndex].tiles.Count; ++tileIndex)
                    maintenance += this.currentMap.islands[islandIndex].tiles[tileIndex].peopleAssigned * 3;
            }
        }
        return maintenance * this.sessionSettings.maintenanceCostMultiplier;
    }

    /// <summary>
    /// Hands the check to each quest's own IsQuestTarget and stops at the first match.
    /// </summary>
    public bool IsQuestTarget(int islandId)
    {
        for (int index = 0; index < this.questList.Count; ++index)
        {
            if (this.questList[index].IsQuestTarget(islandId))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Matches on each quest's target island and tile, whereas HasQuest uses the origin. It returns
    /// null instead of an empty list when nothing matches, so callers have to check for null.
    /// </summary>
    public System.Collections.Generic.List<QuestGenerator.Quest> GetQuest(
      int islandId,
      int tileId)
    {
        System.Collections.Generic.List<QuestGenerator.Quest> matchingQuests = new System.Collections.Generic.List<QuestGenerator.Quest>();
        for (int index = 0; index < this.questList.Count; ++index)
        {
            if (this.questList[index] != null && this.questList[index].GetTargetIslandId() == islandId && this.questList[index].GetTargetTileId() == tileId)
                matchingQuests.Add(this.questList[index]);
        }
        return matchingQuests.Count <= 0 ? null : matchingQuests;
    }

    /// <summary>
    /// Moves the player's ship to the new map's capital and sets islandId from it. The start flags
    /// depend on the win conditions: with no condition, SD and HR are added; with no lighthouse
    /// condition, LR, SD and HR are added; with a lighthouse condition but no campaign-multiple
    /// one, SD and HR are added; with both present, no flag is added.
    /// </summary>
    public void AssignMap(GameMap gameMap)
    {
        this.currentMap = gameMap;
        this.ships[0].mapPosition = this.currentMap.capitalIsland.mapPos;
        this.islandId = this.currentMap.capitalIsland.islandId;
        bool addSdAndHrFlags = false;
        if (gameMap.gamemodeSettings.wincondition == null)
            addSdAndHrFlags = true;
        else if (gameMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) == null)
        {
            this.flagList.Add("LR");
            addSdAndHrFlags = true;
        }
        else if (gameMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) == null)
            addSdAndHrFlags = true;
        if (!addSdAndHrFlags)
            return;
        this.flagList.Add("SD");
        this.flagList.Add("HR");
    }

    /// <summary>
    /// Reads the sections in exactly the order Save writes them, and loadedSaveVer decides which
    /// sections older saves contain. resources and priceDiscovery load into the objects already
    /// present; every other section is rebuilt.
    /// </summary>
    public void Load(System.IO.BinaryReader reader, int loadedSaveVer)
    {
        this.gameStarted = reader.ReadBoolean();
        this.gameTime = reader.ReadSingle();
        this.resources.Load(reader, loadedSaveVer);
        int shipCount = reader.ReadInt32();
        this.ships = new System.Collections.Generic.List<ShipData>(shipCount);
        for (int index = 0; index < shipCount; ++index)
            this.ships.Add(new ShipData(reader, loadedSaveVer));
        this.currentMap = new GameMap(reader, loadedSaveVer);
        this.islandId = reader.ReadInt32();
        this.timer = new InGameTimer(reader, loadedSaveVer);
        // Saves before version 6 carry no preferences, so defaults are used.
        this.preferences = loadedSaveVer < 6 ? new SessionPreferences() : new SessionPreferences(reader, loadedSaveVer);
        int questCount = reader.ReadInt32();
        this.questList = new System.Collections.Generic.List<QuestGenerator.Quest>();
        for (int index = 0; index < questCount; ++index)
        {
            // The type tag that Save writes before each quest picks the subclass to construct;
            // that quest's own Load then reads the rest.
            switch ((QuestGenerator.QUEST_TYPE) reader.ReadInt32())
            {
                case QuestGenerator.QUEST_TYPE.FETCH:
                    this.questList.Add(new QuestGenerator.FetchQuest());
                    break;
                case QuestGenerator.QUEST_TYPE.MULTILAYER:
                    this.questList.Add(new QuestGenerator.MultiLayerQuest());
                    break;
                case QuestGenerator.QUEST_TYPE.TRAVEL:
                    this.questList.Add(new QuestGenerator.TravelQuest());
                    break;
            }
            this.questList[index].Load(reader, loadedSaveVer);
        }
        int flagCount = reader.ReadInt32();
        this.flagList = new System.Collections.Generic.List<string>();
        for (int index = 0; index < flagCount; ++index)
            this.flagList.Add(reader.ReadString());
        if (this.flagList.Contains("SB") && !this.flagList.Contains("6"))
            this.flagList.Add("6");
        // Saves older than version 15 get HR, SD and CO. They also get LR when the map has no
        // lighthouse condition or when that condition has already triggered.
        if (loadedSaveVer < 15)
        {
            if (!this.flagList.Contains("HR"))
                this.flagList.Add("HR");
            if (!this.flagList.Contains("SD"))
                this.flagList.Add("SD");
            if (!this.flagList.Contains("CO"))
                this.flagList.Add("CO");
            if (this.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) != null)
            {
                if (this.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).triggered && !this.flagList.Contains("LR"))
                    this.flagList.Add("LR");
            }
            else
                this.flagList.Add("LR");
        }
        this.markedItems = new System.Collections.Generic.List<string>();
        // Marked items are stored only from version 4 on; older saves start with an empty list.
        if (loadedSaveVer >= 4)
        {
            int markedItemCount = reader.ReadInt32();
            for (int index = 0; index < markedItemCount; ++index)
                this.markedItems.Add(reader.ReadString());
        }
        this.captain = new Captain(reader, loadedSaveVer);
        // Saves before version 7 hold no economy data, so fresh demand is built from the active
        // loader, as in init.
        if (loadedSaveVer < 7)
        {
            this.economy = new Economy();
            this.economy.PopulateDemand(ResourceLoader.activeLoader);
        }
        else
            this.economy = new Economy(reader, loadedSaveVer);
        this.tutorialStep = (GameSession.TUTORIAL_STEP) reader.ReadInt32();
        // A version 0 save is treated as past the tutorial and gets the SD flag, which overrides
        // the step just read.
        if (loadedSaveVer == 0)
        {
            this.tutorialStep = GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY;
            this.flagList.Add("SD");
        }
        this.dailyActionTaken = reader.ReadBoolean();
        this.currentScreen = (GameSession.CURRENT_SCREEN) reader.ReadInt32();
        this.priceDiscovery.Load(reader, loadedSaveVer);
        // Before version 13 the settings are not stored. They default to the starter ship, 150
        // gold and stable prices, and the constructor adds a multiplier of 1 and freeFF false.
        // From version 13 on, the stored values overwrite those defaults.
        if (loadedSaveVer >= 13)
        {
            this.sessionSettings = new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true);
            this.sessionSettings.Load(reader, loadedSaveVer);
        }
        else
            this.sessionSettings = new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true);
        this.playerMail = new System.Collections.Generic.List<Mail>();
        this.playerNotes = new System.Collections.Generic.List<Mail>();
        // Mail and notes are stored only from version 15 on; older saves keep the empty lists
        // created above.
        if (loadedSaveVer < 15)
            return;
        int mailCount = reader.ReadInt32();
        for (int index = 0; index < mailCount; ++index)
            this.playerMail.Add(new Mail(reader, loadedSaveVer));
        int noteCount = reader.ReadInt32();
        for (int index = 0; index < noteCount; ++index)
            this.playerNotes.Add(new Mail(reader, loadedSaveVer));
    }

    /// <summary>
    /// Always writes the newest layout, including every section that Load skips for old versions.
    /// Any change to the order here must be matched in Load.
    /// </summary>
    public void Save(System.IO.BinaryWriter writer)
    {
        writer.Write(this.gameStarted);
        writer.Write(this.gameTime);
        this.resources.Save(writer);
        writer.Write(this.ships.Count);
        for (int index = 0; index < this.ships.Count; ++index)
            this.ships[index].Save(writer);
        this.currentMap.Save(writer);
        writer.Write(this.islandId);
        this.timer.Save(writer);
        this.preferences.Save(writer);
        writer.Write(this.questList.Count);
        for (int index = 0; index < this.questList.Count; ++index)
        {
            // The type comes first so that Load can construct the right quest subclass.
            writer.Write((int) this.questList[index].qType);
            this.questList[index].Save(writer);
        }
        writer.Write(this.flagList.Count);
        for (int index = 0; index < this.flagList.Count; ++index)
            writer.Write(this.flagList[index]);
        writer.Write(this.markedItems.Count);
        for (int index = 0; index < this.markedItems.Count; ++index)
            writer.Write(this.markedItems[index]);
        this.captain.Save(writer);
        this.economy.Save(writer);
        writer.Write((int) this.tutorialStep);
        writer.Write(this.dailyActionTaken);
        writer.Write((int) this.currentScreen);
        this.priceDiscovery.Save(writer);
        this.sessionSettings.Save(writer);
        writer.Write(this.playerMail.Count);
        for (int index = 0; index < this.playerMail.Count; ++index)
            this.playerMail[index].Save(writer);
        writer.Write(this.playerNotes.Count);
        for (int index = 0; index < this.playerNotes.Count; ++index)
            this.playerNotes[index].Save(writer);
    }

    /// <summary>
    /// A base of 5 build tiles plus the level of the island expansion skill; level 2 gives 7.
    /// </summary>
    public int GetMaxBuildTiles() => 5 + this.captain.gameSkills.availableSkills[GameSkills.ISLAND_EXPANSION_SKILL_ID].level;

    /// <summary>
    /// Returns an empty list when the map has no win condition. For a campaign bundle it returns
    /// the bundle's allConditions; otherwise it returns a new list with the single condition.
    /// </summary>
    public System.Collections.Generic.List<Wincondition> GetWinconditionList()
    {
        System.Collections.Generic.List<Wincondition> winconditions = new System.Collections.Generic.List<Wincondition>();
        if (this.currentMap.gamemodeSettings.wincondition == null)
            return winconditions;
        if (this.currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
            return (this.currentMap.gamemodeSettings.wincondition as MultipleConditions).allConditions;
        winconditions.Add(this.currentMap.gamemodeSettings.wincondition);
        return winconditions;
    }


    /// <summary>
    /// Most steps return a translation key for the caller to translate. COMPLETE_QUEST instead
    /// returns a translated string naming the target island of the first quest, found by using its
    /// target island id as an index into islands, so that step needs a quest in slot 0. Steps with
    /// no objective return an empty string.
    /// </summary>
    public string GetTutorialStepName()
    {
        switch (this.tutorialStep)
        {
            case GameSession.TUTORIAL_STEP.FUEL_THE_SHIP:
            case GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT:
                return "tutorial_fuel_the_ship_objective";
            case GameSession.TUTORIAL_STEP.GET_GUILD_TASK:
            case GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT:
            case GameSession.TUTORIAL_STEP.GOT_GUILD_TASK:
                return "tutorial_visit_post_office";
            case GameSession.TUTORIAL_STEP.VISIT_MARKET:
                return "tutorial_visit_market";
            case GameSession.TUTORIAL_STEP.COMPLETE_QUEST:
                return string.Format(TranslationHandler.Translate("tutorial_complete_quest_land"), this.currentMap.islands[this.questList[0].GetTargetIslandId()].name);
            case GameSession.TUTORIAL_STEP.COMPLETE_QUEST_LANDED:
            case GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING:
                return "tutorial_complete_quest";
            case GameSession.TUTORIAL_STEP.TASK_SELL:
            case GameSession.TUTORIAL_STEP.TASK_SELL_WAITING:
            case GameSession.TUTORIAL_STEP.TASK_SELL_DONE:
                return "tutorial_sell_objective";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Load's upgrade for saves before version 15 adds CO, so such saves load as non-campaign
    /// games.
    /// </summary>
    public bool isCampaign() => this.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) != null && !this.hasFlag("CO");

    public bool hasFlag(string flag) => this.flagList.Contains(flag);

    /// <summary>
    /// Notes and mail go to separate lists and send different observer messages. With unique set,
    /// an item whose key is already in the target list is dropped without any message. A key that
    /// exists only in the other list does not count as a duplicate.
    /// </summary>
    public void ReceiveMail(Mail mail, bool unique = true, bool isNote = false)
    {
        System.Collections.Generic.List<Mail> playerMail = this.playerMail;
        if (isNote)
            playerMail = this.playerNotes;
        bool alreadyReceived = false;
        if (unique)
        {
            for (int index = 0; index < playerMail.Count; ++index)
            {
                if (playerMail[index].key == mail.key)
                    alreadyReceived = true;
            }
        }
        if (alreadyReceived)
            return;
        playerMail.Add(mail);
        if (isNote)
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mail", new ObserverEngine.ObserverMessage("received_note"));
        else
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mail", new ObserverEngine.ObserverMessage("received_mail"));
    }

    /// <summary>
    /// Returns the earliest received unread mail, or null if all mail is read; notes are not
    /// checked.
    /// </summary>
    public Mail getNewMail()
    {
        for (int index = 0; index < this.playerMail.Count; ++index)
        {
            if (!this.playerMail[index].wasRead)
                return this.playerMail[index];
        }
        return null;
    }

    /// <summary>
    /// Matches by reference, not by key. The mail is marked read, and if its letter variant has a
    /// non-empty read_flag, that flag is appended. The read message is then sent and the scan
    /// stops.
    /// </summary>
    public void ReadMail(Mail mail)
    {
        for (int index = 0; index < this.playerMail.Count; ++index)
        {
            if (this.playerMail[index] == mail)
            {
                this.playerMail[index].wasRead = true;
                if (Mail.LETTER_VARIANTS[this.playerMail[index].key].read_flag != string.Empty)
                    this.flagList.Add(Mail.LETTER_VARIANTS[this.playerMail[index].key].read_flag);
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mail", new ObserverEngine.ObserverMessage("read"));
                return;
            }
        }
    }

    /// <summary>
    /// Looks only at mail, not at notes.
    /// </summary>
    public bool HasMail(int mailKey)
    {
        for (int index = 0; index < this.playerMail.Count; ++index)
        {
            if (this.playerMail[index].key == mailKey)
                return true;
        }
        return false;
    }

    public enum CURRENT_SCREEN
    {
        NAVIGATION,
        ISLAND,
    }

    public enum TUTORIAL_STEP
    {
        START_SHOW_INTRO,
        FUEL_THE_SHIP,
        FUEL_THE_SHIP_WAIT,
        GET_GUILD_TASK,
        GET_GUILD_TASK_WAIT,
        GOT_GUILD_TASK,
        VISIT_MARKET,
        COMPLETE_QUEST,
        COMPLETE_QUEST_LANDED,
        COMPLETE_QUEST_WAITING,
        TASK_SELL,
        TASK_SELL_WAITING,
        TASK_SELL_DONE,
        TUTORIAL_OVER_COMPLETELY,
    }

    /// <summary>
    /// Options chosen when a session starts; maintenanceCostMultiplier scales getCrewSalary,
    /// getCaravanMaintenance and getBaseMaintenance.
    /// </summary>
    public class SessionSettings
    {
        public ShipData.SHIP_TYPE startingShip;
        public int startingGold;
        public bool stablePrices;
        public int maintenanceCostMultiplier;
        public bool freeFF;

        public SessionSettings(
          ShipData.SHIP_TYPE _startingShipType,
          int _startingGold,
          bool _stablePrices,
          int _maintenanceCostMultiplier = 1,
          bool _freeFF = false)
        {
            this.startingShip = _startingShipType;
            this.stablePrices = _stablePrices;
            this.startingGold = _startingGold;
            this.freeFF = _freeFF;
            this.maintenanceCostMultiplier = _maintenanceCostMultiplier;
        }

        /// <summary>
        /// The field order here differs from the constructor's parameter order, and Load must read
        /// in exactly this order. startingShip is stored as a 16-bit value.
        /// </summary>
        public void Save(System.IO.BinaryWriter writer)
        {
            writer.Write(this.startingGold);
            writer.Write(this.stablePrices);
            writer.Write((short) this.startingShip);
            writer.Write(this.maintenanceCostMultiplier);
            writer.Write(this.freeFF);
        }

        public void Load(System.IO.BinaryReader reader, int loadedSaveVer)
        {
            this.startingGold = reader.ReadInt32();
            this.stablePrices = reader.ReadBoolean();
            // Read as 16 bits to match the short cast in Save.
            this.startingShip = (ShipData.SHIP_TYPE) reader.ReadInt16();
            this.maintenanceCostMultiplier = reader.ReadInt32();
            this.freeFF = reader.ReadBoolean();
        }
    }
}
