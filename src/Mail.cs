/*
 * Mail is a letter key plus a read flag, saved as an int then a bool, and static tables map letter
 * and note keys to sender, text and read-flag strings. CheckReceiveMail runs only for campaign
 * sessions. It walks a fixed series of triggers built from session flags, visited islands, goals,
 * other processors' quest checks, ship crew and the shipwreck tile, delivering each letter through
 * ReceiveMail only while the session lacks it. Delivering letter 9 also changes the shipwreck
 * tile's status.
 */
using System.Collections.Generic;
using System.IO;
public class Mail {
    /// <summary>
    /// Observer keys: MailChecker listens on the mail channel and rechecks its marker when a
    /// message with the read key arrives.
    /// </summary>
    public const string MAIL_CHANNEL_KEY = "mail";
    public const string MAIL_READ_MSG_KEY = "read";
    public const string MAIL_RECEIVED_MSG_KEY = "received_mail";
    public const string NOTE_RECEIVED_MSG_KEY = "received_note";
    public const string MAIL_BUILT_MSG_KEY = "mailbox_built";
    /// <summary>
    /// Letter number; every key CheckReceiveMail creates has a matching LETTER_VARIANTS entry.
    /// </summary>
    public int key;
    public bool wasRead;

    public struct LetterContents {
        public string from_name;
        public string text_key;
        /// <summary>
        /// Empty for every entry except letter 0.
        /// </summary>
        public string read_flag;
        public LetterContents(string _from, string _text, string _read_flag) {
            this.from_name = _from;
            this.text_key = _text;
            this.read_flag = _read_flag;
        }
    }

    /// <summary>
    /// Keys skip 8, so the table holds 17 entries spanning keys 0 to 17.
    /// </summary>
    public static Dictionary<int, LetterContents> LETTER_VARIANTS = new Dictionary<int, LetterContents> {
        // Keys:
        // 0 - letter (Ash)
        // 1 - uncle scroll (Uncle)
        // 2 - seed mail (Farmer Wise)
        // 3 - mustachenado (Yvo)
        // 4 - carrot mail (Uncle)
        // 5 - ash lighthouse mail (Ash)
        // 6 - ash lighthouse mail2 (Ash)
        // 7 - griette missing (Uncle)
        // 9 - limb legend (Ora)
        // 10 - newspaper article (Uncle)
        // 11 - shipwreck mail1 (Nea Weaver)
        // 12 - shipwreck mail2 (Nea Weaver)
        // 13 - wiseman inn goal (Ash)
        // 14 - wiseman inn finished (Ash)
        // 15 - botanical mail (Wiseman)
        // 16 - temple puzzle mail (Yvo)
        // 17 - uncle carrot final mail (Uncle)
        { 0, new LetterContents("ash_name", "ash_visit_me_letter", "4")},
        { 1, new LetterContents("uncle_name_new", "uncle_suggest_scroll_wisemen", string.Empty)},
        { 2, new LetterContents("wiseman_name", "wisemen_seed_mail", string.Empty)},
        { 3, new LetterContents("yvo_name", "yvo_hands_mail", string.Empty)},
        { 4, new LetterContents("uncle_name_new", "uncle_mail_carrot_description", string.Empty)},
        { 5, new LetterContents("ash_name", "ash_mail_lighthouse_description", string.Empty)},
        { 6, new LetterContents("ash_name", "ash_mail_lighthouse_restored_description", string.Empty)},
        { 7, new LetterContents("uncle_name_new", "uncle_mail_griette_discovered", string.Empty)},
		{ 9, new LetterContents("ora_name", "ora_shipwreck_mail", string.Empty)},
		{ 10, new LetterContents("uncle_name_new", "uncle_mail_newspaper", string.Empty)},
		{ 11, new LetterContents("nea_name", "shipwreck_mail_1", string.Empty)},
		{ 12, new LetterContents("nea_name", "shipwreck_mail_2", string.Empty)},
		{ 13, new LetterContents("ash_name", "inn_mail_1", string.Empty)},
		{ 14, new LetterContents("ash_name", "inn_mail_2", string.Empty)},
		{ 15, new LetterContents("wiseman_name", "botanical_mail", string.Empty)},
		{ 16, new LetterContents("yvo_name", "mail_broken_module", string.Empty)},
		{ 17, new LetterContents("uncle_name_new", "mail_carrot_final", string.Empty)},
    };

    /// <summary>
    /// All four note keys map to identical contents.
    /// </summary>
    public static Dictionary<int, LetterContents> NOTE_VARIANTS = new Dictionary<int, LetterContents> {
        // Keys:
        // 1 - ash note in the tavern
        // 4 - Ash's flute cutscene note from the store cutscene
        { 1, new LetterContents("note_name_1", "note_text_1", string.Empty)},
        { 2, new LetterContents("note_name_1", "note_text_1", string.Empty)},
        { 3, new LetterContents("note_name_1", "note_text_1", string.Empty)},
        { 4, new LetterContents("note_name_1", "note_text_1", string.Empty)},
    };

    /// <summary>
    /// New mail always starts unread.
    /// </summary>
    public Mail(int _key) {
        this.key = _key;
        this.wasRead = false;
    }

    /// <summary>
    /// Reads the key and read flag in the order Save writes them.
    /// </summary>
    public Mail(BinaryReader reader, int saveVer) {
        this.key = reader.ReadInt32();
        this.wasRead = reader.ReadBoolean();
    }

    public void Save(BinaryWriter writer) {
        writer.Write(this.key);
        writer.Write(this.wasRead);
    }

    public static void CheckReceiveMail(GameSession activeSession) {
        if(!activeSession.isCampaign()) return;
        
        // Strictly more than 15, so the 16th visited island triggers letter 0.
        if(activeSession.currentMap.GetVisitedIslandCount() > 15 && !activeSession.HasMail(0))
			activeSession.ReceiveMail(new Mail(0));
        
        if(activeSession.hasFlag("SA") && !activeSession.hasFlag("AD") && !activeSession.HasMail(1))
			activeSession.ReceiveMail(new Mail(1));
        
        // Letters 2 and 3 both wait on the same flag, so the first call after it is set can
        // deliver both in one pass. Letter 2 arrives only while the second flag is unset.
        if(activeSession.hasFlag("HR") && !activeSession.hasFlag("S2") && !activeSession.HasMail(2))
			activeSession.ReceiveMail(new Mail(2));
        
        if(activeSession.hasFlag("HR") && !activeSession.HasMail(3))
			activeSession.ReceiveMail(new Mail(3));
        
        if(activeSession.hasFlag("12") && !activeSession.hasFlag("S4") && !activeSession.HasMail(4))
			activeSession.ReceiveMail(new Mail(4));

        // The lighthouse letter needs that goal revealed and the player away from its target
        // island; it stays pending while the player is on that island.
        if(!activeSession.HasMail(5) && activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).revealed && activeSession.islandId != activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).GetTargetIslandId(activeSession))
            activeSession.ReceiveMail(new Mail(5));
        
        if(!activeSession.HasMail(6) && activeSession.hasFlag("LR"))
			activeSession.ReceiveMail(new Mail(6));

        // Letter 14 checks only triggered, so a goal already revealed and triggered before either
        // letter arrived delivers 13 and 14 in the same call.
        if(!activeSession.HasMail(13) && activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).revealed)
            activeSession.ReceiveMail(new Mail(13));
        
        if(!activeSession.HasMail(14) && activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).triggered)
            activeSession.ReceiveMail(new Mail(14));

        // Letter 7 is withheld while the player is on the capital island, even when the quest is
        // available.
        if(!activeSession.HasMail(7) && PostOfficeProcessor.GrietteVisitQuestAvailable(Profile.getInstance()) && activeSession.currentMap.capitalIsland.islandId != activeSession.islandId)
			activeSession.ReceiveMail(new Mail(7));

		// The post office and botanical garden processors decide from the profile whether letters
		// 10 and 15 are available.
		if(!activeSession.HasMail(10) && PostOfficeProcessor.NewspaperArticleQuestAvailable(Profile.getInstance()))
			activeSession.ReceiveMail(new Mail(10));
		
        if(!activeSession.HasMail(15) && BotanicalGardenProcessor.botanicalLetterAvailable(Profile.getInstance()))
            activeSession.ReceiveMail(new Mail(15));

        // First tile of the first shipwreck island, shared by the checks for letters 11 and 12.
        // Letter 12 also arrives once the status reaches CHICKEN, whatever the stage.
        ShipWreckChickenTileStruct nea = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("coldwild_shipwreck")[0].tiles[0] as ShipWreckChickenTileStruct;
        // 11 - New mail in X amount of days. Talk to Nea Weaver
        if(!activeSession.HasMail(11) && activeSession.hasFlag("SE") && nea.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN && nea.chickenStage <= ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_EGG)
            activeSession.ReceiveMail(new Mail(11));
        // 12 - It's growing
        if(!activeSession.HasMail(12) && (nea.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN && nea.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING || nea.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN))
            activeSession.ReceiveMail(new Mail(12));

        // 17 - the real "mission complete" for the uncle objective
        if(!activeSession.hasFlag("S4") && activeSession.hasFlag("S1") && activeSession.hasFlag("S2") && activeSession.hasFlag("S3") && activeSession.hasFlag("S5") && activeSession.hasFlag("S6") && !activeSession.HasMail(17))
            activeSession.ReceiveMail(new Mail(17));

        // 9 - SHIPWRECK: new ship >= 20 crew empty island found --> legend shipwreck
        if(activeSession.getPlayerShip().maxCrew >= 20 && !activeSession.HasMail(9)) {
            // Letter 9 needs a ship with at least 20 crew and a shipwreck tile still at its zero
            // status value.
            List<IslandMapStruct> ring = activeSession.currentMap.getIslandsWithBuilding("coldwild_shipwreck");
            if(ring.Count > 0 && (short)(ring[0].tiles[0] as ShipWreckChickenTileStruct).status == 0) {
                // Delivery also sets the tile to SHIPWRECKED, so the zero-status test no longer
                // matches on later calls.
                activeSession.ReceiveMail(new Mail(9));
                (ring[0].GetFirstTileWithType("coldwild_shipwreck") as ShipWreckChickenTileStruct).status = ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED;
            }
        }
    }
}
