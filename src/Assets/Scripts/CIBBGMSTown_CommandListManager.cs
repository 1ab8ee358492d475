/*
 * Builds four fixed command menus for the town screen (town, order, trip and misc) and tracks
 * which menu is showing and which entry is highlighted. init must run first, because it fills
 * cmdlists and points crntlist at the town menu, which every other method dereferences. select and
 * select_back move between menus by matching an entry's command ID to a menu's own ID through
 * get_commandlist. When no menu matches, the ID is handed back for the caller to act on.
 * select_next and select_prev move the cursor within the current menu, wrapping at either end.
 */
using System.Collections.Generic;

class CIBBGMSTown_CommandListManager
{
  /// <summary>
  /// The menu now on screen; it stays null until init runs.
  /// </summary>
  CIBBGMSTown_CommandList crntlist;
  /// <summary>
  /// Holds the menus in build order (town, order, trip, misc); get_commandlist searches them by ID.
  /// </summary>
  List<CIBBGMSTown_CommandList> cmdlists = new List<CIBBGMSTown_CommandList>();
  /// <summary>
  /// Cursor index into crntlist's entries; every menu change through select, select_back or
  /// set_current_town resets it to 0.
  /// </summary>
  int sel;

  /// <summary>
  /// The top menu is tagged TOWN. Its ORDER, TRIP and MISC entries carry the IDs of the three
  /// sub-menus, so selecting one opens that menu. HOME, AUDIENCE and TAKEDAYOFF match no menu, so
  /// select returns them as plain IDs.
  /// </summary>
  CIBBGMSTown_CommandList create_command_town()
  {
    var cmdlist = new CIBBGMSTown_CommandList();
    cmdlist.init(TownCommandID.TOWN, IBSPRITE.landscape[IBSPRITE.LS_HOMETOWN_DAY], IBSPRITE.landscape[IBSPRITE.LS_HOMETOWN_EVENING]);
    cmdlist.pushback(TownCommandID.HOME, csvdictionary.CCSVDictionary.value("town_gethome"), csvdictionary.CCSVDictionary.value("town_gethome_outline"), true);
    cmdlist.pushback(TownCommandID.AUDIENCE, csvdictionary.CCSVDictionary.value("town_audience"), csvdictionary.CCSVDictionary.value("town_audience_outline"), true);
    cmdlist.pushback(TownCommandID.ORDER, csvdictionary.CCSVDictionary.value("town_getorders"), csvdictionary.CCSVDictionary.value("town_getorders_outline"), true);
    cmdlist.pushback(TownCommandID.TRIP, csvdictionary.CCSVDictionary.value("town_trip"), csvdictionary.CCSVDictionary.value("town_trip_outline"), true);
    cmdlist.pushback(TownCommandID.MISC, csvdictionary.CCSVDictionary.value("town_misc"), csvdictionary.CCSVDictionary.value("town_misc_outline"), true);
    cmdlist.pushback(TownCommandID.TAKEDAYOFF, csvdictionary.CCSVDictionary.value("town_takedayoff"), csvdictionary.CCSVDictionary.value("town_takedayoff_outline"), true);
    return cmdlist;
  }

  /// <summary>
  /// Its last entry carries TOWN, and select_back relies on that last entry to return to the top
  /// menu.
  /// </summary>
  CIBBGMSTown_CommandList create_command_order()
  {
    var cmdlist = new CIBBGMSTown_CommandList();
    cmdlist.init(TownCommandID.ORDER, IBSPRITE.landscape[IBSPRITE.LS_TOWN_DAY], IBSPRITE.landscape[IBSPRITE.LS_TOWN_EVENING]);
    cmdlist.pushback(TownCommandID.MINISTER, csvdictionary.CCSVDictionary.value("minister_name"), csvdictionary.CCSVDictionary.value("town_order_minister_outline"), true);
    cmdlist.pushback(TownCommandID.GENERAL, csvdictionary.CCSVDictionary.value("general_name"), csvdictionary.CCSVDictionary.value("town_order_general_outline"), true);
    cmdlist.pushback(TownCommandID.MERCHANT, csvdictionary.CCSVDictionary.value("merchant_name"), csvdictionary.CCSVDictionary.value("town_order_merchant_outline"), true);
    cmdlist.pushback(TownCommandID.BISHOP, csvdictionary.CCSVDictionary.value("bishop_name"), csvdictionary.CCSVDictionary.value("town_order_bishop_outline"), true);
    cmdlist.pushback(TownCommandID.ACADEMICIAN, csvdictionary.CCSVDictionary.value("academician_name"), csvdictionary.CCSVDictionary.value("town_order_academician_outline"), true);
    cmdlist.pushback(TownCommandID.TOWN, csvdictionary.CCSVDictionary.value("town_order_return"), csvdictionary.CCSVDictionary.value("town_order_academician_return"), true);
    return cmdlist;
  }

  CIBBGMSTown_CommandList create_command_trip()
  {
    var cmdlist = new CIBBGMSTown_CommandList();
    // Both landscape arguments are the same trip image.
    cmdlist.init(TownCommandID.TRIP, IBSPRITE.landscape[IBSPRITE.LS_TRIP], IBSPRITE.landscape[IBSPRITE.LS_TRIP]);
    cmdlist.pushback(TownCommandID.MINE, csvdictionary.CCSVDictionary.value("town_trip_mine"), csvdictionary.CCSVDictionary.value("town_trip_mine_outline"), true);
    cmdlist.pushback(TownCommandID.FOREST, csvdictionary.CCSVDictionary.value("town_trip_forest"), csvdictionary.CCSVDictionary.value("town_trip_forest_outline"), true);
    cmdlist.pushback(TownCommandID.CLOCK, csvdictionary.CCSVDictionary.value("town_trip_clocktower"), csvdictionary.CCSVDictionary.value("town_trip_clocktower_outline"), true);
    cmdlist.pushback(TownCommandID.ALPINE, csvdictionary.CCSVDictionary.value("town_trip_alpine"), csvdictionary.CCSVDictionary.value("town_trip_alpine_outline"), true);
    cmdlist.pushback(TownCommandID.TOWN, csvdictionary.CCSVDictionary.value("town_trip_return"), csvdictionary.CCSVDictionary.value("town_trip_return_outline"), true);
    return cmdlist;
  }

  CIBBGMSTown_CommandList create_command_misc()
  {
    var cmdlist = new CIBBGMSTown_CommandList();
    cmdlist.init(TownCommandID.MISC, IBSPRITE.landscape[IBSPRITE.LS_TOWN_DAY], IBSPRITE.landscape[IBSPRITE.LS_TOWN_EVENING]);
    cmdlist.pushback(TownCommandID.TAVERN, csvdictionary.CCSVDictionary.value("town_misc_tavern"), csvdictionary.CCSVDictionary.value("town_misc_tavern_outline"), true);
    cmdlist.pushback(TownCommandID.WEAPONSHOP, csvdictionary.CCSVDictionary.value("town_misc_weaponshop"), csvdictionary.CCSVDictionary.value("town_misc_weaponshop_outline"), true);
    cmdlist.pushback(TownCommandID.PARASHOUSE, csvdictionary.CCSVDictionary.value("town_misc_parashouse"), csvdictionary.CCSVDictionary.value("town_misc_parashouse_outline"), true);
    cmdlist.pushback(TownCommandID.TOWN, csvdictionary.CCSVDictionary.value("town_misc_return"), csvdictionary.CCSVDictionary.value("town_misc_parashouse_return"), true);
    return cmdlist;
  }

  /** @brief 初期化
  * リソースは先に読んだものを持ってなきゃダメですよってことで
  */
  public void init()
  {
    // データ初期化
    this.cmdlists.Clear();
    // The order matters, because crntlist takes index 0 below, so the town menu has to be added
    // first.
    this.cmdlists.Add(create_command_town());
    this.cmdlists.Add(create_command_order());
    this.cmdlists.Add(create_command_trip());
    this.cmdlists.Add(create_command_misc());

    this.crntlist = this.cmdlists[0];
  }

  /** @brief 選択中のコマンドを選択
  * @param towncommandid  特定コマンドを指定できます
  * この先に新しいコマンドリストが存在していればそちらに移動、存在していなければ
  * 選択したコマンドは何ですか？と返す
  */
  public int select(int towncommandid = -1)
  {
    // A disabled entry returns 0 and changes nothing.
    if ( !this.crntlist.enabled(this.sel) )
      return 0;

    int cmd;
    // The default of -1 means use the highlighted entry; any other value is used as the command
    // even if the current menu has no such entry.
    if (towncommandid == -1)
      cmd = this.crntlist.command(this.sel);
    else
      cmd = towncommandid;
    // For example, in the town menu with ORDER highlighted, the order menu is found, becomes
    // current with the cursor at 0, and -1 is returned. With HOME highlighted, no menu has that
    // ID, so HOME's ID is returned and the state is unchanged.
    var commandlist = get_commandlist(cmd);
    if (commandlist == null)
      return cmd;
    this.crntlist = commandlist;
    this.sel = 0;
    return -1;
  }

  public void select_next()
  {
    // The cursor wraps, so with six entries sel 5 goes to 0.
    if (this.sel == this.crntlist.num_command() - 1)
      this.sel = 0;
    else
      ++this.sel;
  }

  public void select_prev()
  {
    // With six entries, sel 0 goes to 5; this assumes the menu has at least one entry.
    if (this.sel == 0)
      this.sel = this.crntlist.num_command() - 1;
    else
      --this.sel;
  }

  /** @brief 戻る
  * まぁもう戻るだよ自明だよ
  */
  public int select_back()
  {
    // At the top level there is nothing to go back to, so the TOWN ID is returned and the menu
    // stays as it is.
    if (this.crntlist.commandid() == TownCommandID.TOWN)
      return this.crntlist.commandid();

    // Takes the last entry's command, which is TOWN in each sub-menu built above, so going back
    // lands on the town menu with the cursor at 0. Unlike select, this does not check whether the
    // entry is enabled.
    var cmd = this.crntlist.command(this.crntlist.num_command() - 1);
    var commandlist = get_commandlist(cmd);
    if (commandlist == null)
      return cmd;
    this.crntlist = commandlist;
    this.sel = 0;
    return -1;
  }

  //  現在位置取得
  public int selected()
  {
    return this.sel;
  }

  // 現在位置設定
  public void set_selected(int selected)
  {
    // There is no range check, so a value outside the current menu's entries is stored as it is.
    this.sel = selected;
  }

  // 町に行け
  public void set_current_town()
  {
    // Picks the menu by using the TOWN ID value as a list index rather than through
    // get_commandlist.
    this.crntlist = this.cmdlists[TownCommandID.TOWN];
    this.sel = 0;
  }

  // 現在地コマンドリスト取得
  public CIBBGMSTown_CommandList current_commandlist()
  {
    return this.crntlist;
  }

  // 指定コマンドリスト取得
  public CIBBGMSTown_CommandList get_commandlist(int commandid)
  {
    // A linear search that returns the first menu whose own ID matches. It returns null when none
    // matches, which select and select_back treat as "no sub-menu".
    for (var i=0; i < this.cmdlists.Count; ++ i)
    {
      if (this.cmdlists[i].commandid() != commandid) continue;
      return this.cmdlists[i];
    }

    return null;
  }
}
