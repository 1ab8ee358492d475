/*
 * Holds the game's player-facing text as public static strings and turns game events into finished
 * messages. Combat, item, door, mining, floor and date text comes from Japanese templates fixed in
 * the code. Dialogue for clients, subcontractors and the home screen starts as string.Empty, or
 * null where a field has no initializer, and init fills it from csvdictionary.CCSVDictionary by
 * key. Each formatting method reads these shared fields, picks a template by a number, flag or
 * enum case, and fills it with string.Format or concatenation. init must therefore run before any
 * CSV-backed text is shown, and since no field is readonly, any caller can swap a template at run
 * time.
 */
using UnityEngine;


/// <summary>
/// Static text table with helpers, so there is no instance state. Every method reads the current
/// value of a static field when it is called, so replacing a field (as init does) changes all later
/// output without any other step.
/// </summary>
public static class IBTEXT //テキスト情報
{
    /// <summary>
    /// A fixed label. init does not replace it, so it keeps this hard-coded text whatever the CSV
    /// holds.
    /// </summary>
    public static string INFOFRAME_KEY = "所有鍵";

    // for InfoFrame
    public static string PLAYER_ATTACK = "{0}に{1}のダメージを与えた。";
    /// <summary>
    /// Takes only {0}, the target name. player_attack uses it instead of PLAYER_ATTACK when the
    /// damage is exactly zero, so no "0 damage" line is ever shown for an attack.
    /// </summary>
    public static string PLAYER_ATTACK_INVALID = "{0}に攻撃したが、歯が立たない。";
    /// <summary>
    /// {0} is the defeated target and {1} the damage dealt. player_kill always uses this template,
    /// even when the damage is zero.
    /// </summary>
    public static string PLAYER_KILL = "{0}に{1}のダメージを与え、倒した。";
    /// <summary>
    /// Same text as ITEM_BROKEN but a separate field, so editing one leaves the other unchanged.
    /// Filled by player_kill_itembroken with the item name as {0}.
    /// </summary>
    public static string PLAYER_KILL_ITEMBROKEN = "{0}は壊れてしまった。";
    /// <summary>
    /// {0} is the attacker and {1} the damage taken. player_damage switches to
    /// PLAYER_DAMAGE_INVALID when the damage is zero.
    /// </summary>
    public static string PLAYER_DAMAGE = "{0}から{1}のダメージを受けた。";
    public static string PLAYER_DAMAGE_INVALID = "{0}から攻撃を受けたが、何ともなかった。";
    /// <summary>
    /// Used by player_broken with the attacker as {0} and the damage as {1}. There is no
    /// zero-damage variant of this message.
    /// </summary>
    public static string PLAYER_BROKEN = "{0}から{1}のダメージを受け、心が折れた。";
    /// <summary>
    /// {0} is the healing item and {1} the HP restored. A heal of zero selects
    /// PLAYER_USEHERB_INVALID instead.
    /// </summary>
    public static string PLAYER_USEHERB = "{0}を使って、HPが{1}回復した。";
    public static string PLAYER_USEHERB_INVALID = "{0}を使ったが、効果はなかった。";
    public static string PLAYER_GETITEM = "{0}を拾った。";
    /// <summary>
    /// Has no placeholder and is returned as-is. player_getitem picks it when it is passed an empty
    /// item name.
    /// </summary>
    public static string PLAYER_GETITEM_FAILED = "これ以上、ものを持てない。";

    /// <summary>
    /// Equip and unequip messages. Both take the item name as their only argument, {0}.
    /// </summary>
    public static string PLAYER_EQUIPITEM = "{0}を装備した。";
    public static string PLAYER_UNEQUIPITEM = "{0}を外した。";

    /// <summary>
    /// Success message for mining, with the mined item as {0}. player_mine also uses it for every
    /// result code other than 0 and -2.
    /// </summary>
    public static string PLAYER_MINE = "{0}を採掘した。";
    /// <summary>
    /// No placeholder. Returned unformatted when player_mine gets result 0.
    /// </summary>
    public static string PLAYER_MINE_NOTHING = "つるはしを振るったが、何も得られなかった。";
    /// <summary>
    /// {0} is the item that could not be stored. Selected by result code -2 in player_mine.
    /// </summary>
    public static string PLAYER_MINE_BAGFILLED = "{0}は、これ以上持てない。";

    /// <summary>
    /// The suffix digit matches the remaining-count case in player_cutdown: 0 is the tree felled, 1
    /// is one step left, and any other value is the generic swing message. Each takes the tree name
    /// as {0}.
    /// </summary>
    public static string PLAYER_CUTDOWN0 = "{0}を伐採した。";
    public static string PLAYER_CUTDOWN1 = "{0}はもう倒れそうだ。";
    public static string PLAYER_CUTDOWN2 = "{0}に斧を振るった。";

    /// <summary>
    /// Open and close messages share the door name as {0}. player_opendoor chooses between them by
    /// its passable flag.
    /// </summary>
    public static string PLAYER_OPENDOOR = "{0}を開けた。";
    public static string PLAYER_CLOSEDOOR = "{0}を閉じた。";
    /// <summary>
    /// Shown when the key is missing. It takes priority over the open and close messages.
    /// </summary>
    public static string PLAYER_HAVENOKEY = "{0}の鍵を持っていない。";

    /// <summary>
    /// {0} is the item and {1} the price, written right before a literal G. player_buyfromvender
    /// uses the same two arguments for the failure text below.
    /// </summary>
    public static string PLAYER_BUYFROMVENDER = "{0}({1}G)を買った。";
    public static string PLAYER_CANTBUYFROMVENDER = "{0}({1}G)。お金が足りない";

    /// <summary>
    /// Place messages. Only the success template takes {0}, the item name; the failure text has no
    /// placeholder.
    /// </summary>
    public static string PLAYER_PLACEOBJECT = "{0}を設置した。";
    public static string PLAYER_PLACEOBJECT_FAILED = "ここには設置できない。";
    /// <summary>
    /// The suffix digit matches the braking case in player_brakeobject: 0 destroyed, 1 nearly
    /// broken, and anything else the generic hit message.
    /// </summary>
    public static string PLAYER_BRAKEOBJECT0 = "{0}を破壊した。";
    public static string PLAYER_BRAKEOBJECT1 = "{0}はもう壊れそうだ。";
    public static string PLAYER_BRAKEOBJECT2 = "{0}にストレスをぶつけた。";

    /// <summary>
    /// ITEM_BROKEN serves durable items and ITEM_USEUP serves consumables; item_broken picks one by
    /// its is_consumables flag.
    /// </summary>
    public static string ITEM_BROKEN = "{0}は壊れてしまった。";
    public static string ITEM_USEUP = "{0}を使い切った。";
    /// <summary>
    /// No initializer, so these two are null until init loads them from the CSV. string.Format
    /// throws ArgumentNullException on a null format, so itemexplain_weapon and itemexplain_shield
    /// fail if called before init.
    /// </summary>
    public static string ITEMEXPLAIN_WEAPON;
    public static string ITEMEXPLAIN_SHIELD;

    // for FloorLocation
    public static string FLOORLOCATION_MINE = "廃坑 地下{0}階";
    /// <summary>
    /// Forest floors show one of these three names with no floor number. floorlocation_forest picks
    /// the band from the floor index and IBCONST.LAYER_SPLIT.
    /// </summary>
    public static string FLOORLOCATION_FOREST1 = "雑木林";
    public static string FLOORLOCATION_FOREST2 = "森林";
    public static string FLOORLOCATION_FOREST3 = "樹海";
    /// <summary>
    /// {0} receives floor + 1, so stored floor 0 displays as floor 1.
    /// </summary>
    public static string FLOORLOCATION_CTOWER = "時計台 {0}階";
    /// <summary>
    /// The literal 00m follows the placeholder, so the shown height is (floor + 1) × 100: stored
    /// floor 2 formats {0} as 3 and displays 300m.
    /// </summary>
    public static string FLOORLOCATION_ALPINE = "高山 {0}00m";
    /// <summary>
    /// Loaded by init from the town_trip_* keys and null before that. None of the methods shown
    /// here read them.
    /// </summary>
    public static string DUNGEON_MINE;
    public static string DUNGEON_FOREST;
    public static string DUNGEON_CTOWER;
    public static string DUNGEON_ALPINE;

    // for datetext
    public static string DATE_WEEK = "週";
    /// <summary>
    /// Suffix appended by date after the weekday character. date_short and date_short2 leave it
    /// out.
    /// </summary>
    public static string DATE_WEEKDAY = "曜日";
    /// <summary>
    /// DATE_0 to DATE_6 are indexed by the day argument of the date helpers. Days 0 to 5 map
    /// directly, and any other value, negative ones included, falls to DATE_6.
    /// </summary>
    public static string DATE_0 = "月";
    public static string DATE_1 = "火";
    public static string DATE_2 = "水";
    public static string DATE_3 = "木";
    public static string DATE_4 = "金";
    public static string DATE_5 = "土";
    public static string DATE_6 = "日";
    /// <summary>
    /// string.Empty until init runs. Formatting an empty template returns an empty string, so the
    /// town dialog helpers produce blank text rather than an error when called too early.
    /// </summary>
    public static string UI_TOWN_DIALOG_TODAY_IS = string.Empty;
    public static string UI_TOWN_DIALOG_TODAYSDELIVER_IS = string.Empty;

    /// <summary>
    /// Client dialog templates filled by init. Three of them receive the item-and-count phrase
    /// built by client_request_content as {0}.
    /// </summary>
    public static string UI_CLIENT_DIALOG_RECIEVE_ORDER = string.Empty;
    public static string UI_CLIENT_DIALOG_DELIVER_ORDER = string.Empty;
    public static string UI_CLIENT_DIALOG_MISS_DEADLINE = string.Empty;
    public static string UI_CLIENT_DIALOG_RECIEVED = string.Empty;
    /// <summary>
    /// Hard-coded inner phrase with {0} as the item name and {1} as the count. It is nested inside
    /// the UI_CLIENT_DIALOG_* templates.
    /// </summary>
    public static string CLIENT_REQUEST_CONTENT = "{0}を{1}納品";


    // for clientDialog
    public static string CLIENT_MINISTER_GREETING = string.Empty;
    /// <summary>
    /// Each block below holds one string per client in the same order: minister, general, merchant,
    /// bishop, academician. The lookup methods map IBCLIENT values onto these fields, so a new
    /// client needs a field in every block, a line in init and a case in each switch.
    /// </summary>
    public static string CLIENT_GENERAL_GREETING = string.Empty;
    public static string CLIENT_MERCHANT_GREETING = string.Empty;
    public static string CLIENT_BISHOP_GREETING = string.Empty;
    public static string CLIENT_ACADEMICIAN_GREETING = string.Empty;

    public static string CLIENT_MINISTER_REFUSE = string.Empty;
    public static string CLIENT_GENERAL_REFUSE = string.Empty;
    public static string CLIENT_MERCHANT_REFUSE = string.Empty;
    public static string CLIENT_BISHOP_REFUSE = string.Empty;
    public static string CLIENT_ACADEMICIAN_REFUSE = string.Empty;

    public static string CLIENT_MINISTER_GAMEOVER = string.Empty;
    public static string CLIENT_GENERAL_GAMEOVER = string.Empty;
    public static string CLIENT_MERCHANT_GAMEOVER = string.Empty;
    public static string CLIENT_BISHOP_GAMEOVER = string.Empty;
    public static string CLIENT_ACADEMICIAN_GAMEOVER = string.Empty;

    /// <summary>
    /// Talk lines by level. CLIENT_TALK maps levels 0 to 2 to these blocks, and level 3 reuses the
    /// level-2 block.
    /// </summary>
    public static string CLIENT_MINISTER_TALK_LEVEL0 = string.Empty;
    public static string CLIENT_GENERAL_TALK_LEVEL0 = string.Empty;
    public static string CLIENT_MERCHANT_TALK_LEVEL0 = string.Empty;
    public static string CLIENT_BISHOP_TALK_LEVEL0 = string.Empty;
    public static string CLIENT_ACADEMICIAN_TALK_LEVEL0 = string.Empty;

    public static string CLIENT_MINISTER_TALK_LEVEL1 = string.Empty;
    public static string CLIENT_GENERAL_TALK_LEVEL1 = string.Empty;
    public static string CLIENT_MERCHANT_TALK_LEVEL1 = string.Empty;
    public static string CLIENT_BISHOP_TALK_LEVEL1 = string.Empty;
    public static string CLIENT_ACADEMICIAN_TALK_LEVEL1 = string.Empty;

    public static string CLIENT_MINISTER_TALK_LEVEL2 = string.Empty;
    public static string CLIENT_GENERAL_TALK_LEVEL2 = string.Empty;
    public static string CLIENT_MERCHANT_TALK_LEVEL2 = string.Empty;
    public static string CLIENT_BISHOP_TALK_LEVEL2 = string.Empty;
    public static string CLIENT_ACADEMICIAN_TALK_LEVEL2 = string.Empty;

    public static string CLIENT_MINISTER_PLEASE = string.Empty;
    public static string CLIENT_GENERAL_PLEASE = string.Empty;
    public static string CLIENT_MERCHANT_PLEASE = string.Empty;
    public static string CLIENT_BISHOP_PLEASE = string.Empty;
    public static string CLIENT_ACADEMICIAN_PLEASE = string.Empty;

    /// <summary>
    /// Plain thanks per client, returned by client_thanks. The _LV1 to _LV3 blocks below are chosen
    /// by client_thanks_lv from a relationship level.
    /// </summary>
    public static string CLIENT_MINISTER_THANKS = string.Empty;
    public static string CLIENT_GENERAL_THANKS = string.Empty;
    public static string CLIENT_MERCHANT_THANKS = string.Empty;
    public static string CLIENT_BISHOP_THANKS = string.Empty;
    public static string CLIENT_ACADEMICIAN_THANKS = string.Empty;
    
    public static string CLIENT_MINISTER_THANKS_LV1 = string.Empty;
    public static string CLIENT_GENERAL_THANKS_LV1 = string.Empty;
    public static string CLIENT_MERCHANT_THANKS_LV1 = string.Empty;
    public static string CLIENT_BISHOP_THANKS_LV1 = string.Empty;
    public static string CLIENT_ACADEMICIAN_THANKS_LV1 = string.Empty;

    public static string CLIENT_MINISTER_THANKS_LV2 = string.Empty;
    public static string CLIENT_GENERAL_THANKS_LV2 = string.Empty;
    public static string CLIENT_MERCHANT_THANKS_LV2 = string.Empty;
    public static string CLIENT_BISHOP_THANKS_LV2 = string.Empty;
    public static string CLIENT_ACADEMICIAN_THANKS_LV2 = string.Empty;

    public static string CLIENT_MINISTER_THANKS_LV3 = string.Empty;
    public static string CLIENT_GENERAL_THANKS_LV3 = string.Empty;
    public static string CLIENT_MERCHANT_THANKS_LV3 = string.Empty;
    public static string CLIENT_BISHOP_THANKS_LV3 = string.Empty;
    public static string CLIENT_ACADEMICIAN_THANKS_LV3 = string.Empty;

    /// <summary>
    /// Loaded from keys ending in _getangly and returned by client_getangry. The field and key
    /// spelling must stay as written for the lookup to match.
    /// </summary>
    public static string CLIENT_MINISTER_GETANGLY = string.Empty;
    public static string CLIENT_GENERAL_GETANGLY = string.Empty;
    public static string CLIENT_MERCHANT_GETANGLY = string.Empty;
    public static string CLIENT_BISHOP_GETANGLY = string.Empty;
    public static string CLIENT_ACADEMICIAN_GETANGLY = string.Empty;

    /// <summary>
    /// Full names are used by client_name, and short names by client_shortname. The blacksmith and
    /// para names live further down but are loaded in the same init group.
    /// </summary>
    public static string MINISTER_NAME = string.Empty;
    public static string GENERAL_NAME = string.Empty;
    public static string MERCHANT_NAME = string.Empty;
    public static string BISHOP_NAME = string.Empty;
    public static string ACADEMICIAN_NAME = string.Empty;

    public static string MINISTER_SHORT_NAME = string.Empty;
    public static string GENERAL_SHORT_NAME = string.Empty;
    public static string MERCHANT_SHORT_NAME = string.Empty;
    public static string BISHOP_SHORT_NAME = string.Empty;
    public static string ACADEMICIAN_SHORT_NAME = string.Empty;

    /// <summary>
    /// BLACKSMITH_ORDERDLG_DAYS and PARA_ORDERDLG_DAYS are templates, not names. init loads only
    /// the blacksmith one, from the key smith_orderdlg_date.
    /// </summary>
    public static string BLACKSMITH_NAME = string.Empty;
    public static string BLACKSMITH_SHORT_NAME = string.Empty;
    public static string BLACKSMITH_ORDERDLG_DAYS = string.Empty;
    public static string PARA_NAME = string.Empty;
    public static string PARA_SHORT_NAME = string.Empty;
    public static string PARA_ORDERDLG_DAYS = string.Empty;
    /// <summary>
    /// Short names only. subcontractor_name has no case for these three partners and returns
    /// string.Empty for them.
    /// </summary>
    public static string ROOKIE_SHORT_NAME = string.Empty;
    public static string SWIFTRUNNER_SHORT_NAME = string.Empty;
    public static string EXSERGEANT_SHORT_NAME = string.Empty;

    /// <summary>
    /// Blacksmith subcontractor dialogue. ORDERED, CANTDELIVER and DELIVERAGAIN are format
    /// templates filled by the matching subcontractor_blacksmith_* helpers; the rest are returned
    /// as loaded.
    /// </summary>
    public static string SUBCONTRACTOR_BLACKSMITH_GREETING = string.Empty;
    public static string SUBCONTRACTOR_BLACKSMITH_SALE = string.Empty;
    public static string SUBCONTRACTOR_BLACKSMITH_BARGAIN = string.Empty;
    public static string SUBCONTRACTOR_BLACKSMITH_SUBCONTRACT = string.Empty;
    public static string SUBCONTRACTOR_BLACKSMITH_SUBCONTRACT_RAPID = string.Empty;
    public static string SUBCONTRACTOR_BLACKSMITH_ORDERED = string.Empty;
    public static string SUBCONTRACTOR_BLACKSMITH_DELIVERED = string.Empty;
    public static string SUBCONTRACTOR_BLACKSMITH_CANTDELIVER = string.Empty;
    public static string SUBCONTRACTOR_BLACKSMITH_DELIVERAGAIN = string.Empty;

    /// <summary>
    /// Per-partner templates for rookie, swiftrunner and ex-sergeant. The subcontractor_partner_*
    /// helpers pick among them by IBPARTNER value.
    /// </summary>
    public static string SUBCONTRACTOR_ROOKIE_ORDERED = string.Empty;
    public static string SUBCONTRACTOR_SWIFTRUNNER_ORDERED = string.Empty;
    public static string SUBCONTRACTOR_EXSERGEANT_ORDERED = string.Empty;
    public static string SUBCONTRACTOR_ROOKIE_CANTDELIVER = string.Empty;
    public static string SUBCONTRACTOR_SWIFTRUNNER_CANTDELIVER = string.Empty;
    public static string SUBCONTRACTOR_EXSERGEANT_CANTDELIVER = string.Empty;
    public static string SUBCONTRACTOR_ROOKIE_DELIVERAGAIN = string.Empty;
    public static string SUBCONTRACTOR_SWIFTRUNNER_DELIVERAGAIN = string.Empty;
    public static string SUBCONTRACTOR_EXSERGEANT_DELIVERAGAIN = string.Empty;

    public static string SUBCONTRACTOR_PARA_ORDERED = string.Empty;
    public static string SUBCONTRACTOR_PARA_CANTDELIVER = string.Empty;
    public static string SUBCONTRACTOR_PARA_DELIVERAGAIN = string.Empty;

    /// <summary>
    /// HOME_GIVEAWAY_PRICE takes the price as {0}. HOME_ONLY_DUMP is used instead when the computed
    /// price is zero.
    /// </summary>
    public static string HOME_GIVEAWAY_PRICE = string.Empty;
    public static string HOME_ONLY_DUMP = string.Empty;
    public static string HOME_SAVED = string.Empty;

    public static string SUBCONTRACTOR_ROOKIE_GREETING = string.Empty;
    public static string SUBCONTRACTOR_SWIFTRUNNER_GREETING = string.Empty;
    public static string SUBCONTRACTOR_EXSERGEANT_GREETING = string.Empty;

    /// <summary>
    /// Home borrow and repay texts. home_command_borrow and home_command_borrow_outline choose
    /// among the command and outline strings from an amount and a borrowed flag.
    /// </summary>
    public static string HOME_COMMAND_BORROW = string.Empty;
    public static string HOME_COMMAND_REPAY = string.Empty;
    public static string HOME_COMMAND_CANTBORROW_OUTLINE = string.Empty;
    public static string HOME_COMMAND_BORROW_OUTLINE = string.Empty;
    public static string HOME_COMMAND_REPAY_OUTLINE = string.Empty;
    public static string HOME_MESSAGE_BORROW = string.Empty;
    public static string HOME_MESSAGE_REPAY = string.Empty;
    public static string HOME_MESSAGE_CANTREPAY = string.Empty;
    public static string HOME_INFO_LABEL = string.Empty;
    public static string HOME_INFO_OUTLINE = string.Empty;

    /// <summary>
    /// Copies every CSV-backed field from csvdictionary.CCSVDictionary.value by key. It has to run
    /// after that dictionary is ready and before any helper that reads these fields. The assignment
    /// order does not matter because no field depends on another. Running it again simply reloads
    /// the values. The hard-coded templates above are never touched here.
    /// </summary>
    public static void init()
    {

        // ui_client_dialog
        UI_CLIENT_DIALOG_RECIEVE_ORDER = csvdictionary.CCSVDictionary.value("ui_client_dialog_recieve_order");
        // The key spelling (recieve, recieved) must match the CSV exactly, since the lookup is by
        // this literal string.
        UI_CLIENT_DIALOG_DELIVER_ORDER = csvdictionary.CCSVDictionary.value("ui_client_dialog_deliver_order");
        UI_CLIENT_DIALOG_MISS_DEADLINE = csvdictionary.CCSVDictionary.value("ui_client_dialog_miss_deadline");
        UI_CLIENT_DIALOG_RECIEVED = csvdictionary.CCSVDictionary.value("ui_client_dialog_recieved");

        // dungeon
        DUNGEON_MINE = csvdictionary.CCSVDictionary.value("town_trip_mine");
        // The keys use the town_trip_ prefix and clocktower in full, even though the fields are
        // named DUNGEON_*.
        DUNGEON_FOREST = csvdictionary.CCSVDictionary.value("town_trip_forest");
        DUNGEON_CTOWER = csvdictionary.CCSVDictionary.value("town_trip_clocktower");
        DUNGEON_ALPINE = csvdictionary.CCSVDictionary.value("town_trip_alpine");

        // itemexplain
        ITEMEXPLAIN_WEAPON = csvdictionary.CCSVDictionary.value("ui_itemoutline_weapon");
        // These two assignments are what make itemexplain_weapon and itemexplain_shield usable,
        // since both fields start as null.
        ITEMEXPLAIN_SHIELD = csvdictionary.CCSVDictionary.value("ui_itemoutline_shield");

        // Client
        CLIENT_MINISTER_GREETING =      csvdictionary.CCSVDictionary.value("client_minister_greeting");
        // Five keys per group, built as client_<role>_<situation>. The same pattern repeats for
        // refuse, gameover, the talk levels, please, thanks and getangly.
        CLIENT_GENERAL_GREETING =       csvdictionary.CCSVDictionary.value("client_general_greeting");
        CLIENT_MERCHANT_GREETING =      csvdictionary.CCSVDictionary.value("client_merchant_greeting");
        CLIENT_BISHOP_GREETING =        csvdictionary.CCSVDictionary.value("client_bishop_greeting");
        CLIENT_ACADEMICIAN_GREETING =   csvdictionary.CCSVDictionary.value("client_academician_greeting");

        CLIENT_MINISTER_REFUSE =        csvdictionary.CCSVDictionary.value("client_minister_refuse");
        CLIENT_GENERAL_REFUSE =         csvdictionary.CCSVDictionary.value("client_general_refuse");
        CLIENT_MERCHANT_REFUSE =        csvdictionary.CCSVDictionary.value("client_merchant_refuse");
        CLIENT_BISHOP_REFUSE =          csvdictionary.CCSVDictionary.value("client_bishop_refuse");
        CLIENT_ACADEMICIAN_REFUSE =     csvdictionary.CCSVDictionary.value("client_academician_refuse");

        CLIENT_MINISTER_GAMEOVER =      csvdictionary.CCSVDictionary.value("client_minister_gameover");
        CLIENT_GENERAL_GAMEOVER =       csvdictionary.CCSVDictionary.value("client_general_gameover");
        CLIENT_MERCHANT_GAMEOVER =      csvdictionary.CCSVDictionary.value("client_merchant_gameover");
        CLIENT_BISHOP_GAMEOVER =        csvdictionary.CCSVDictionary.value("client_bishop_gameover");
        CLIENT_ACADEMICIAN_GAMEOVER =   csvdictionary.CCSVDictionary.value("client_academician_gameover");

        // The talk-level keys end in level0 to level2, while the thanks-level keys further down
        // end in lv1 to lv3. The suffix style differs between these families.
        CLIENT_MINISTER_TALK_LEVEL0 =       csvdictionary.CCSVDictionary.value("client_minister_talk_level0");
        CLIENT_GENERAL_TALK_LEVEL0 =        csvdictionary.CCSVDictionary.value("client_general_talk_level0");
        CLIENT_MERCHANT_TALK_LEVEL0 =       csvdictionary.CCSVDictionary.value("client_merchant_talk_level0");
        CLIENT_BISHOP_TALK_LEVEL0 =         csvdictionary.CCSVDictionary.value("client_bishop_talk_level0");
        CLIENT_ACADEMICIAN_TALK_LEVEL0 =    csvdictionary.CCSVDictionary.value("client_academician_talk_level0");
        
        CLIENT_MINISTER_TALK_LEVEL1 =       csvdictionary.CCSVDictionary.value("client_minister_talk_level1");
        CLIENT_GENERAL_TALK_LEVEL1 =        csvdictionary.CCSVDictionary.value("client_general_talk_level1");
        CLIENT_MERCHANT_TALK_LEVEL1 =       csvdictionary.CCSVDictionary.value("client_merchant_talk_level1");
        CLIENT_BISHOP_TALK_LEVEL1 =         csvdictionary.CCSVDictionary.value("client_bishop_talk_level1");
        CLIENT_ACADEMICIAN_TALK_LEVEL1 =    csvdictionary.CCSVDictionary.value("client_academician_talk_level1");

        CLIENT_MINISTER_TALK_LEVEL2 =       csvdictionary.CCSVDictionary.value("client_minister_talk_level2");
        CLIENT_GENERAL_TALK_LEVEL2 =        csvdictionary.CCSVDictionary.value("client_general_talk_level2");
        CLIENT_MERCHANT_TALK_LEVEL2 =       csvdictionary.CCSVDictionary.value("client_merchant_talk_level2");
        CLIENT_BISHOP_TALK_LEVEL2 =         csvdictionary.CCSVDictionary.value("client_bishop_talk_level2");
        CLIENT_ACADEMICIAN_TALK_LEVEL2 =    csvdictionary.CCSVDictionary.value("client_academician_talk_level2");

        CLIENT_MINISTER_PLEASE =        csvdictionary.CCSVDictionary.value("client_minister_please");
        CLIENT_GENERAL_PLEASE =         csvdictionary.CCSVDictionary.value("client_general_please");
        CLIENT_MERCHANT_PLEASE =        csvdictionary.CCSVDictionary.value("client_merchant_please");
        CLIENT_BISHOP_PLEASE =          csvdictionary.CCSVDictionary.value("client_bishop_please");
        CLIENT_ACADEMICIAN_PLEASE =     csvdictionary.CCSVDictionary.value("client_academician_please");

        CLIENT_MINISTER_THANKS =        csvdictionary.CCSVDictionary.value("client_minister_thanks");
        CLIENT_GENERAL_THANKS =         csvdictionary.CCSVDictionary.value("client_general_thanks");
        CLIENT_MERCHANT_THANKS =        csvdictionary.CCSVDictionary.value("client_merchant_thanks");
        CLIENT_BISHOP_THANKS =          csvdictionary.CCSVDictionary.value("client_bishop_thanks");
        CLIENT_ACADEMICIAN_THANKS =     csvdictionary.CCSVDictionary.value("client_academician_thanks");
        
        CLIENT_MINISTER_GETANGLY =      csvdictionary.CCSVDictionary.value("client_minister_getangly");
        CLIENT_GENERAL_GETANGLY =       csvdictionary.CCSVDictionary.value("client_general_getangly");
        CLIENT_MERCHANT_GETANGLY =      csvdictionary.CCSVDictionary.value("client_merchant_getangly");
        CLIENT_BISHOP_GETANGLY =        csvdictionary.CCSVDictionary.value("client_bishop_getangly");
        CLIENT_ACADEMICIAN_GETANGLY =   csvdictionary.CCSVDictionary.value("client_academician_getangly");

        MINISTER_NAME =         csvdictionary.CCSVDictionary.value("minister_name");
        GENERAL_NAME =          csvdictionary.CCSVDictionary.value("general_name");
        MERCHANT_NAME =         csvdictionary.CCSVDictionary.value("merchant_name");
        BISHOP_NAME =           csvdictionary.CCSVDictionary.value("bishop_name");
        ACADEMICIAN_NAME =      csvdictionary.CCSVDictionary.value("academician_name");
        // The blacksmith and para full names are loaded with the client names, but they are read
        // by subcontractor_name, not by client_name.
        BLACKSMITH_NAME =       csvdictionary.CCSVDictionary.value("blacksmith_name");
        PARA_NAME =             csvdictionary.CCSVDictionary.value("para_name");

        MINISTER_SHORT_NAME =         csvdictionary.CCSVDictionary.value("minister_short_name");
        GENERAL_SHORT_NAME =          csvdictionary.CCSVDictionary.value("general_short_name");
        MERCHANT_SHORT_NAME =         csvdictionary.CCSVDictionary.value("merchant_short_name");
        BISHOP_SHORT_NAME =           csvdictionary.CCSVDictionary.value("bishop_short_name");
        ACADEMICIAN_SHORT_NAME =      csvdictionary.CCSVDictionary.value("academician_short_name");
        BLACKSMITH_SHORT_NAME =       csvdictionary.CCSVDictionary.value("blacksmith_short_name");
        PARA_SHORT_NAME =             csvdictionary.CCSVDictionary.value("para_short_name");
        ROOKIE_SHORT_NAME =           csvdictionary.CCSVDictionary.value("rookie_short_name");
        SWIFTRUNNER_SHORT_NAME =      csvdictionary.CCSVDictionary.value("swiftrunner_short_name");
        // This key contains a hyphen (ex-sergeant) while the field name does not. Both ex-sergeant
        // keys below follow the same spelling.
        EXSERGEANT_SHORT_NAME =       csvdictionary.CCSVDictionary.value("ex-sergeant_short_name");

        SUBCONTRACTOR_BLACKSMITH_GREETING =          csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_greeting");
        SUBCONTRACTOR_BLACKSMITH_SALE =              csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_sale");
        SUBCONTRACTOR_BLACKSMITH_BARGAIN =           csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_bargain");
        SUBCONTRACTOR_BLACKSMITH_SUBCONTRACT =       csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_subcontract");
        SUBCONTRACTOR_BLACKSMITH_SUBCONTRACT_RAPID = csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_subcontract_rapid");
        SUBCONTRACTOR_BLACKSMITH_DELIVERED =         csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_delivered");
        SUBCONTRACTOR_BLACKSMITH_ORDERED =           csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_ordered");
        SUBCONTRACTOR_BLACKSMITH_CANTDELIVER =       csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_cantdeliver");
        SUBCONTRACTOR_BLACKSMITH_DELIVERAGAIN =      csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_deliveragain");
        // The field name says BLACKSMITH and DAYS, but the key is smith_orderdlg_date. Only this
        // field of the two order-dialog templates is loaded.
        BLACKSMITH_ORDERDLG_DAYS =                   csvdictionary.CCSVDictionary.value("smith_orderdlg_date");

        SUBCONTRACTOR_PARA_ORDERED =            csvdictionary.CCSVDictionary.value("subcontractor_para_ordered");
        SUBCONTRACTOR_PARA_CANTDELIVER =        csvdictionary.CCSVDictionary.value("subcontractor_para_cantdeliver");
        SUBCONTRACTOR_PARA_DELIVERAGAIN =       csvdictionary.CCSVDictionary.value("subcontractor_para_deliveragain");

        SUBCONTRACTOR_ROOKIE_GREETING = csvdictionary.CCSVDictionary.value("subcontractor_rookie_greeting");
        SUBCONTRACTOR_SWIFTRUNNER_GREETING = csvdictionary.CCSVDictionary.value("subcontractor_swiftrunner_greeting");
        // The rookie, swiftrunner and ex-sergeant greetings and order texts are loaded here. They
        // back subcontractor_intavern_greeting and the subcontractor_partner_* helpers.
        SUBCONTRACTOR_EXSERGEANT_GREETING = csvdictionary.CCSVDictionary.value("subcontractor_ex-sergeant_greeting");
        SUBCONTRACTOR_ROOKIE_ORDERED = csvdictionary.CCSVDictionary.value("subcontractor_rookie_ordered");
        SUBCONTRACTOR_ROOKIE_CANTDELIVER = csvdictionary.CCSVDictionary.value("subcontractor_rookie_cantdeliver");
        SUBCONTRACTOR_ROOKIE_DELIVERAGAIN = csvdictionary.CCSVDictionary.value("subcontractor_rookie_deliveragain");
        SUBCONTRACTOR_SWIFTRUNNER_ORDERED = csvdictionary.CCSVDictionary.value("subcontractor_swiftrunner_ordered");
        SUBCONTRACTOR_SWIFTRUNNER_CANTDELIVER = csvdictionary.CCSVDictionary.value("subcontractor_swiftrunner_cantdeliver");
        SUBCONTRACTOR_SWIFTRUNNER_DELIVERAGAIN = csvdictionary.CCSVDictionary.value("subcontractor_swiftrunner_deliveragain");
        SUBCONTRACTOR_EXSERGEANT_ORDERED = csvdictionary.CCSVDictionary.value("subcontractor_ex-sergeant_ordered");
        SUBCONTRACTOR_EXSERGEANT_CANTDELIVER = csvdictionary.CCSVDictionary.value("subcontractor_ex-sergeant_cantdeliver");
        SUBCONTRACTOR_EXSERGEANT_DELIVERAGAIN = csvdictionary.CCSVDictionary.value("subcontractor_ex-sergeant_deliveragain");

        // These two templates each receive the long date produced by date() as {0}.
        UI_TOWN_DIALOG_TODAY_IS = csvdictionary.CCSVDictionary.value("ui_town_dialog_today_is");
        UI_TOWN_DIALOG_TODAYSDELIVER_IS = csvdictionary.CCSVDictionary.value("ui_town_dialog_todaysdeliver_is");

        HOME_GIVEAWAY_PRICE =   csvdictionary.CCSVDictionary.value("home_giveaway_price");
        HOME_ONLY_DUMP =        csvdictionary.CCSVDictionary.value("home_only_dump");
        HOME_SAVED =            csvdictionary.CCSVDictionary.value("home_saved");

        // The borrow and repay command labels, outlines and messages are read by the
        // home_command_* and home_message_* helpers.
        HOME_COMMAND_BORROW = csvdictionary.CCSVDictionary.value("home_command_borrow");
        HOME_COMMAND_REPAY = csvdictionary.CCSVDictionary.value("home_command_repay");
        HOME_COMMAND_CANTBORROW_OUTLINE = csvdictionary.CCSVDictionary.value("home_command_cantborrow_outline");
        HOME_COMMAND_BORROW_OUTLINE = csvdictionary.CCSVDictionary.value("home_command_borrow_outline");
        HOME_COMMAND_REPAY_OUTLINE = csvdictionary.CCSVDictionary.value("home_command_repay_outline");
        HOME_MESSAGE_BORROW = csvdictionary.CCSVDictionary.value("home_message_borrow");
        HOME_MESSAGE_REPAY = csvdictionary.CCSVDictionary.value("home_message_repay");
        
        // The thanks-by-level groups are loaded after the home strings. The position in init has
        // no effect, because each assignment stands alone.
        CLIENT_MINISTER_THANKS_LV1 =        csvdictionary.CCSVDictionary.value("client_minister_thanks_lv1");
        CLIENT_GENERAL_THANKS_LV1 =         csvdictionary.CCSVDictionary.value("client_general_thanks_lv1");
        CLIENT_MERCHANT_THANKS_LV1 =        csvdictionary.CCSVDictionary.value("client_merchant_thanks_lv1");
        CLIENT_BISHOP_THANKS_LV1 =          csvdictionary.CCSVDictionary.value("client_bishop_thanks_lv1");
        CLIENT_ACADEMICIAN_THANKS_LV1 =     csvdictionary.CCSVDictionary.value("client_academician_thanks_lv1");
        
        CLIENT_MINISTER_THANKS_LV2 =        csvdictionary.CCSVDictionary.value("client_minister_thanks_lv2");
        CLIENT_GENERAL_THANKS_LV2 =         csvdictionary.CCSVDictionary.value("client_general_thanks_lv2");
        CLIENT_MERCHANT_THANKS_LV2 =        csvdictionary.CCSVDictionary.value("client_merchant_thanks_lv2");
        CLIENT_BISHOP_THANKS_LV2 =          csvdictionary.CCSVDictionary.value("client_bishop_thanks_lv2");
        CLIENT_ACADEMICIAN_THANKS_LV2 =     csvdictionary.CCSVDictionary.value("client_academician_thanks_lv2");

        CLIENT_MINISTER_THANKS_LV3 =        csvdictionary.CCSVDictionary.value("client_minister_thanks_lv3");
        CLIENT_GENERAL_THANKS_LV3 =         csvdictionary.CCSVDictionary.value("client_general_thanks_lv3");
        CLIENT_MERCHANT_THANKS_LV3 =        csvdictionary.CCSVDictionary.value("client_merchant_thanks_lv3");
        CLIENT_BISHOP_THANKS_LV3 =          csvdictionary.CCSVDictionary.value("client_bishop_thanks_lv3");
        CLIENT_ACADEMICIAN_THANKS_LV3 =     csvdictionary.CCSVDictionary.value("client_academician_thanks_lv3");
        
        // HOME_INFO_OUTLINE takes three arguments in home_info_outline. HOME_INFO_LABEL is
        // returned as loaded.
        HOME_INFO_LABEL =       csvdictionary.CCSVDictionary.value("home_info_label");
        HOME_INFO_OUTLINE =     csvdictionary.CCSVDictionary.value("home_info_outline");
    }
    
    #region for infoframe
    /// <summary>
    /// A damagedpoint of exactly 0 gives the "no effect" text with only the name. Any other value,
    /// negative included, goes into the normal template: player_attack("slime", 12) fills {0} with
    /// slime and {1} with 12.
    /// </summary>
    public static string player_attack(string character_name, int damagedpoint)
    {
        if(damagedpoint == 0)
        {
            return string.Format(PLAYER_ATTACK_INVALID, character_name);
        }
        return string.Format(PLAYER_ATTACK, character_name, damagedpoint);
    }

    /// <summary>
    /// No zero check here, unlike player_attack, so a kill with 0 damage still prints the number.
    /// </summary>
    public static string player_kill(string character_name, int damagedpoint)
    {
        return string.Format(PLAYER_KILL, character_name, damagedpoint);
    }
    
    /// <summary>
    /// Formats the broken-item line that follows a kill. It is a thin wrapper over
    /// PLAYER_KILL_ITEMBROKEN.
    /// </summary>
    public static string player_kill_itembroken(string item_name)
    {
        return string.Format(PLAYER_KILL_ITEMBROKEN, item_name);
    }

    /// <summary>
    /// Mirrors player_attack from the player's side: 0 damage selects PLAYER_DAMAGE_INVALID, and
    /// any other value prints the attacker and the amount.
    /// </summary>
    public static string player_damage(string character_name, int damagedpoint)
    {
        if(damagedpoint == 0)
        {
            return string.Format(PLAYER_DAMAGE_INVALID, character_name);
        }
        return string.Format(PLAYER_DAMAGE, character_name, damagedpoint);
    }

    /// <summary>
    /// Always prints the damage amount. The choice between this and player_damage is left to the
    /// caller.
    /// </summary>
    public static string player_broken(string character_name, int damagedpoint)
    {
        return string.Format(PLAYER_BROKEN, character_name, damagedpoint);
    }

    /// <summary>
    /// A heal of 0 returns the "had no effect" text. Otherwise the item name and heal amount fill
    /// the template.
    /// </summary>
    public static string player_useherb(string item_name, int healpoint)
    {
        if(healpoint == 0)
        {
            return string.Format(PLAYER_USEHERB_INVALID, item_name);
        }
        return string.Format(PLAYER_USEHERB, item_name, healpoint);
    }

    /// <summary>
    /// An empty item name is the signal for a failed pickup and returns the fixed "can't carry
    /// more" text. Any other name, null included, goes through string.Format, which prints a null
    /// argument as nothing.
    /// </summary>
    public static string player_getitem(string item_name)
    {
        if(item_name == string.Empty){
            return PLAYER_GETITEM_FAILED;
        }
        else{
            return string.Format(PLAYER_GETITEM, item_name);
        }
    }

    public static string player_equipitem(string item_name)
    {
        return string.Format(PLAYER_EQUIPITEM, item_name);
    }

    public static string player_unequipitem(string item_name)
    {
        return string.Format(PLAYER_UNEQUIPITEM, item_name);
    }

    /// <summary>
    /// Result codes: 0 means nothing mined, -2 means the bag is full for that item, and every other
    /// value (positive, -1, and so on) counts as success and names the item.
    /// </summary>
    public static string player_mine(string item_name, int result)
    {
        if(result == 0){
            return PLAYER_MINE_NOTHING;
        }else if(result == -2){
            return string.Format(PLAYER_MINE_BAGFILLED, item_name);
        }else{
            return string.Format(PLAYER_MINE, item_name);
        }
    }

    /// <summary>
    /// The remaining count picks the stage text: 0 means felled, 1 means nearly down, and anything
    /// else, including negative values, gives the plain axe-swing line.
    /// </summary>
    public static string player_cutdown(string tree_name, int remaining)
    {
        switch(remaining){
            case 0:
                return string.Format(PLAYER_CUTDOWN0, tree_name);
            case 1:
                return string.Format(PLAYER_CUTDOWN1, tree_name);
            default:
                return string.Format(PLAYER_CUTDOWN2, tree_name);
        }
    }

    /// <summary>
    /// havenokey is checked first, so a missing key wins even when passable is true. Otherwise
    /// passable true reports the door opened, and false reports it closed.
    /// </summary>
    public static string player_opendoor(string door_name, bool passable, bool havenokey)
    {
        if(havenokey){
            return string.Format(PLAYER_HAVENOKEY, door_name);
        }else if(passable){
            return string.Format(PLAYER_OPENDOOR, door_name);
        }else{
            return string.Format(PLAYER_CLOSEDOOR, door_name);
        }
    }

    /// <summary>
    /// Both branches show the item and the price. hasbought only decides between the purchase text
    /// and the not-enough-money text.
    /// </summary>
    public static string player_buyfromvender(string item_name, int price, bool hasbought)
    {
        if(hasbought){
            return string.Format(PLAYER_BUYFROMVENDER, item_name, price);
        }else{
            return string.Format(PLAYER_CANTBUYFROMVENDER, item_name, price);
        }
    }

    /// <summary>
    /// On failure the item name is dropped, because PLAYER_PLACEOBJECT_FAILED has no placeholder.
    /// </summary>
    public static string player_placeobject(string item_name, bool placed)
    {
        if(placed){
            return string.Format(PLAYER_PLACEOBJECT, item_name);
        }else{
            return PLAYER_PLACEOBJECT_FAILED;
        }
    }

    /// <summary>
    /// Same three-stage scheme as player_cutdown: 0 destroyed, 1 nearly broken, and any other value
    /// the generic hit line.
    /// </summary>
    public static string player_brakeobject(string item_name, int braking)
    {
        switch(braking){
            case 0:
                return string.Format(PLAYER_BRAKEOBJECT0, item_name);
            case 1:
                return string.Format(PLAYER_BRAKEOBJECT1, item_name);
            default:
                return string.Format(PLAYER_BRAKEOBJECT2, item_name);
        }
    }

    /// <summary>
    /// The arguments are swapped on the way into the template. The attack value becomes {0} and the
    /// outline becomes {1}, so the CSV text for ui_itemoutline_weapon must use that order.
    /// </summary>
    public static string itemexplain_weapon(string outline, int ap)
    {
        return string.Format(ITEMEXPLAIN_WEAPON, ap, outline);
    }

    /// <summary>
    /// Same argument order as the weapon version: the defence value is {0} and the outline is {1}.
    /// </summary>
    public static string itemexplain_shield(string outline, int dp)
    {
        return string.Format(ITEMEXPLAIN_SHIELD, dp, outline);
    }

    /// <summary>
    /// Consumables get the "used up" text and everything else the "broken" text. Both take only the
    /// item name.
    /// </summary>
    public static string item_broken(string item_name, bool is_consumables)
    {
        if(is_consumables){
            return string.Format(ITEM_USEUP, item_name);
        }else{
            return string.Format(ITEM_BROKEN, item_name);
        }
    }

    /// <summary>
    /// Converts the 0-based floor to the displayed 1-based floor: floor 0 shows as basement floor
    /// 1.
    /// </summary>
    public static string floorlocation_mine(int floor)
    {
        return string.Format(FLOORLOCATION_MINE, floor + 1);
    }

    /// <summary>
    /// Splits the forest into three bands of IBCONST.LAYER_SPLIT floors each. If the split were 5,
    /// floors 0 to 4 give the first name, 5 to 9 the second, and 10 or more the third. Negative
    /// floors fall in the first band.
    /// </summary>
    public static string floorlocation_forest(int floor)
    {
        if(floor < IBCONST.LAYER_SPLIT){
            return FLOORLOCATION_FOREST1;
        }else if(floor < IBCONST.LAYER_SPLIT * 2){
            return FLOORLOCATION_FOREST2;
        }else{
            return FLOORLOCATION_FOREST3;
        }
    }

    /// <summary>
    /// Adds 1 to the floor, as the mine does, so floor 0 is shown as floor 1.
    /// </summary>
    public static string floorlocation_ctower(int floor)
    {
        return string.Format(FLOORLOCATION_CTOWER, floor + 1);
    }

    /// <summary>
    /// With floor + 1 placed before the literal 00m, floor 0 reads as 100m and floor 4 as 500m.
    /// </summary>
    public static string floorlocation_alpine(int floor)
    {
        return string.Format(FLOORLOCATION_ALPINE, floor + 1);
    }

    /// <summary>
    /// Routes the dungeon id, compared against the IBDungeon constants, to the matching floor
    /// formatter. An id matching none of the four returns string.Empty rather than failing.
    /// </summary>
    public static string floorlocation(int dungeon_index, int floor)
    {
        if(dungeon_index == IBDungeon.MINE){
            return floorlocation_mine(floor);
        }else if(dungeon_index == IBDungeon.FOREST){
            return floorlocation_forest(floor);
        }else if(dungeon_index == IBDungeon.CLOCKTOWER){
            return floorlocation_ctower(floor);
        }else if(dungeon_index == IBDungeon.ALPINE){
            return floorlocation_alpine(floor);
        }else{
            return string.Empty;
        }
    }

    public static string date(int week, int day)
    {
        week += 1;  // 0base->1base
        // Days 0 to 5 pick DATE_0 to DATE_5, and every other value goes to DATE_6. For week 0 and
        // day 2 the result is "1", DATE_WEEK, a space, DATE_2 and DATE_WEEKDAY joined together.
        // The week number comes from int-to-string concatenation, not from a template.
        switch(day){
            case 0:
                return week + DATE_WEEK + " " + DATE_0 + DATE_WEEKDAY;
            case 1:
                return week + DATE_WEEK + " " + DATE_1 + DATE_WEEKDAY;
            case 2:
                return week + DATE_WEEK + " " + DATE_2 + DATE_WEEKDAY;
            case 3:
                return week + DATE_WEEK + " " + DATE_3 + DATE_WEEKDAY;
            case 4:
                return week + DATE_WEEK + " " + DATE_4 + DATE_WEEKDAY;
            case 5:
                return week + DATE_WEEK + " " + DATE_5 + DATE_WEEKDAY;
            default:
                return week + DATE_WEEK + " " + DATE_6 + DATE_WEEKDAY;
        }
    }

    /// <summary>
    /// Same 1-based week and day mapping as date, but the day character is wrapped in parentheses
    /// with no space and no DATE_WEEKDAY suffix.
    /// </summary>
    public static string date_short(int week, int day)
    {
        week += 1;  // 0base->1base
        switch(day){
            case 0:
                return week + DATE_WEEK + "(" + DATE_0 + ")";
            case 1:
                return week + DATE_WEEK + "(" + DATE_1 + ")";
            case 2:
                return week + DATE_WEEK + "(" + DATE_2 + ")";
            case 3:
                return week + DATE_WEEK + "(" + DATE_3 + ")";
            case 4:
                return week + DATE_WEEK + "(" + DATE_4 + ")";
            case 5:
                return week + DATE_WEEK + "(" + DATE_5 + ")";
            default:
                return week + DATE_WEEK + "(" + DATE_6 + ")";
        }
    }

    /// <summary>
    /// Like date without the DATE_WEEKDAY suffix: the week, DATE_WEEK, a space and the day
    /// character. blacksmith_orderdlg_days uses this form.
    /// </summary>
    public static string date_short2(int week, int day)
    {
        week += 1;  // 0base->1base
        switch(day){
            case 0:
                return week + DATE_WEEK + " " + DATE_0;
            case 1:
                return week + DATE_WEEK + " " + DATE_1;
            case 2:
                return week + DATE_WEEK + " " + DATE_2;
            case 3:
                return week + DATE_WEEK + " " + DATE_3;
            case 4:
                return week + DATE_WEEK + " " + DATE_4;
            case 5:
                return week + DATE_WEEK + " " + DATE_5;
            default:
                return week + DATE_WEEK + " " + DATE_6;
        }
    }

    /// <summary>
    /// Inserts the long date from date() into the CSV template. The week and day are passed
    /// 0-based, because date() does the +1.
    /// </summary>
    public static string ui_town_dialog_today_is(int week, int day)
    {
        return string.Format(UI_TOWN_DIALOG_TODAY_IS, IBTEXT.date(week, day));
    }

    public static string ui_town_dialog_todaysdeliver_is(int week, int day)
    {
        return string.Format(UI_TOWN_DIALOG_TODAYSDELIVER_IS, IBTEXT.date(week, day));
    }

    /// <summary>
    /// Builds the request phrase first, then places it as {0} in the CSV template. Because the
    /// phrase is passed as an argument and not as a format, braces inside an item name are not read
    /// as placeholders.
    /// </summary>
    public static string ui_client_dialog_recieve_order(string itemname, int itemnum)
    {
        return string.Format(UI_CLIENT_DIALOG_RECIEVE_ORDER, client_request_content(itemname, itemnum));
    }

    public static string ui_client_dialog_deliver_order(string itemname, int itemnum)
    {
        return string.Format(UI_CLIENT_DIALOG_DELIVER_ORDER, client_request_content(itemname, itemnum));
    }

    /// <summary>
    /// The number passed in becomes {0} as given, with no adjustment.
    /// </summary>
    public static string ui_client_dialog_miss_deadline(int num_delayed)
    {
        return string.Format(UI_CLIENT_DIALOG_MISS_DEADLINE, num_delayed);
    }

    /// <summary>
    /// Uses the same nesting as ui_client_dialog_recieve_order, with the received-order template.
    /// </summary>
    public static string ui_client_dialog_recieved(string itemname, int itemnum)
    {
        return string.Format(UI_CLIENT_DIALOG_RECIEVED, client_request_content(itemname, itemnum));
    }

    /// <summary>
    /// Formats the hard-coded item-and-count phrase. The three ui_client_dialog_* helpers reuse it.
    /// </summary>
    public static string client_request_content(string itemname, int itemnum)
    {
        return string.Format(CLIENT_REQUEST_CONTENT, itemname, itemnum);
    }

    /// <summary>
    /// is_halt is checked before is_cleared, so a halted client gives the refuse line even when
    /// cleared is also true. Only when both flags are false does the per-client greeting come back.
    /// An unknown client gives string.Empty.
    /// </summary>
    public static string CLIENT_GREETING(IBCLIENT client_id, bool is_halt, bool is_cleared)
    {
        if(is_halt == true){
            return CLIENT_REFUSE(client_id);
        }else if(is_cleared == true){
            return CLIENT_GAMEOVER(client_id);
        }else{
            switch(client_id){
                case IBCLIENT.MINISTER:
                    return CLIENT_MINISTER_GREETING;
                case IBCLIENT.GENERAL:
                    return CLIENT_GENERAL_GREETING;
                case IBCLIENT.MERCHANT:
                    return CLIENT_MERCHANT_GREETING;
                case IBCLIENT.BISHOP:
                    return CLIENT_BISHOP_GREETING;
                case IBCLIENT.ACADEMICIAN:
                    return CLIENT_ACADEMICIAN_GREETING;
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Plain lookup from IBCLIENT to the refuse line. Any value outside the five cases returns
    /// string.Empty.
    /// </summary>
    public static string CLIENT_REFUSE(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return CLIENT_MINISTER_REFUSE;
            case IBCLIENT.GENERAL:
                return CLIENT_GENERAL_REFUSE;
            case IBCLIENT.MERCHANT:
                return CLIENT_MERCHANT_REFUSE;
            case IBCLIENT.BISHOP:
                return CLIENT_BISHOP_REFUSE;
            case IBCLIENT.ACADEMICIAN:
                return CLIENT_ACADEMICIAN_REFUSE;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same lookup shape as CLIENT_REFUSE over the gameover strings. CLIENT_GREETING reaches it
    /// when is_cleared is set.
    /// </summary>
    public static string CLIENT_GAMEOVER(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return CLIENT_MINISTER_GAMEOVER;
            case IBCLIENT.GENERAL:
                return CLIENT_GENERAL_GAMEOVER;
            case IBCLIENT.MERCHANT:
                return CLIENT_MERCHANT_GAMEOVER;
            case IBCLIENT.BISHOP:
                return CLIENT_BISHOP_GAMEOVER;
            case IBCLIENT.ACADEMICIAN:
                return CLIENT_ACADEMICIAN_GAMEOVER;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// One of three per-level lookups that CLIENT_TALK dispatches to. Each returns string.Empty for
    /// an unlisted client.
    /// </summary>
    public static string client_talk_level0(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return CLIENT_MINISTER_TALK_LEVEL0;
            case IBCLIENT.GENERAL:
                return CLIENT_GENERAL_TALK_LEVEL0;
            case IBCLIENT.MERCHANT:
                return CLIENT_MERCHANT_TALK_LEVEL0;
            case IBCLIENT.BISHOP:
                return CLIENT_BISHOP_TALK_LEVEL0;
            case IBCLIENT.ACADEMICIAN:
                return CLIENT_ACADEMICIAN_TALK_LEVEL0;
            default:
                return string.Empty;
        }
    }
    public static string client_talk_level1(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return CLIENT_MINISTER_TALK_LEVEL1;
            case IBCLIENT.GENERAL:
                return CLIENT_GENERAL_TALK_LEVEL1;
            case IBCLIENT.MERCHANT:
                return CLIENT_MERCHANT_TALK_LEVEL1;
            case IBCLIENT.BISHOP:
                return CLIENT_BISHOP_TALK_LEVEL1;
            case IBCLIENT.ACADEMICIAN:
                return CLIENT_ACADEMICIAN_TALK_LEVEL1;
            default:
                return string.Empty;
        }
    }

    public static string client_talk_level2(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return CLIENT_MINISTER_TALK_LEVEL2;
            case IBCLIENT.GENERAL:
                return CLIENT_GENERAL_TALK_LEVEL2;
            case IBCLIENT.MERCHANT:
                return CLIENT_MERCHANT_TALK_LEVEL2;
            case IBCLIENT.BISHOP:
                return CLIENT_BISHOP_TALK_LEVEL2;
            case IBCLIENT.ACADEMICIAN:
                return CLIENT_ACADEMICIAN_TALK_LEVEL2;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// A non-empty objection_comment is returned instead of any client line. Passing null also
    /// takes that branch, because null differs from string.Empty, and so returns null. Otherwise
    /// levels 0 to 3 choose a talk block, and any other level gives string.Empty.
    /// </summary>
    public static string CLIENT_TALK(IBCLIENT client_id, int level, string objection_comment = "")
    {
        if(objection_comment != string.Empty){
            return objection_comment;
        }else{
            switch(level){
                case 0:
                    return client_talk_level0(client_id);
                case 1:
                    return client_talk_level1(client_id);
                case 2:
                    return client_talk_level2(client_id);
                // Level 3 has no block of its own and returns the level-2 text.
                case 3:
                    {
                        return client_talk_level2(client_id);
                    }
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Per-client lookup of the "please" lines. Unknown clients get string.Empty.
    /// </summary>
    public static string client_please(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return CLIENT_MINISTER_PLEASE;
            case IBCLIENT.GENERAL:
                return CLIENT_GENERAL_PLEASE;
            case IBCLIENT.MERCHANT:
                return CLIENT_MERCHANT_PLEASE;
            case IBCLIENT.BISHOP:
                return CLIENT_BISHOP_PLEASE;
            case IBCLIENT.ACADEMICIAN:
                return CLIENT_ACADEMICIAN_PLEASE;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The level-free thanks line. client_thanks_lv covers the level-specific variants.
    /// </summary>
    public static string client_thanks(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return CLIENT_MINISTER_THANKS;
            case IBCLIENT.GENERAL:
                return CLIENT_GENERAL_THANKS;
            case IBCLIENT.MERCHANT:
                return CLIENT_MERCHANT_THANKS;
            case IBCLIENT.BISHOP:
                return CLIENT_BISHOP_THANKS;
            case IBCLIENT.ACADEMICIAN:
                return CLIENT_ACADEMICIAN_THANKS;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// rellv 1, 2 and 3 each pick a block of thanks. The inner switches have no default, so an
    /// unlisted client, like any other rellv including 0, falls through to the final string.Empty.
    /// </summary>
    public static string client_thanks_lv(IBCLIENT client_id, int rellv)
    {
        if(rellv == 1)
            {
            switch(client_id){
                case IBCLIENT.MINISTER:
                    return CLIENT_MINISTER_THANKS_LV1;
                case IBCLIENT.GENERAL:
                    return CLIENT_GENERAL_THANKS_LV1;
                case IBCLIENT.MERCHANT:
                    return CLIENT_MERCHANT_THANKS_LV1;
                case IBCLIENT.BISHOP:
                    return CLIENT_BISHOP_THANKS_LV1;
                case IBCLIENT.ACADEMICIAN:
                    return CLIENT_ACADEMICIAN_THANKS_LV1;
            }
        }
        else if(rellv == 2)
        {
            switch(client_id){
                case IBCLIENT.MINISTER:
                    return CLIENT_MINISTER_THANKS_LV2;
                case IBCLIENT.GENERAL:
                    return CLIENT_GENERAL_THANKS_LV2;
                case IBCLIENT.MERCHANT:
                    return CLIENT_MERCHANT_THANKS_LV2;
                case IBCLIENT.BISHOP:
                    return CLIENT_BISHOP_THANKS_LV2;
                case IBCLIENT.ACADEMICIAN:
                    return CLIENT_ACADEMICIAN_THANKS_LV2;
            }
        }
        else if(rellv == 3)
        {
            switch(client_id){
                case IBCLIENT.MINISTER:
                    return CLIENT_MINISTER_THANKS_LV3;
                case IBCLIENT.GENERAL:
                    return CLIENT_GENERAL_THANKS_LV3;
                case IBCLIENT.MERCHANT:
                    return CLIENT_MERCHANT_THANKS_LV3;
                case IBCLIENT.BISHOP:
                    return CLIENT_BISHOP_THANKS_LV3;
                case IBCLIENT.ACADEMICIAN:
                    return CLIENT_ACADEMICIAN_THANKS_LV3;
            }
        }
        // Shared fallback for out-of-range levels and unmatched clients.
        return string.Empty;
    }

    /// <summary>
    /// Returns the GETANGLY field for the client, with string.Empty for unknown values.
    /// </summary>
    public static string client_getangry(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return CLIENT_MINISTER_GETANGLY;
            case IBCLIENT.GENERAL:
                return CLIENT_GENERAL_GETANGLY;
            case IBCLIENT.MERCHANT:
                return CLIENT_MERCHANT_GETANGLY;
            case IBCLIENT.BISHOP:
                return CLIENT_BISHOP_GETANGLY;
            case IBCLIENT.ACADEMICIAN:
                return CLIENT_ACADEMICIAN_GETANGLY;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Full client name, or string.Empty outside the five IBCLIENT cases.
    /// </summary>
    public static string client_name(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return MINISTER_NAME;
            case IBCLIENT.GENERAL:
                return GENERAL_NAME;
            case IBCLIENT.MERCHANT:
                return MERCHANT_NAME;
            case IBCLIENT.BISHOP:
                return BISHOP_NAME;
            case IBCLIENT.ACADEMICIAN:
                return ACADEMICIAN_NAME;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Short client name with the same five cases and empty fallback.
    /// </summary>
    public static string client_shortname(IBCLIENT client_id)
    {
        switch(client_id){
            case IBCLIENT.MINISTER:
                return MINISTER_SHORT_NAME;
            case IBCLIENT.GENERAL:
                return GENERAL_SHORT_NAME;
            case IBCLIENT.MERCHANT:
                return MERCHANT_SHORT_NAME;
            case IBCLIENT.BISHOP:
                return BISHOP_SHORT_NAME;
            case IBCLIENT.ACADEMICIAN:
                return ACADEMICIAN_SHORT_NAME;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// {0} in the CSV template gets the day count and {1} the short date from date_short2. The week
    /// and day are passed 0-based.
    /// </summary>
    public static string blacksmith_orderdlg_days(int days, int week, int day)
    {
        string day2 = date_short2(week, day);
        return string.Format(IBTEXT.BLACKSMITH_ORDERDLG_DAYS, days, day2);
    }

    /// <summary>
    /// Only smith and para have full names here. Every other IBPARTNER value returns string.Empty.
    /// </summary>
    public static string subcontractor_name(IBPARTNER partner)
    {
        switch (partner)
        {
            case IBPARTNER.smith:
                return BLACKSMITH_NAME;
            case IBPARTNER.para:
                return PARA_NAME;

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Covers five partners, unlike subcontractor_name, so the rookie, swiftrunner and ex-sergeant
    /// show only a short name.
    /// </summary>
    public static string subcontractor_shortname(IBPARTNER partner)
    {
        switch (partner){
            case IBPARTNER.smith:
                return BLACKSMITH_SHORT_NAME;
            case IBPARTNER.para:
                return PARA_SHORT_NAME;
            case IBPARTNER.rookie:
                return ROOKIE_SHORT_NAME;
            case IBPARTNER.swiftrunner:
                return SWIFTRUNNER_SHORT_NAME;
            case IBPARTNER.ex_sergeant:
                return EXSERGEANT_SHORT_NAME;
            default: return string.Empty;
        }
    }

    /// <summary>
    /// The deadline is rendered with the long date() form and passed as {1}, after the item name in
    /// {0}.
    /// </summary>
    public static string subcontractor_blacksmith_ordered(string itemname, int week, int day)
    {
        string deadline = IBTEXT.date(week, day);
        return string.Format(SUBCONTRACTOR_BLACKSMITH_ORDERED, itemname, deadline);
    }

    /// <summary>
    /// {0} is the item and {1} the count. The count is inserted unchanged.
    /// </summary>
    public static string subcontractor_blacksmith_cantdeliver(string itemname, int count)
    {
        return string.Format(SUBCONTRACTOR_BLACKSMITH_CANTDELIVER, itemname, count);
    }

    public static string subcontractor_blacksmith_deliveragain(string itemname)
    {
        return string.Format(SUBCONTRACTOR_BLACKSMITH_DELIVERAGAIN, itemname);
    }

    /// <summary>
    /// Uses no template. It joins the name, one space and the count, so ("Ore", 3) gives "Ore 3",
    /// whatever the CSV contains.
    /// </summary>
    public static string subcontractor_delivered(string itemname, int count)
    {
        return itemname + " " + count;
    }

    /// <summary>
    /// The deadline text is computed before the switch, even for partners that end up returning
    /// string.Empty. Only rookie, swiftrunner and ex_sergeant have order templates; smith and para
    /// have their own helpers.
    /// </summary>
    public static string subcontractor_partner_ordered(IBPARTNER partner, string itemname, int week, int day)
    {
        string deadline = IBTEXT.date(week, day);
        switch (partner){
            case IBPARTNER.rookie: return string.Format(SUBCONTRACTOR_ROOKIE_ORDERED, itemname, deadline);
            case IBPARTNER.swiftrunner: return string.Format(SUBCONTRACTOR_SWIFTRUNNER_ORDERED, itemname, deadline);
            case IBPARTNER.ex_sergeant: return string.Format(SUBCONTRACTOR_EXSERGEANT_ORDERED, itemname, deadline);
        }
        return string.Empty;
    }

    /// <summary>
    /// Same three-partner dispatch as subcontractor_partner_ordered, with the item as {0} and the
    /// count as {1}.
    /// </summary>
    public static string subcontractor_partner_cantdeliver(IBPARTNER partner, string itemname, int count)
    {
        switch (partner){
            case IBPARTNER.rookie: return string.Format(SUBCONTRACTOR_ROOKIE_CANTDELIVER, itemname, count);
            case IBPARTNER.swiftrunner: return string.Format(SUBCONTRACTOR_SWIFTRUNNER_CANTDELIVER, itemname, count);
            case IBPARTNER.ex_sergeant: return string.Format(SUBCONTRACTOR_EXSERGEANT_CANTDELIVER, itemname, count);
        }
        return string.Empty;
    }

    /// <summary>
    /// Item name only. Partners outside the three cases return string.Empty.
    /// </summary>
    public static string subcontractor_partner_deliveragain(IBPARTNER partner, string itemname)
    {
        switch (partner){
            case IBPARTNER.rookie: return string.Format(SUBCONTRACTOR_ROOKIE_DELIVERAGAIN, itemname);
            case IBPARTNER.swiftrunner: return string.Format(SUBCONTRACTOR_SWIFTRUNNER_DELIVERAGAIN, itemname);
            case IBPARTNER.ex_sergeant: return string.Format(SUBCONTRACTOR_EXSERGEANT_DELIVERAGAIN, itemname);
        }
        return string.Empty;
    }

    /// <summary>
    /// Para's order text. Like the blacksmith version, it puts the long-form deadline in {1}.
    /// </summary>
    public static string subcontractor_para_ordered(string itemname, int week, int day)
    {
        string deadline = IBTEXT.date(week, day);
        return string.Format(SUBCONTRACTOR_PARA_ORDERED, itemname, deadline);
    }

    /// <summary>
    /// Fills para's cannot-deliver template with the item as {0} and the count as {1}.
    /// </summary>
    public static string subcontractor_para_cantdeliver(string itemname, int count)
    {
        return string.Format(SUBCONTRACTOR_PARA_CANTDELIVER, itemname, count);
    }

    /// <summary>
    /// Para's deliver-again template takes only the item name.
    /// </summary>
    public static string subcontractor_para_deliveragain(string itemname)
    {
        return string.Format(SUBCONTRACTOR_PARA_DELIVERAGAIN, itemname);
    }

    /// <summary>
    /// The price comes from IBCONST.get_giveaway_price. Exactly 0 selects the "dump only" text with
    /// no number, and any other value, negative included, is formatted into HOME_GIVEAWAY_PRICE.
    /// </summary>
    public static string home_giveaway_price(int itemid, int item_times)
    {
        int price = IBCONST.get_giveaway_price(itemid, item_times);
        if(price == 0){
            return HOME_ONLY_DUMP;
        }else{
            return string.Format(HOME_GIVEAWAY_PRICE, price);
        }
    }

    /// <summary>
    /// The file name passed in goes into {0} as given.
    /// </summary>
    public static string home_saved(string filename)
    {
        return string.Format(HOME_SAVED, filename);
    }
    
    /// <summary>
    /// Tavern greeting for the three hireable partners. Any other IBPARTNER value gives
    /// string.Empty.
    /// </summary>
    public static string subcontractor_intavern_greeting(IBPARTNER partner)
    {
        switch (partner){
            case IBPARTNER.rookie:       return SUBCONTRACTOR_ROOKIE_GREETING;
            case IBPARTNER.swiftrunner:  return SUBCONTRACTOR_SWIFTRUNNER_GREETING;
            case IBPARTNER.ex_sergeant:  return SUBCONTRACTOR_EXSERGEANT_GREETING;
        }
        return string.Empty;
    }

    /// <summary>
    /// An amount of zero or less always shows the borrow label, whatever is_borrowed says. Above
    /// zero, the label is repay when is_borrowed is true and borrow when it is false.
    /// </summary>
    public static string home_command_borrow(int amount, bool is_borrowed)
    {
        if(amount <= 0){
            return HOME_COMMAND_BORROW;
        }else{
            return is_borrowed == false ? HOME_COMMAND_BORROW : HOME_COMMAND_REPAY;
        }
    }

    /// <summary>
    /// Zero or less shows the cannot-borrow outline. Otherwise a false is_borrowed formats the
    /// amount and interest into the borrow outline, and a true one formats amount_borrowed into the
    /// repay outline. amount and interest are ignored in that repay case.
    /// </summary>
    public static string home_command_borrow_outline(int amount, int interest, int amount_borrowed, bool is_borrowed)
    {
        if(amount <= 0){
            return HOME_COMMAND_CANTBORROW_OUTLINE;
        }else{
            return (
                is_borrowed == false
                ? string.Format(HOME_COMMAND_BORROW_OUTLINE, amount, interest)
                : string.Format(HOME_COMMAND_REPAY_OUTLINE, amount_borrowed)
            );
        }
    }

    /// <summary>
    /// {0} is the amount and {1} the interest, in the same order as the borrow outline.
    /// </summary>
    public static string home_message_borrow(int amount, int interest)
    {
        return string.Format(HOME_MESSAGE_BORROW, amount, interest);
    }

    /// <summary>
    /// The single amount fills {0} of the repay message.
    /// </summary>
    public static string home_message_repay(int amount)
    {
        return string.Format(HOME_MESSAGE_REPAY, amount);
    }

    /// <summary>
    /// The three strings are placed as {0}, {1} and {2} in this order. The CSV text for
    /// home_info_outline must use the same positions.
    /// </summary>
    public static string home_info_outline(string outline, string dropitem, string living)
    {
        return string.Format(HOME_INFO_OUTLINE, outline, dropitem, living);
    }
    #endregion
}
