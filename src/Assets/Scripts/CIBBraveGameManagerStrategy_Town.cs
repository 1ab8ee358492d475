/*
 * Runs the town screen as one game-manager strategy: init finds the UI under the Town object and
 * hides it, OnStrategyStart shows it, OnKeyDown turns input into menu moves or strategy switches,
 * and Update ticks the widgets. The menus and the cursor come from cmdm; when a selection yields
 * -1, the list is redrawn and the frame hidden, and Update then shows it again. Taking a day off
 * walks a small state machine: town, then deadlinedlg listing missions due today, then deliverdlg
 * listing partner deliveries if any exist, and back to town, where ibbrave.deliver_order_items is
 * called. The strategy is the dialog's notify target, so it can show the dialog's list when the
 * dialog appears.
 */
using UnityEngine;
using UnityEngine.UI;

class CIBBraveGameManagerStrategy_Town : CIBBraveGameManagerStrategy, IUIUpDownBox_Notify
{
  // 街開始時の日付スキップとか、それ用のとこ。
  enum STATE
  {
    town,
    deadlinedlg,
    deliverdlg,
  }

  GameObject town;
  Image lscape;
  CUIIBInfoFrame info;
  CUIIconList cmd;
  CUISimpleText exp;
  CUIMessageDialog newdaydlg;
  CUIIconListScroll newdaydlg_list;
  CIBUserInterface_Town uitown;

  // 現状態
  CIBBraveGameManagerStrategy_Town.STATE state;

  /// <summary>
  /// Owns the menu lists and the current selection; every redraw and explanation reads from it.
  /// </summary>
  CIBBGMSTown_CommandListManager cmdm = new CIBBGMSTown_CommandListManager();

  // 説明を表示するゾ
  void show_explain()
  {
    // Reads the explanation at the selected position of the current list, so the selection must
    // lie within that list.
    this.exp.set_text(this.cmdm.current_commandlist().explain(this.cmdm.selected()));
  }

  // リスト表示を変更するゾ
  void refresh_list()
  {
    var commandlist = this.cmdm.current_commandlist();
    // Walks every slot the widget has, not just the commands; slots beyond num_command() are
    // blanked so a shorter list leaves no names from a longer one. Disabled commands are drawn at
    // half brightness.
    for (var idx = 0; idx < this.cmd.count_item(); ++ idx)
    {
      if (idx < commandlist.num_command())
      {
        this.cmd.set_item(idx, commandlist.name(idx));
        this.cmd.set_color(idx, commandlist.enabled(idx) ? new Color(1f, 1f, 1f) : new Color(0.5f, 0.5f, 0.5f));
      }
      else
      {
        this.cmd.set_item(idx, string.Empty);
      }
    }
    this.cmd.set_selected(this.cmdm.selected());
    // The backdrop follows the time of day, so this must be called again after the date changes.
    this.lscape.sprite = this.cmdm.current_commandlist().landscape(ibbrave.is_evening());
  }

  void refresh_info()
  {
    this.info.set_cash(this.ibbrave.cash());
    this.info.set_date(this.ibbrave.date_week(), this.ibbrave.date_day());
    this.info.set_keyflag(this.ibbrave.doorkey_flags());
    this.info.set_status(this.ibbrave.char_player().HP_MAX(), this.ibbrave.char_player().AP(), this.ibbrave.char_player().DP());
  }

  // 期限あともう少しクエストリストからデータ拾ってくるゾ
  void refresh_deadline_list()
  {
    CIBBraveGameManagerStrategy_Town.refresh_deadline_list(this.newdaydlg, this.newdaydlg_list, this.ibbrave);
  }
  /// <summary>
  /// Static and driven only by its arguments, so it fills whichever dialog and list it is given.
  /// </summary>
  public static void refresh_deadline_list(CUIMessageDialog newdaydlg, CUIIconListScroll newdaydlg_list, CIBBrave ibbrave)
  {
    newdaydlg.set_message(IBTEXT.ui_town_dialog_today_is(ibbrave.date_week(), ibbrave.date_day()));
    newdaydlg_list.clear_contentitem();
    var clientmanager = ibbrave.clientmanager();

    // Visits every client id from MINISTER up to but not including NUM.
    for (var id = IBCLIENT.MINISTER; id < IBCLIENT.NUM; ++id)
    {
      // この子達からのご依頼の数だけ回しますよ
      for (var idx = 0; idx < clientmanager.num_offered_mission(id); ++ idx)
      {
        var clientmission = clientmanager.mission_offered(id, idx);
        // Only missions whose term falls on exactly today's week and day are listed.
        if (clientmission.term_day() != ibbrave.date_day() || clientmission.term_week() != ibbrave.date_week())
        {
          continue;
        }
        var item = IBData.item.item(clientmission.item_id());
        var mission_num = clientmanager.count_item_offered(clientmission.item_id());
        var itemtimes_all = ibbrave.itemtimes_all(clientmission.item_id());
        var listid = newdaydlg_list.pushback_item(null, IBTEXT.client_shortname(id));
        newdaydlg_list.set_subitem("Content", listid, IBTEXT.client_request_content(item.item_name(), clientmission.item_num()));
        // The colour ranks how well stock covers demand. If count_item_offered for this item fits
        // within itemtimes_all, the row shows ENOUGH_ALL. Otherwise, if this mission's item_num
        // fits, it shows ENOUGH; if not, NOT_ENOUGH. Example: a count of 5, item_num 3 and stock 4
        // gives MISSIONLIST_ENOUGH.
        if (mission_num <= itemtimes_all)
        {
          newdaydlg_list.set_subitem_font("Content", listid, IBFONT.PLANE_BOLD);
          newdaydlg_list.set_subitem_color("Content", listid, IBCOLOR.MISSIONLIST_ENOUGH_ALL);
        }
        else
        if (clientmission.item_num() <= itemtimes_all)
        {
          newdaydlg_list.set_subitem_font("Content", listid, IBFONT.PLANE_BOLD);
          newdaydlg_list.set_subitem_color("Content", listid, IBCOLOR.MISSIONLIST_ENOUGH);
        }
        else
        {
          newdaydlg_list.set_subitem_font("Content", listid, IBFONT.PLANE_MEDIUM);
          newdaydlg_list.set_subitem_color("Content", listid, IBCOLOR.MISSIONLIST_NOT_ENOUGH);
        }
      }
    }
    // When every row fits on screen (count at most itemnum), the list gets no cursor; only a
    // scrolling list starts with row 0 selected. This runs before the placeholder is added, so an
    // empty list ends with no selection.
    if (newdaydlg_list.count_item_all() <= newdaydlg_list.itemnum)
    {
      newdaydlg_list.set_selected_none();
    }
    else
    {
      newdaydlg_list.set_selected(0);
    }

    // An empty list gets a single "-" row with the "nothing" text, so the dialog is never blank.
    if (newdaydlg_list.count_item_all() == 0)
    {
      var listid = newdaydlg_list.pushback_item(null, "-");
      newdaydlg_list.set_subitem("Content", listid, csvdictionary.CCSVDictionary.value("ui_town_dialog_nothing"));
      newdaydlg_list.set_subitem_font("Content", listid, IBFONT.PLANE_BOLD);
      newdaydlg_list.set_subitem_color("Content", listid, IBCOLOR.MISSIONLIST_ENOUGH_ALL);
    }
  }

  void refresh_delivered_list()
  {
    CIBBraveGameManagerStrategy_Town.refresh_delivered_list(this.newdaydlg, this.newdaydlg_list, this.ibbrave);
  }
  public static void refresh_delivered_list(CUIMessageDialog newdaydlg, CUIIconListScroll newdaydlg_list, CIBBrave ibbrave)
  {
    newdaydlg_list.clear_contentitem();

    // 今日納品日の発注先マネージャを取得
    var subconmanager = ibbrave.ibpartners();
    var orderlist = new System.Collections.Generic.List<CIBPartnerOrder>();
    // Fills orderlist with the partner orders due on the current date, taken from ibbrave.adate().
    subconmanager.get_orders_delivertoday(ref orderlist, ibbrave.adate());
    newdaydlg.set_message(IBTEXT.ui_town_dialog_todaysdeliver_is(ibbrave.date_week(), ibbrave.date_day()));
    foreach (var ord in orderlist)
    {
      var listid = newdaydlg_list.pushback_item(null, IBTEXT.subcontractor_shortname(ord.partner()));
      newdaydlg_list.set_subitem("Content", listid, IBTEXT.subcontractor_delivered(ord.item().item_name(), ord.count() ) );
      newdaydlg_list.set_subitem_font("Content", listid, IBFONT.PLANE_BOLD);
      newdaydlg_list.set_subitem_color("Content", listid, IBCOLOR.DELIVERLIST_PLANE);
    }
    // Uses the same selection and empty-list rules as the deadline list.
    if (newdaydlg_list.count_item_all() <= newdaydlg_list.itemnum)
    {
      newdaydlg_list.set_selected_none();
    }
    else
    {
      newdaydlg_list.set_selected(0);
    }

    if (newdaydlg_list.count_item_all() == 0)
    {
      var listid = newdaydlg_list.pushback_item(null, "-");
      newdaydlg_list.set_subitem("Content", listid, csvdictionary.CCSVDictionary.value("ui_town_dialog_nothing"));
      newdaydlg_list.set_subitem_font("Content", listid, IBFONT.PLANE_BOLD);
      newdaydlg_list.set_subitem_color("Content", listid, IBCOLOR.DELIVERLIST_PLANE);
    }
  }

  public override void init(int strategy_index, CIBBraveGameManagerStrategyManager strategymanager)
  {
    base.init(strategy_index, strategymanager);

    // UI類を拾ってくる
    this.town = GameObject.Find("Town");
    // GameObject.Find returns only active objects, so Town must be active in the scene when this
    // runs; otherwise init stops here and every UI field stays null.
    if (this.town == null)
    {
      Debug.Log("dont make town invisible");
      return;
    }

    // コマンドフレームの取得
    var child = this.town.transform.FindChild("TownCommandFrame").gameObject;
    this.cmd = child.GetComponent<CUIIconList>();
    this.cmd.init(null);

    // 説明フレームの取得
    child = this.town.transform.FindChild("TownExplainFrame").gameObject;
    this.exp = child.GetComponent<CUISimpleText>();
    this.exp.init(null);

    // 情報フレームの取得
    child = this.town.transform.FindChild("InfoFrame").gameObject;
    this.info = child.GetComponent<CUIIBInfoFrame>();
    this.info.init();

    // 風景の取得
    child = this.town.transform.FindChild("LandScape").gameObject;
    this.lscape = child.GetComponent<Image>();

    // 日にち跨ぎだーっ
    child = this.town.transform.FindChild("MessageDialogFrame").gameObject;
    this.newdaydlg = child.GetComponent<CUIMessageDialog>();
    // Passing this registers the strategy for the dialog's visibility notices, which
    // CUIUpDownBox_OnVisible handles.
    this.newdaydlg.init(csvdictionary.CCSVDictionary.value("ui_town_dialog_ok"), string.Empty, this);
    this.newdaydlg_list = child.transform.FindChild("MissionList").gameObject.GetComponent<CUIIconListScroll>();
    this.newdaydlg_list.init(null);
    // Both list builders write their text into the Content subitem, so this key must be registered
    // before they run.
    this.newdaydlg_list.register_subitem_key("Content");

    // ゲーム開始時は街非表示
    this.town.SetActive(false);
    this.exp.set_visible(false, false);
    this.cmd.set_visible(false, false);
    this.info.set_visible(false, false);
    this.newdaydlg.set_visible(false, false);
    this.newdaydlg_list.set_visible(false, false);

    // コマンドリストの初期化
    this.cmdm.init();

    this.uitown = strategymanager.uitown;
    this.state = CIBBraveGameManagerStrategy_Town.STATE.town;
  }

  public override void OnKeyDown(int buttonsflag_first, int buttonsflag_pressing)
  {
    // All input, dialog input included, is ignored while the command frame is not fully visible,
    // for example while it is being shown again after a list change.
    if ( this.cmd.visible_state() != EVisibleState.Visible ) return; // ビジー状態の時は操作避ける

    var buttons = new CInputKeyFlag(buttonsflag_first);

    // 日付跨ぎのダイアログ表示中の操作
    if (this.newdaydlg.visible_state() == EVisibleState.Visible)
    {
      if (buttons.is_up())
      {
        // A list that fits on screen has no cursor to move, so up does nothing.
        if (newdaydlg_list.count_item_all() <= newdaydlg_list.itemnum)
        {

        }
        else if (this.newdaydlg_list.selected_index() == 0 && this.newdaydlg_list.scrollbar().page_pos() == 0)
        {
          // 0番目の時に上ボタン押された場合は、リストを下まで移動。カーソル位置を一番最後に移動。
          this.newdaydlg_list.show_list_bottom();
          // Wraps from the first row to the last and scrolls the list to its end.
          this.newdaydlg_list.set_selected(this.newdaydlg_list.count_item_all() - 1);
        }
        else if (this.newdaydlg_list.selected_index() == this.newdaydlg_list.show_index())
        {
          // 画面上のリストの0番目の時に上ボタン押された場合は、1つ上を表示してカーソルの位置も1つ上に移動。
          this.newdaydlg_list.set_selected(this.newdaydlg_list.selected_index()- 1);
          // The cursor was on the top visible row, so the view scrolls to start at the new
          // selection. Example: itemnum 4, show_index 3 and selected 3 become selected 2, with the
          // view starting at 2.
          this.newdaydlg_list.show_list(this.newdaydlg_list.selected_index());
        }
        else
        {
          this.newdaydlg_list.set_selected(this.newdaydlg_list.selected_index() - 1);
        }
      }
      else if (buttons.is_down())
      {
        if (newdaydlg_list.count_item_all() <= newdaydlg_list.itemnum)
        {

        }
        else if (this.newdaydlg_list.selected_index() == this.newdaydlg_list.count_item_all() - 1)
        {
          // 最後の表示の時に下ボタン押された場合は、リストを上まで移動カーソル位置は一番最初
          this.newdaydlg_list.show_list(0);
          // Wraps from the last row back to the first and scrolls to the top.
          this.newdaydlg_list.set_selected(0);
        }
        else if (this.newdaydlg_list.selected_index() == this.newdaydlg_list.show_index() + this.newdaydlg_list.itemnum - 1)
        {
          // 画面上のリストの一番最後に表示されているときに下ボタン押されたら、次の表示と次の位置へ。
          this.newdaydlg_list.set_selected(this.newdaydlg_list.selected_index()+1);
          // The cursor was on the bottom visible row, so the view scrolls by one. Example: itemnum
          // 4, show_index 0 and selected 3 become selected 4, with the view starting at 1.
          this.newdaydlg_list.show_list(this.newdaydlg_list.show_index() + 1);
        }
        else
        {
          this.newdaydlg_list.set_selected(this.newdaydlg_list.selected_index() + 1);
        }
      }
      else if (buttons.is_ok() || buttons.is_cancel())
      {
        this.newdaydlg_list.set_visible(false, true);
        // A delivery list follows only after the deadline list, and only if something is delivered
        // today.
        this.newdaydlg.set_visible(false, false);
        if (this.state == STATE.deadlinedlg && this.ibbrave.is_exist_delivertoday() == true) // 納品けんちょ
        {
          // 納品案内を表示
          this.state = STATE.deliverdlg;
          this.refresh_delivered_list();
          // The dialog stays hidden here; Update shows it again because the state is now
          // deliverdlg.
          this.newdaydlg_list.show_list(0);
        }
        else
        {
          // 最後のダイアログ表示から戻った場合は、街画面に戻る。
          this.state = STATE.town;
          // Deliveries are applied only when the last dialog closes, after the delivery list, if
          // there is one, has been shown.
          this.ibbrave.deliver_order_items();
        }
      }
    }
    else if (this.newdaydlg.visible_state() == EVisibleState.Hide && this.state == STATE.town)
    {
      // 街用。

      if (buttons.is_down())
      {
        this.cmdm.select_next();
        this.cmd.set_selected(this.cmdm.selected());
        se.play(IBSE.CURSOR);
        this.show_explain();
      }
      else if (buttons.is_up())
      {
        this.cmdm.select_prev();
        this.cmd.set_selected(this.cmdm.selected());
        se.play(IBSE.CURSOR);
        this.show_explain();
      }
      else if (buttons.is_ok())
      {
        // -1 is handled by redrawing the list, 0 is refused with the error sound, and any other
        // value is a command id dispatched below.
        var towncommand = cmdm.select();
        if (towncommand == -1)
        {
          this.refresh_list();
          this.cmd.set_selected(this.cmdm.selected());
          // Hiding the frame also blocks input until Update finds it hidden and shows it again
          // with the selection and explanation.
          this.cmd.set_visible(false, false);
          se.play(IBSE.MENU);
        }
        else if (towncommand == 0)
        {
          se.play(IBSE.ERROR);
        }
        else if (towncommand == TownCommandID.MINE)
        {
          // 開始指示発出
          animmng.enter_dungeon();

          // ダンジョンエンター
          this.ibbrave.enter_dungeon(IBDungeon.MINE);
          // Each dungeon command follows the same order: start the animation, enter the dungeon,
          // then switch to PLAYERMOVE with parameter 1.
          this.set_strategy(IBGMState.PLAYERMOVE, 1);
          se.play(IBSE.MENU);
        }
        else if (towncommand == TownCommandID.FOREST)
        {
          // 開始指示発出
          animmng.enter_dungeon();

          // ダンジョンエンター
          this.ibbrave.enter_dungeon(IBDungeon.FOREST);
          this.set_strategy(IBGMState.PLAYERMOVE, 1);
          se.play(IBSE.MENU);
        }
        else if (towncommand == TownCommandID.CLOCK)
        {
          // 開始指示発出
          animmng.enter_dungeon();

          // ダンジョンエンター
          this.ibbrave.enter_dungeon(IBDungeon.CLOCKTOWER);
          this.set_strategy(IBGMState.PLAYERMOVE, 1);
          se.play(IBSE.MENU);
        }
        else if (towncommand == TownCommandID.ALPINE)
        {
          // 開始指示発出
          animmng.enter_dungeon();

          // ダンジョンエンター
          this.ibbrave.enter_dungeon(IBDungeon.ALPINE);
          this.set_strategy(IBGMState.PLAYERMOVE, 1);
          se.play(IBSE.MENU);
        }
        else if (towncommand == TownCommandID.HOME)
        {
          se.play(IBSE.MENU);
          this.set_strategy(IBGMState.HOME, null);
        }
        else if (TownCommandID.AUDIENCE == towncommand)
        {
          // The last parameter is 1 before the game is cleared and 2 after.
          this.set_strategy(IBGMState.CASTLE, towncommand, this.ibbrave.is_cleared() == false ? 1 : 2);
          se.play(IBSE.MENU);
        }
        else if (TownCommandID.ORDER <= towncommand && towncommand <= TownCommandID.ORDER_E)
        {
          // 発注先の行動に入る
          this.set_strategy(IBGMState.CLIENT, towncommand, null);
          se.play(IBSE.MENU);
        }
        else if (TownCommandID.WEAPONSHOP == towncommand)
        {
          this.set_strategy(IBGMState.SMITH, towncommand, null);
          se.play(IBSE.MENU);
        }
        else if (TownCommandID.PARASHOUSE == towncommand)
        {
          this.set_strategy(IBGMState.PARA, towncommand, null);
          se.play(IBSE.MENU);
        }
        else if (TownCommandID.TAVERN == towncommand)
        {
          this.set_strategy(IBGMState.TAVERN, towncommand, null);
          se.play(IBSE.MENU);
        }
        else if (towncommand == TownCommandID.TAKEDAYOFF)
        {
          // 一日休む。
          this.ibbrave.take_day_off();

          // 画面更新
          this.uitown.set_date(this.ibbrave.date_week(), this.ibbrave.date_day());
          // Redraws after the date changes so the landscape follows the new time of day.
          this.refresh_list();
          this.refresh_info();

          // 新しい日付のメッセージとクエストを表示
          this.newdaydlg.set_visible(true, false);
          // The dialog is made visible before its list is filled; the list itself appears through
          // CUIUpDownBox_OnVisible.
          this.refresh_deadline_list();

          // 期限クエスト1項目目を表示
          this.newdaydlg_list.show_list(0);
          // Evening disables TRIP and AUDIENCE, so the enabled flags are recomputed for the new
          // date.
          this.refresh_enable_command();

          // ステートは期限クエスト表示へ。
          this.state = STATE.deadlinedlg;

          se.play(IBSE.MENU);

          if (this.ibbrave.is_evening())
          {
            bgm.play(IBBGM.TOWNEVENING, true, 1.0f);
          }
          else
          {
            bgm.play(IBBGM.TOWNDAY, true, 1.0f);
          }
        }
      }
      else if (buttons.is_cancel())
      {
        // A -1 from select_back gets the same redraw as one from select; other results are
        // ignored.
        var towncommand = this.cmdm.select_back();
        if (towncommand == -1)
        {
          this.refresh_list();
          this.cmd.set_selected(this.cmdm.selected());
          this.cmd.set_visible(false, false);
          se.play(IBSE.MENU);
        }
      }
    }
  }

  public override void Update()
  {
    // Brings the command frame back whenever it is hidden, including right after a list change,
    // and restores the cursor and explanation.
    if (this.cmd.visible_state() == EVisibleState.Hide)
    {
      this.cmd.set_visible(true, false);
      this.cmd.set_selected(this.cmdm.selected());
      show_explain();
    }

    // 期限クエストから入った場合は、終了後に納品案内リストを表示する。
    if (this.newdaydlg.visible_state() == EVisibleState.Hide && this.state == STATE.deliverdlg)
    {
      // Reopens the dialog for the delivery list once the deadline dialog has finished hiding.
      this.newdaydlg.set_visible(true, false);
    }

    // The widgets are ticked every frame, whatever the state.
    this.cmd.OnUpdate();
    this.info.OnUpdate();
    animmng.OnUpdate();
    newdaydlg.OnUpdate(); // メッセージ・ウィンドウの更新
    newdaydlg_list.OnUpdate(); // 依頼チェックウィンドウの更新
  }

  private void refresh_enable_command()
  {
    if (this.ibbrave.is_evening())
    {
      // Only the TOWN list is changed; set_enabled_byid skips ids not in it.
      this.cmdm.get_commandlist(TownCommandID.TOWN).set_enabled_byid(TownCommandID.TRIP, false);
      this.cmdm.get_commandlist(TownCommandID.TOWN).set_enabled_byid(TownCommandID.AUDIENCE, false);
    }
    else
    {
      this.cmdm.get_commandlist(TownCommandID.TOWN).set_enabled_byid(TownCommandID.TRIP, true);
      this.cmdm.get_commandlist(TownCommandID.TOWN).set_enabled_byid(TownCommandID.AUDIENCE, true);
    }
    // Redraws so that disabled commands show in grey.
    this.refresh_list();
  }

  public override void OnStrategyStart(object param1, object param2)
  {
    this.town.SetActive(true);
    this.info.set_visible(true, false);
    this.cmd.set_visible(true, false);
    this.exp.set_visible(true, false);

    if (param1 != null) // 戻り先に乗っかり
    {
      // param1 is a command id to return to; a -1 from select is followed by a redraw of the list.
      var towncommand = this.cmdm.select((int)param1);
      if (towncommand == -1)
      {
        this.refresh_list();
      }
    }
    else
    {
      // Without a return target, the menu starts at the town list.
      this.cmdm.set_current_town();
    }

    // This also redraws the list, so it runs after the list is chosen above.
    this.refresh_enable_command();
    this.refresh_info();

    this.uitown.set_date(this.ibbrave.date_week(), this.ibbrave.date_day());
    this.uitown.set_cash(this.ibbrave.cash());
    this.uitown.set_keyflag(this.ibbrave.doorkey_flags());

    if (this.ibbrave.is_evening())
    {
      bgm.play(IBBGM.TOWNEVENING, true, 1.0f);
    }
    else
    {
      bgm.play(IBBGM.TOWNDAY, true, 1.0f);
    }
  }

  public override void OnStrategyFinish()
  {
    this.town.SetActive(false);
    this.info.set_visible(false, false);
    this.cmd.set_visible(false, false);
    this.exp.set_visible(false, false);
  }

  /**
  * @brief Visibleになるときの通知
  */
  public void CUIUpDownBox_OnVisible(bool no_anim, object from)
  {
    // 見えるといえば日付跨ぎのメッセージのゾ
    if (from != this.newdaydlg) return;
    bool save_selected_index;
    // If the list had no selection before being shown, that is reapplied after set_visible, so a
    // list that fits on screen stays without a cursor.
    if (this.newdaydlg_list.selected_index() == -1) save_selected_index = true; else save_selected_index = false;
    this.newdaydlg_list.set_visible(true, true);
    if (save_selected_index) this.newdaydlg_list.set_selected_none();
  }

  /**
  * @brief Hideになるときの通知
  */
  public void CUIUpDownBox_OnHide(bool no_anim, object from)
  {
  }
}
