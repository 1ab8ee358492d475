/*
 * Three Unity screen controllers are defined here: the dungeon HUD, the title menu and the town
 * info bar. Each one looks up its child widgets by name in init, keeps them in fields and exposes
 * show, hide and select wrappers for game logic. Start and Update are empty, so the owner must
 * call init once and then OnUpdate every frame to drive the widgets. The title controller works as
 * a small state machine: the visibility states of its lists and dialogs decide which mode is
 * active. While listclosing or listopening is set, select and cancel are refused until OnUpdate
 * clears them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using csvdictionary;

#region UI
/// <summary>
/// Dungeon-screen HUD. Every widget field stays null until init runs, so any other member called
/// before init throws.
/// </summary>
public class CIBUserInterface : MonoBehaviour
{
	/// <summary>
	/// Talk window. It is shown in place of the main message box; show_talktext and hide_talktext
	/// swap the two.
	/// </summary>
	private CUITalkText	talktext;
	
	/// <summary>
	/// Player inventory list. Its cursor is exclusive with sortcmd's, so at any time either a row
	/// or the sort button holds the selection.
	/// </summary>
	private CUIIconList	itemlist;
	/// <summary>
	/// Per-item action menu. Slot 0 is relabelled by the show_itemcommand variants, while slot 1
	/// keeps the dump label set in init.
	/// </summary>
	private CUIIconList	itemcmdlist;
	/// <summary>
	/// Top-level command menu with two fixed entries: 0 is item and 1 is map.
	/// </summary>
	private CUIIconList	commandlist;
	/// <summary>
	/// Single-entry sort button, shown and hidden together with itemlist.
	/// </summary>
	private CUIIconList	sortcmd;
	
	private CUISimpleText	itemexp;
	
	/// <summary>
	/// Full-screen black overlay; set_faderate writes only its alpha.
	/// </summary>
	Image	fadeblack;
	Text	floortext;
	/// <summary>
	/// Holds a copy of the floor location text. clear_floortext leaves this header untouched.
	/// </summary>
	Text	floortextheader;
	
	CIBUIMainMessage		mainmsg = new CIBUIMainMessage();

	/// <summary>
	/// HP and max HP counters, each built from three registered digit text pairs in init.
	/// </summary>
	CIBUIDramDigit	digit_hp = new CIBUIDramDigit();
	CIBUIDramDigit	digit_maxhp = new CIBUIDramDigit();
	
	
	public void pushback_mainmessage(string message)
	{
		mainmsg.pushback_mainmessage(message);
	}
	
	public void clear_mainmessage()
	{
		mainmsg.clear_mainmessage();
	}
	
	/// <summary>
	/// The quickly flag is passed unchanged to the digit counter, as it is in add_hp and set_hpmax.
	/// </summary>
	public void set_hp(int hp, bool quickly=false)
	{
		digit_hp.set_value(hp, quickly);
	}

	public void add_hp(int add_hp, bool quickly=false)
	{
		digit_hp.add_value(add_hp, quickly);
	}

	public void set_hpmax(int hpmax, bool quickly=false)
	{
		digit_maxhp.set_value(hpmax, quickly);
	}

	/// <summary>
	/// Rows and their "TextTimes" sub-items are cleared before refilling. Row i is then filled from
	/// the player's slot i with its item id, times count and equipped flag.
	/// </summary>
	public void show_playeritem(CIBPlayerCharacter player, CIBItemDataManager itemdatamanager)
	{
		itemlist.set_visible(true);
		itemlist.clear_item();
		itemlist.clear_subitem("TextTimes");
		for (int i=0 ; i < player.num_items() ; i++)
		{
			IBUI.set_itemlist(itemlist, i, player.item_id(i), player.times(i), player.is_equipped(i));
		}
		sortcmd.set_visible(true);
	}
	public void hide_playeritem()
	{
		itemlist.set_visible(false);
		sortcmd.set_visible(false);
	}

	/// <summary>
	/// Selecting a row clears the sort button's selection, and item_set_selected_sort does the
	/// reverse, so the cursor sits in only one of the two widgets.
	/// </summary>
	public void item_set_selected(int index)
	{
		itemlist.set_selected(index);
		sortcmd.set_selected_none();
	}
	public int item_selected_index()
	{
		return itemlist.selected_index();
	}
	public void item_set_selected_sort()
	{
		sortcmd.set_selected(0);
		itemlist.set_selected_none();
	}
	public bool item_selected_sort()
	{
		// The sort widget has one entry, at index 0, so this is true exactly when the sort button
		// holds the cursor.
		return sortcmd.selected_index() == 0;
	}
	public int item_num()
	{
		return itemlist.itemnum;
	}
	public EVisibleState playeritem_visiblestate()
	{
		return itemlist.visible_state();
	}

	public void show_command()
	{
		commandlist.set_visible(true);
	}
	public void hide_command()
	{
		commandlist.set_visible(false);
	}
	public void command_set_selected(int index)
	{
		commandlist.set_selected(index);
	}
	public int command_selected_index()
	{
		return commandlist.selected_index();
	}
	public int command_num()
	{
		return commandlist.itemnum;
	}
	public EVisibleState commandlist_visiblestate()
	{
		return commandlist.visible_state();
	}

	/// <summary>
	/// Only slot 0's label changes across these four variants. Index 0 therefore means use, equip,
	/// unequip or place depending on which variant opened the menu, and the caller must track which
	/// one that was.
	/// </summary>
	public void show_itemcommand()
	{
		itemcmdlist.set_item(0, null, CCSVDictionary.value("ui_itemcommand_use"));
		itemcmdlist.set_visible(true);
	}
	public void show_itemcommand_equip()
	{
		itemcmdlist.set_item(0, null, CCSVDictionary.value("ui_itemcommand_equip"));
		itemcmdlist.set_visible(true);
	}
	public void show_itemcommand_unequip()
	{
		itemcmdlist.set_item(0, null, CCSVDictionary.value("ui_itemcommand_unequip"));
		itemcmdlist.set_visible(true);
	}
	public void show_itemcommand_place()
	{
		itemcmdlist.set_item(0, null, CCSVDictionary.value("ui_itemcommand_place"));
		itemcmdlist.set_visible(true);
	}
	
	public void hide_itemcommand()
	{
		itemcmdlist.set_visible(false);
	}
	public void itemcommand_set_selected(int index)
	{
		itemcmdlist.set_selected(index);
	}
	public int itemcommand_selected_index()
	{
		return itemcmdlist.selected_index();
	}
	public int itemcommand_num()
	{
		return itemcmdlist.itemnum;
	}
	public EVisibleState itemcommandlist_visiblestate()
	{
		return itemcmdlist.visible_state();
	}
	public void show_itemexplain(string text)
	{
		itemexp.set_visible(true);
		itemexp.set_text(text);
	}
	/// <summary>
	/// IBTEXT combines the description with the attack value; show_shieldexplain does the same with
	/// the defence value.
	/// </summary>
	public void show_weaponexplain(string text, int ap)
	{
		itemexp.set_visible(true);
		itemexp.set_text(IBTEXT.itemexplain_weapon(text, ap));
	}
	public void show_shieldexplain(string text, int dp)
	{
		itemexp.set_visible(true);
		itemexp.set_text(IBTEXT.itemexplain_shield(text, dp));
	}
	public void hide_itemexplain()
	{
		itemexp.set_visible(false);
	}

	public void show_talktext()
	{
		talktext.set_visible(true, false);
		mainmsg.set_visible(false);
	}
	public void hide_talktext()
	{
		talktext.set_visible(false, true);
		mainmsg.set_visible(true);
	}
	
	public void set_faderate(float r)
	{
		fadeblack.color = new Color(0.0f,0.0f,0.0f,r);
	}
	
	
	/// <summary>
	/// The same location string goes to both labels, but clear_floortext empties only floortext.
	/// </summary>
	public void set_floortext(int dungeon_index, int floor)
	{
		floortext.text = IBTEXT.floorlocation(dungeon_index, floor);
		floortextheader.text = floortext.text;
	}
	public void clear_floortext()
	{
		floortext.text = string.Empty;
	}
	
	
	
	public CUITalkText talktextwindow()
	{
		return talktext;
	}
	
	/// <summary>
	/// The message frame and HP digits are found with GameObject.Find, which searches the whole
	/// scene. The menu frames are found with transform.FindChild, which searches only direct
	/// children of this object. If a name is missing, FindChild returns null and the .gameObject
	/// access that follows throws.
	/// </summary>
	public void init(IUITalkText_Notify talknotify)
	{
		mainmsg.init(GameObject.Find("MainTextFrame"),
					 GameObject.Find("MainText1"),
					 GameObject.Find("MainText2"),
					 GameObject.Find("MainText3")
					);
		
		digit_hp.init();
		// Each digit is registered as a pair of objects, HP3 with HP3n and so on, for three digit
		// positions.
		digit_hp.register_digittext(GameObject.Find("HP3"), GameObject.Find("HP3n"));
		digit_hp.register_digittext(GameObject.Find("HP2"), GameObject.Find("HP2n"));
		digit_hp.register_digittext(GameObject.Find("HP1"), GameObject.Find("HP1n"));
		digit_hp.set_value();

		digit_maxhp.init();
		digit_maxhp.register_digittext(GameObject.Find("HPMax3"), GameObject.Find("HPMax3n"));
		digit_maxhp.register_digittext(GameObject.Find("HPMax2"), GameObject.Find("HPMax2n"));
		digit_maxhp.register_digittext(GameObject.Find("HPMax1"), GameObject.Find("HPMax1n"));
		digit_maxhp.set_value();
		
		
		GameObject	g;
	
		g = transform.FindChild("ItemTextFrame").gameObject;
		itemlist = g.GetComponent<CUIIconList>();
		itemlist.init();
		itemlist.hide();
		
		g = transform.FindChild("CommandFrame").gameObject;
		commandlist = g.GetComponent<CUIIconList>();
		commandlist.init();
		// These two indices are the values callers compare against command_selected_index.
		commandlist.set_item(0, null,  CCSVDictionary.value("ui_command_item"));
		commandlist.set_item(1, null, CCSVDictionary.value("ui_command_map"));
		commandlist.hide();

		g = transform.FindChild("SortFrame").gameObject;
		sortcmd = g.GetComponent<CUIIconList>();
		sortcmd.init();
		sortcmd.set_item(0, null, CCSVDictionary.value("ui_sortcommand"));
		sortcmd.hide();

		g = transform.FindChild("ItemCommandFrame").gameObject;
		itemcmdlist = g.GetComponent<CUIIconList>();
		itemcmdlist.init();
		// Initial labels; show_itemcommand and its variants later overwrite only slot 0.
		itemcmdlist.set_item(0, null, CCSVDictionary.value("ui_itemcommand_use"));
		itemcmdlist.set_item(1, null, CCSVDictionary.value("ui_itemcommand_dump"));
		itemcmdlist.hide();


		g = transform.FindChild("ItemExplainFrame").gameObject;
		itemexp = g.GetComponent<CUISimpleText>();
		itemexp.init();
		itemexp.set_visible(false);
		
		
		fadeblack = transform.FindChild("Black").gameObject.GetComponent<Image>();
		
		g = transform.FindChild("HeaderTextFrame").gameObject;
		floortextheader = g.transform.FindChild("HeaderText").gameObject.GetComponent<Text>();
		floortext = transform.FindChild("FloorText").gameObject.GetComponent<Text>();
		
		
		
		g = transform.FindChild("TalkTextFrame").gameObject;
		talktext = g.GetComponent<CUITalkText>();
		// The talk window starts hidden, and the Portrait child object is attached to it.
		talktext.init(0.06125f, 3, null, talknotify);
		talktext.set_visible(false, true);
		talktext.pushback_child(g.transform.FindChild("Portrait").gameObject);
	}
	
	
	/// <summary>
	/// Drives every HUD widget once per frame. The owner must call it because Update is empty, and
	/// it throws if init has not run.
	/// </summary>
	public void OnUpdate()
	{
		mainmsg.OnUpdate();

		digit_hp.OnUpdate();
		digit_maxhp.OnUpdate();
		
		itemlist.OnUpdate();
		commandlist.OnUpdate();
		sortcmd.OnUpdate();
		itemcmdlist.OnUpdate();
		talktext.OnUpdate();
	}
	
	
	void Start()
	{
	}
	
	void Update()
	{
	}
}




#endregion




#region Title_UI

/// <summary>
/// Title screen controller. It registers itself as the save list's up/down box notifier so it can
/// show the page frame once that list becomes visible.
/// </summary>
public class CIBUserInterface_Title : MonoBehaviour, IUIUpDownBox_Notify
{
	private CUIIBResumeDialog	resumedlg;
	private CUIMessageDialog	errordlg;
	private CUIIconList			savedatalist;
	private CUIIconList			gamestartlist;
	private CUIIBPageFrame		page;
	
	/// <summary>
	/// Save file names from the last show_savedata call; refresh_savefiles and selected_file index
	/// into it.
	/// </summary>
	private List<string>		files;

	private CUIIBLicensekey		lkinput;
	private CUIIBKeyConfig		keyconfig;
	

	private GameObject		bg;
	
	/// <summary>
	/// Cursor index mirrored from the active list. The is_gamestart_* checks read this field rather
	/// than the list.
	/// </summary>
	private int				sel;
	
	/// <summary>
	/// Set to a list that is animating shut or open. OnUpdate clears each one when its transition
	/// finishes, and is_transition reports true until then.
	/// </summary>
	private CUIIconList		listclosing;
	private CUIIconList		listopening;

	/// <summary>
	/// White and half-grey tints that mark which start-menu entries are usable.
	/// </summary>
	private Color			c_enable = new Color(1.0f, 1.0f, 1.0f);
	private Color			c_disanable = new Color(0.5f, 0.5f, 0.5f);

	/// <summary>
	/// Set only by refresh_validcommand; it gates start-menu entries 0 to 3.
	/// </summary>
	private bool			keyverified;

	/// <summary>
	/// Zero-based save page number; the page frame shows it one-based.
	/// </summary>
	private int				savedata_index;

	
	/// <summary>
	/// True while a list, the licence-key pane or the resume dialog is mid-animation. select and
	/// cancel do nothing during that time.
	/// </summary>
	public bool is_transition()
	{
		if (listclosing != null) return true;
		if (listopening != null) return true;
		
		if (lkinput.visible_state() == EVisibleState.PreparingHide) return true;
		if (lkinput.visible_state() == EVisibleState.PreparingVisible) return true;
		
		if (resumedlg.is_transition()) return true;
		
		return false;
	}
	
	
	
	/// <summary>
	/// savedatalist is assigned only here, so a second call returns at once. itemnum is set to 5
	/// before gamestartlist.init, and hide() deactivates the screen before the five entry labels
	/// are written.
	/// </summary>
	public  void init(CLicenseKey lk)
	{
		if (savedatalist != null) return;
	
		resumedlg = transform.FindChild("ResumeDialog").gameObject.GetComponent<CUIIBResumeDialog>();
	
		errordlg = transform.FindChild("ErrorDialogFrame").gameObject.GetComponent<CUIMessageDialog>();
		errordlg.init("OK", string.Empty);
		

		gamestartlist = transform.FindChild("GameStartFrame").gameObject.GetComponent<CUIIconList>();
		savedatalist = transform.FindChild("GameSaveDataFrame").gameObject.GetComponent<CUIIconList>();


		page = transform.FindChild("PageFrame").gameObject.GetComponent<CUIIBPageFrame>();
		page.init(1, 0, "{0}/{1}");
		
		
		lkinput = transform.FindChild("LicensekeyFrame").gameObject.GetComponent<CUIIBLicensekey>();
		lkinput.init(lk);
		lkinput.set_explaintext(CCSVDictionary.value("licensekey_explain"),
								CCSVDictionary.value("licensekey_thankyou"),
								CCSVDictionary.value("licensekey_confirm"),
								CCSVDictionary.value("licensekey_paste"));
		
		keyconfig = transform.FindChild("KeyconfigFrame").gameObject.GetComponent<CUIIBKeyConfig>();
		keyconfig.init();

		bg= transform.FindChild("BackGround").gameObject;
		bg.SetActive(true);

		var g = transform.FindChild("TitleImage").gameObject;
		g.SetActive(true);
		
		gamestartlist.itemnum = 5;
		gamestartlist.init();
		
		savedatalist.init(this);
		
		hide();
		
		gamestartlist.set_item(0, CCSVDictionary.value("title_start_start"));
		gamestartlist.set_item(1, CCSVDictionary.value("title_start_load"));
		gamestartlist.set_item(2, CCSVDictionary.value("title_start_option"));
		gamestartlist.set_item(3, CCSVDictionary.value("title_start_licensekey"));
		gamestartlist.set_item(4, CCSVDictionary.value("title_start_quit"));
	}
	/// <summary>
	/// Verified: start, load, option and quit are bright, and licence-key is grey. Unverified: only
	/// licence-key and quit are bright. The tints are visual only; the is_gamestart_* checks
	/// enforce the same rule through keyverified.
	/// </summary>
	public void refresh_validcommand(bool verified)
	{
		if (verified)
		{
			gamestartlist.set_color(0, c_enable);
			gamestartlist.set_color(1, c_enable);
			gamestartlist.set_color(2, c_enable);
			gamestartlist.set_color(3, c_disanable);
			gamestartlist.set_color(4, c_enable);
		}
		else
		{
			gamestartlist.set_color(0, c_disanable);
			gamestartlist.set_color(1, c_disanable);
			gamestartlist.set_color(2, c_disanable);
			gamestartlist.set_color(3, c_enable);
			gamestartlist.set_color(4, c_enable);
		}
		keyverified = verified;
	}


	/// <summary>
	/// The other panes are hidden and the cursor is reset to entry 0. The start list is only queued
	/// in listopening; OnUpdate shows it once it reaches the Hide state.
	/// </summary>
	public void show_gamestart()
	{
		gameObject.SetActive(true);
		savedatalist.set_visible(false, true);
		resumedlg.hide();
		errordlg.set_visible(false, true);
		page.set_visible(false);
		
		sel = 0;
		gamestartlist.set_selected(0);
		
		listopening = gamestartlist;
	}
	
	/// <summary>
	/// index is a zero-based page. Example: with 4 rows per page, 10 files and index 2, start is 8
	/// and end is 12, clamped to 10. Rows 0 and 1 then get files 8 and 9, and the page frame shows
	/// 3.
	/// </summary>
	void refresh_savefiles(int index)
	{
		int		i;
		
		int		start = index*savedatalist.count_item();
		int		end = start + savedatalist.count_item();
		if (files.Count < end)
		{
			end = files.Count;
		}
		
		savedatalist.clear_item();
		for (i = start ; i < end ; i++)
		{
			savedatalist.set_item(i-start, files[i]);
		}
		
		page.set_page_index(index+1);
	}
	
	/// <summary>
	/// The save directory is created if needed and *.ibs names are re-read on every call, including
	/// page flips. The page count is (Count-1)/rows+1; with 4 rows per page, 10 files gives 3 pages
	/// and 8 files gives 2. With no files the frame shows page 1 of 1 and no rows. page_index is
	/// not range-checked here.
	/// </summary>
	public  void show_savedata(int page_index)
	{
		gameObject.SetActive(true);
		gamestartlist.set_visible(false, false);
		savedatalist.set_visible(true, false);
		
		sel = 0;
		savedatalist.set_selected(0);
		
		listopening = savedatalist;
		
		
		UFILE.create_dir("save");
		files = UFILE.get_filenames("*.ibs", "save");
		
		savedatalist.clear_item();
		
		if (files.Count == 0)
		{
			page.set_page_count(1);
			page.set_page_index(1);
		}
		else
		{
			page.set_page_count((files.Count-1) / savedatalist.count_item() + 1);
			refresh_savefiles(page_index);
		}
	}
	public void show_licensekey()
	{
		lkinput.set_visible(true);
	}
	public void show_keyconfig()
	{
		keyconfig.set_visible(true, false);
	}

	public void switch_licensekey()
	{
		lkinput.switch_selected();
	}
	/// <summary>
	/// OK closes the pane, and Paste copies the system clipboard into the key field. Any other
	/// selection does nothing.
	/// </summary>
	public void command_licensekey()
	{
		if (lkinput.is_ok_selected())
		{
			lkinput.set_visible(false);
		}
		else if (lkinput.is_paste_selected())
		{
			lkinput.set_licensekey(GUIUtility.systemCopyBuffer);
		}
	}
	
	public bool is_licensekey_selected_ok()
	{
		return lkinput.is_ok_selected();
	}
	public string get_licensekey()
	{
		return lkinput.get_licensekey();
	}
	
	public void hide()
	{
		savedatalist.set_visible(false, false);
		gamestartlist.set_visible(false, false);
		page.set_visible(false);
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Requires the start list to be fully visible and both the licence-key and key-config panes
	/// fully hidden, so it is false during their transitions as well.
	/// </summary>
	public bool is_mode_gamestart()
	{
		if (gamestartlist.visible_state() != EVisibleState.Visible) return false;
		if (lkinput.visible_state() != EVisibleState.Hide) return false;
		if (keyconfig.visible_state() != EVisibleState.Hide) return false;
		
		return true;
	}
	public bool is_mode_resume()
	{
		return resumedlg.is_handled();
	}
	public bool is_mode_errordlg()
	{
		return errordlg.visible_state() == EVisibleState.Visible;
	}
	public bool is_mode_savedata()
	{
		return savedatalist.visible_state() == EVisibleState.Visible;
	}
	public bool is_mode_licensekey()
	{
		return lkinput.visible_state() == EVisibleState.Visible;
	}
	public bool is_mode_keyconfig()
	{
		return keyconfig.visible_state() == EVisibleState.Visible;
	}
	
	/// <summary>
	/// Start-menu index map: 0 start, 1 load, 2 option, 3 licence key, 4 quit. Entries 0 to 2 need
	/// a verified key, entry 3 needs an unverified one, and quit is always allowed.
	/// </summary>
	public bool is_gamestart_start()
	{
		return is_mode_gamestart() && selected() == 0 && keyverified;
	}
	public bool is_gamestart_load()
	{
		return is_mode_gamestart() && selected() == 1 && keyverified;
	}
	public bool is_gamestart_option()
	{
		return is_mode_gamestart() && selected() == 2 && keyverified;
	}
	public bool is_gamestart_licensekey()
	{
		return is_mode_gamestart() && selected() == 3 && ! keyverified;
	}
	public bool is_gamestart_quit()
	{
		return is_mode_gamestart() && selected() == 4;
	}


	
	
	/// <summary>
	/// The start list takes precedence. Null when neither list is fully visible, which disables
	/// cursor movement and select.
	/// </summary>
	private CUIIconList	get_enablelist()
	{
		if (is_mode_gamestart()) return gamestartlist;
		if (is_mode_savedata()) return savedatalist;
		return null;
	}
	
	/// <summary>
	/// Wraps around: with 5 entries, moving next from 4 goes to 0, and select_prev from 0 goes to
	/// 4.
	/// </summary>
	public void select_next()
	{
		var			list = get_enablelist();
		if (list == null) return;
		
		sel = list.selected_index() + 1;
		if (sel == list.count_item())
		{
			sel = 0;
		}
		list.set_selected(sel);
	}
	public void select_prev()
	{
		var			list = get_enablelist();
		if (list == null) return;
		
		sel = list.selected_index() - 1;
		if (sel < 0)
		{
			sel = list.count_item() - 1;
		}
		list.set_selected(sel);
	}

	/// <summary>
	/// Wraps around: with 3 pages, moving next from page index 2 returns to 0. show_savedata also
	/// resets the cursor to row 0.
	/// </summary>
	public void select_next_savedatapage()
	{
		savedata_index++;
		if (page.page_count() <= savedata_index)
		{
			savedata_index = 0;
		}
		show_savedata(savedata_index);
	}

	public void select_prev_savedatapage()
	{
		savedata_index--;
		if (savedata_index < 0)
		{
			savedata_index = page.page_count() - 1;
		}
		show_savedata(savedata_index);
	}
	

	public void select_next_resume()
	{
		resumedlg.select_right();
	}

	public void select_prev_resume()
	{
		resumedlg.select_left();
	}

	/// <summary>
	/// Returns -1 when there is no active list or a transition is running. Returns 1 when a
	/// start-menu entry acted, and 0 otherwise, for example on a disabled entry or in save-list
	/// mode, where the caller reads selected_file itself.
	/// </summary>
	public int select()
	{
		var			list = get_enablelist();
		if (list == null) return -1;
		
		if (is_transition()) return -1;
		
		
		if (is_gamestart_start())
		{
			// The start list is hidden directly, without passing through listclosing.
			resumedlg.show();
			gamestartlist.set_visible(false);
			return 1;
		}
		
		if (is_gamestart_load())
		{
			// savedata_index is reset to match the page 0 just shown.
			listclosing = list;
			show_savedata(0);
			savedata_index = 0;
			return 1;
		}
		
		if (is_gamestart_option())
		{
			listclosing = list;
			show_keyconfig();
			return 1;
		}

		if (is_gamestart_licensekey())
		{
			listclosing = list;
			show_licensekey();
			return 1;
		}
		
		if (is_gamestart_quit())
		{
			Application.Quit();
			return 1;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Allowed when a list is active or the resume dialog is handled. From the save list,
	/// show_gamestart queues the start list in listopening while the save list becomes listclosing,
	/// so OnUpdate opens the start list only after the save list finishes hiding.
	/// </summary>
	public void cancel()
	{
		var			list = get_enablelist();
		if (list == null && !is_mode_resume()) return;
		
		if (is_transition()) return;
		
		
		if (is_mode_savedata() || is_mode_resume())
		{
			show_gamestart();
		}
		listclosing = list;
	}
	
	
	public void show_error(string message)
	{
		errordlg.set_message(message);
		errordlg.set_visible(true);
	}
	
	public void hide_error()
	{
		errordlg.set_visible(false);
	}
	
	public int selected()
	{
		return sel;
	}
	public CLicenseKey licensekey()
	{
		return lkinput.licensekey();
	}
	public List<string>		savefiles()
	{
		return files;
	}
	
	/// <summary>
	/// The absolute index is sel plus (page-1) times the rows per page. Example: cursor 1 on page 3
	/// with 4 rows per page gives file 9. An index past the end of the list, such as an empty
	/// last-page row, returns an empty string.
	/// </summary>
	public string		selected_file()
	{
		int		i = sel + (page.page_index()-1)*savedatalist.count_item();
		if (0 <= i && i < files.Count)
		{
			return files[i];
		}
		return string.Empty;
	}
	/// <summary>
	/// A result of -1 means the key was not accepted. Any other value advances the config cursor to
	/// the next action.
	/// </summary>
	public int set_configkey(List<KeyCode> inputted, EKeyInput_PadDir paddir)
	{
		int		com = keyconfig.set_key(inputted, paddir);
		if (com != -1)
		{
			keyconfig.select_next();
		}
		return com;
	}
	/// <summary>
	/// Any old binding is removed first. A chosen pad direction takes priority; otherwise the key
	/// code is bound. The binding is stored in the ini as its enum name.
	/// </summary>
	private void apply_configkey(string configkey, CINIParser  ini)
	{
		EKeyInput_PadDir		paddir = keyconfig.get_paddir(configkey);
		KeyInput.remove_config(configkey);
		
		if (paddir != EKeyInput_PadDir.None)
		{
			KeyInput.set_config(configkey, paddir);
			ini.set_value(configkey, paddir.ToString());
		}
		else
		{
			KeyCode	keycode = keyconfig.get_keycode(configkey);
			KeyInput.set_config(configkey, keycode);
			ini.set_value(configkey, keycode.ToString());
		}
	}
	/// <summary>
	/// Binds all nine actions, matching EInputKeyFlag.KeyNum, and then closes the key-config pane.
	/// </summary>
	public void apply_configkey(CINIParser ini)
	{
		apply_configkey("UP",		ini);
		apply_configkey("DOWN",		ini);
		apply_configkey("LEFT",		ini);
		apply_configkey("RIGHT",	ini);
		apply_configkey("OK",		ini);
		apply_configkey("CANCEL",	ini);
		apply_configkey("NOMOVE",	ini);
		apply_configkey("MISC",		ini);
		apply_configkey("OBLIQUE",	ini);
		
		keyconfig.set_visible(false, false);
	}
	public bool is_configkey_ok_selected()
	{
		return keyconfig.is_ok_selected();
	}
	public CUIIBKeyConfig ibkeyconfig()
	{
		return keyconfig;
	}
	
	public CIBResumeData selected_resume()
	{
		return resumedlg.selected();
	}
	

	/// <summary>
	/// Widgets are updated first, then transitions advance. While listclosing is set, opening
	/// waits. listclosing is cleared once it leaves PreparingHide. listopening starts showing when
	/// it is in the Hide state and is cleared once it is past PreparingVisible.
	/// </summary>
	public void OnUpdate()
	{
		savedatalist.OnUpdate();
		gamestartlist.OnUpdate();

		resumedlg.OnUpdate();
		errordlg.OnUpdate();
		lkinput.OnUpdate();
		keyconfig.OnUpdate();
		
		if (listclosing != null)
		{
			if (listclosing.visible_state() != EVisibleState.PreparingHide)
			{
				listclosing = null;
			}
			return;
		}
		if (listopening != null)
		{
			if (listopening.visible_state() == EVisibleState.Hide)
			{
				listopening.set_visible(true, false);
			}
			else if (listopening.visible_state() != EVisibleState.PreparingVisible)
			{
				listopening = null;
			}
		}

	}
	
	
	
	void Start()
	{
	}
	
	void Update()
	{
	}


	/// <summary>
	/// Only the save list's callback shows the page frame, so the frame appears when that list
	/// becomes visible.
	/// </summary>
	void IUIUpDownBox_Notify.CUIUpDownBox_OnVisible(bool no_anim, object from)
	{
		if (savedatalist == (CUIIconList)from)
		{
			page.set_visible(true);
		}
	}
	void IUIUpDownBox_Notify.CUIUpDownBox_OnHide(bool no_anim, object from)
	{
	}
}


#endregion


#region Town_UI

/// <summary>
/// Town screen wrapper that forwards cash, date and key flags to the info frame. init must run
/// before any setter.
/// </summary>
public class CIBUserInterface_Town : MonoBehaviour
{
	private CUIIBInfoFrame	info;
	
	public void init()
	{
		var			g = transform.FindChild("InfoFrame").gameObject;
		info = g.GetComponent<CUIIBInfoFrame>();
		info.init();
	}
	public void set_cash(int value)
	{
		info.set_cash(value);
	}
	public void set_date(int week, int day)
	{
		info.set_date(week, day);
	}
	public void set_keyflag(int keyflag)
	{
		info.set_keyflag(keyflag);
	}
	

	public void OnUpdate()
	{
	}
	void Start()
	{
	}
	
	void Update()
	{
	}
}

#endregion
