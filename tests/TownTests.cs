/*
 * Tests that drive the town and home screens through a CIBHost by pressing keys and reading back
 * the text dump from h.screen(). In that dump each shown text sits after its slash-separated
 * object path and ": ". Each test starts from Game.town and sets up its case with direct calls on
 * the CIBBrave state, such as missions, orders, cash or storage. It then checks both that state
 * and the text the screens show. Key presses must come in the order the menus expect, since each
 * press either moves a cursor or confirms and opens the next frame.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using csvdictionary;

// Jobs 7 and 8: the town (command lists, info frame, a day off) and the home (storage, money, information, record, sleep).
public class TownTests
{
	// The texts shown at the end of that path, top to bottom (first line of each).
	static List<string> lines(CIBHost h, string path)
	{
		List<string> r = new List<string>();
		foreach (string l in h.screen().Split('\n'))
		{
			// Only a line whose path ends in "/" plus the given path matches. For
			// "Town/InfoFrame/Cash", the dump line "Canvas/Town/InfoFrame/Cash: 120G" gives i at
			// that slash, and the text starts path.Length + 3 characters later, past the slash,
			// the path and ": ", which yields "120G".
			int i = l.IndexOf("/" + path + ": ");
			if (i < 0) continue;
			string t = l.Substring(i + path.Length + 3);
			// The colour note that may follow the text after two spaces is cut off, so comparisons
			// see only the text itself.
			int c = t.IndexOf("  [colour");
			r.Add(c < 0 ? t : t.Substring(0, c));
		}
		return r;
	}

	static string line(CIBHost h, string path)
	{
		List<string> r = lines(h, path);
		// Null when nothing is shown at that path; the tests use this to check that a dialog has
		// closed.
		return r.Count == 0 ? null : r[0];
	}

	// The first item Para takes orders for.
	static int para_item()
	{
		int i = 0;
		while (IBData.item.item(i) == null || !IBData.item.item(i).is_productable() || IBData.item.item(i).is_type_weapon() || IBData.item.item(i).is_type_shield() || IBData.item.item(i).is_type_misc()) i++;
		return i;
	}

	static string V(string key)
	{
		return CCSVDictionary.value(key);
	}

	[Fact]
	public void the_town_music_stopped_and_asked_for_again_plays_again()
	{
		CIBHost h = Game.town();
		AudioSource day = GameObject.Find("Sounds").transform.FindChild("BGM").FindChild("TownDay").GetComponent<AudioSource>();
		// The town starts with the day music; once it is stopped, no id is playing (-1), and
		// asking for it again restarts the same AudioSource.
		Assert.Equal(IBBGM.TOWNDAY, h.sm.bgm.id_playing());
		h.sm.bgm.stop();
		Assert.Equal(-1, h.sm.bgm.id_playing());
		h.sm.bgm.play(IBBGM.TOWNDAY, true);
		Assert.True(day.isPlaying);
	}

	[Fact]
	public void town_commands_explain_themselves_and_a_day_off_lists_the_deadlines_and_deliveries()
	{
		CIBHost h = Game.town();
		CIBBrave b = h.ibbrave;
		// The six street commands, in this order, are what the key presses below count on.
		Assert.Equal(new List<string> { V("town_gethome"), V("town_audience"), V("town_getorders"), V("town_trip"), V("town_misc"), V("town_takedayoff") }, lines(h, "Town/TownCommandFrame/Item/Text"));
		h.press("DownArrow");
		Assert.Equal(V("town_audience_outline"), line(h, "Town/TownExplainFrame/Text"));
		// Two more downs from the audience reach the trip command, and Z opens its list.
		Game.press(h, "DownArrow", "DownArrow", "Z");   // 冒険: the trip list
		Assert.Equal(V("town_trip_mine"), line(h, "Town/TownCommandFrame/Item/Text"));
		Assert.Equal(V("town_trip_mine_outline"), line(h, "Town/TownExplainFrame/Text"));
		h.press("LeftCommand");                    // back to the street
		Assert.Equal(V("town_gethome"), line(h, "Town/TownCommandFrame/Item/Text"));

		// the minister's first request accepted and an order to Para, as their screens do
		b.offer_mission(b.clientmanager().mission_request(IBCLIENT.MINISTER, 0).mission_id());
		CIBClientMission m = b.clientmanager().mission_offered(IBCLIENT.MINISTER, 0);
		int item = para_item();
		// Cash is read after the order, so the info frame check at the end shows that neither days
		// off nor the delivery change it.
		b.order_para(item, IBCONST.ORDERCOUNT_MIN);
		CIBPartnerOrder o = b.ibpartners().order(0);
		int cash = b.cash();

		h.press("UpArrow");                        // 休む
		bool deadline = false, delivered = false;
		// Each day takes two Z presses: one to take the day off and show the date, one to move
		// past the deadlines. A delivery day adds one more dialog and one more Z. The 14-day bound
		// stops the loop if either event never comes.
		for (int day = 0; day < 14 && !(deadline && delivered); day++)
		{
			h.press("Z");
			Assert.Equal(IBTEXT.date(b.date_week(), b.date_day()), line(h, "Town/InfoFrame/Date"));
			Assert.Equal(IBTEXT.ui_town_dialog_today_is(b.date_week(), b.date_day()), line(h, "Town/MessageDialogFrame/Text"));
			if (b.adate() == m.term_adate())
			{
				Assert.Equal(IBTEXT.client_shortname(IBCLIENT.MINISTER), line(h, "MissionList/Item/Text"));
				Assert.Equal(IBTEXT.client_request_content(IBData.item.item(m.item_id()).item_name(), m.item_num()), line(h, "MissionList/Item/Content"));
				deadline = true;
			}
			h.press("Z");
			if (b.adate() == o.adate_deliver())
			{
				Assert.Equal(IBTEXT.ui_town_dialog_todaysdeliver_is(b.date_week(), b.date_day()), line(h, "Town/MessageDialogFrame/Text"));
				Assert.Equal(IBTEXT.subcontractor_delivered(o.item().item_name(), o.count()), line(h, "MissionList/Item/Content"));
				h.press("Z");
				delivered = true;
			}
			// After the last dialog of the day, the message frame must be gone.
			Assert.Null(line(h, "Town/MessageDialogFrame/Text"));
		}
		Assert.True(deadline && delivered);
		// The hero held none of this item before, so the whole delivered count must now be in the
		// storage.
		Assert.Equal(o.count(), b.itemtimes_all(item));   // into the storage
		Assert.Equal(cash + "G", line(h, "Town/InfoFrame/Cash"));
		// The HP shown equals HP_MAX because the hero is at full health in town.
		Assert.Equal(b.char_player().HP_MAX().ToString(), line(h, "Town/InfoFrame/HP"));
		Assert.Equal(b.char_player().AP().ToString(), line(h, "Town/InfoFrame/AP"));
		Assert.Equal(b.char_player().DP().ToString(), line(h, "Town/InfoFrame/DP"));
		Assert.Equal(IBTEXT.INFOFRAME_KEY, line(h, "Town/InfoFrame/Key"));
	}

	[Fact]
	public void home_stores_takes_out_arranges_sells_shows_monsters_records_and_sleeps()
	{
		CIBHost h = Game.town(null, true);
		CIBBrave b = h.ibbrave;
		// Ids 103, 30 and 1 match, in order, the three names in the comment.
		b.char_player().get_item(103, 4);          // 鉄鉱石, 薬草, 木の剣
		b.char_player().get_item(30, 3);
		b.char_player().get_item(1, 30);
		h.press("Z");                              // 自宅
		Game.press(h, "Z", "Z", "LeftCommand");         // しまう: the first possession
		Assert.Equal(103, b.itemid_homestrage(0));
		Assert.Equal(2, b.num_item());
		// The taken-out stack is appended after the other possessions, so the order becomes 30, 1,
		// 103.
		Game.press(h, "DownArrow", "Z", "Z", "LeftCommand");   // 取り出す: it comes back last
		Assert.Equal(-1, b.itemid_homestrage(0));
		Assert.Equal(new List<int> { 30, 1, 103 }, new List<int> { b.itemid_posses(0), b.itemid_posses(1), b.itemid_posses(2) });

		Game.press(h, "DownArrow", "Z", "UpArrow", "Z"); // 持ち物を売る, 整理
		// After arranging, the list shows the items in id order 1, 30, 103 under its header row.
		Assert.Equal(new List<string> { V("home_possess_list"), "木の剣", "薬草", "鉄鉱石" }, lines(h, "ItemListC/Item/Text"));
		int price = IBCONST.get_giveaway_price(1, 30);
		int cash = b.cash();
		// The whole stack of 30 is sold, adding the giveaway price for that count.
		Game.press(h, "DownArrow", "Z", "Z", "LeftCommand");   // 木の剣 → 売る
		Assert.Equal(cash + price, b.cash());
		Assert.Equal(2, b.num_item());
		Assert.Equal(b.cash() + "G", line(h, "HomeStrage/InfoFrame/Cash"));

		Game.press(h, "DownArrow", "DownArrow", "DownArrow", "Z", "RightArrow");   // 情報, the first monster
		Assert.Equal(V("home_info_label"), line(h, "CharacterInfoFrame/Label"));
		h.press("Z");

		Game.press(h, "DownArrow", "Z");                // 記録
		// Saving must leave exactly one .ibs file, whose name appears in the confirmation dialog.
		string[] saved = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "save"), "*.ibs");
		Assert.Single(saved);
		Assert.Equal(IBTEXT.home_saved(Path.GetFileName(saved[0])), line(h, "ErrorDialogFrame/Text"));
		h.press("Z");

		int adate = b.adate();
		Game.press(h, "DownArrow", "Z");                // 寝る
		// Sleeping moves the absolute date on by one day.
		Assert.Equal(adate + 1, b.adate());
		Assert.Equal(IBTEXT.ui_town_dialog_today_is(b.date_week(), b.date_day()), line(h, "HomeStrage/MessageDialogFrame/Text"));
		Assert.Equal(IBTEXT.date(b.date_week(), b.date_day()), line(h, "HomeStrage/InfoFrame/Date"));
		Game.press(h, "Z", "DownArrow", "Z");           // 出かける
		Assert.Equal(IBTEXT.date(b.date_week(), b.date_day()), line(h, "Town/InfoFrame/Date"));
		Assert.DoesNotContain("Canvas/HomeStrage/", h.screen());

		// the storage has 50 slots: with all of them filled, the 51st stack is refused
		b.ibasset().set_items(1, b.ibasset().count_empty());
		Assert.Equal(IBCONST.STRAGE_MAX, b.num_homestrage());
		int held = b.num_item();
		Game.press(h, "Z", "Z", "Z");               // 自宅, しまう, the first possession
		Assert.Equal(V("home_storage_is_filled"), line(h, "ErrorDialogFrame/Text"));
		Assert.Equal("5/5", line(h, "ItemListR/Item/TextTimes"));
		// The refused stack stays in the hero's possessions.
		Assert.Equal(held, b.num_item());
	}

	[Fact]
	public void borrowing_needs_the_merchants_trust_and_repaying_the_whole_debt_in_cash()
	{
		CIBHost h = Game.town();
		CIBBrave b = h.ibbrave;
		Game.press(h, "Z", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Z");   // 自宅, 借りる
		Assert.False(b.is_borrowed());
		// Without the merchant's trust, choosing to borrow does nothing and shows no dialog.
		Assert.Null(line(h, "ErrorDialogFrame/Text"));

		b.clientmanager()._client(IBCLIENT.MERCHANT)._set_rel(1, 0);
		int cash = b.cash();
		h.press("Z");
		Assert.Equal(cash + IBCONST.BORROW_AMMOUNT1, b.cash());
		Assert.Equal(IBTEXT.home_message_borrow(IBCONST.BORROW_AMMOUNT1, IBCONST.BORROW_INTEREST1), line(h, "ErrorDialogFrame/Text"));
		h.press("Z");

		// The argument is a difference, so it sets cash to the debt minus one. With a debt of 1000
		// + 100 and cash 1600, it adds -501, leaving 1099.
		b.ibasset().inclease_cash(IBCONST.BORROW_AMMOUNT1 + IBCONST.BORROW_INTEREST1 - 1 - b.cash());   // spent down to one short
		// The cursor is still on the same command, so Z now tries to repay.
		h.press("Z");
		Assert.Equal(V("home_message_cantrepay"), line(h, "ErrorDialogFrame/Text"));
		Assert.True(b.is_borrowed());
		h.press("Z");
		b.ibasset().inclease_cash(1);
		h.press("Z");
		Assert.False(b.is_borrowed());
		// Repaying takes the whole debt, leaving exactly 0.
		Assert.Equal(0, b.cash());
	}

	[Fact]
	public void knocked_out_the_hero_loses_a_day_at_home_but_not_that_days_delivery()
	{
		CIBHost h = Game.town();
		CIBBrave b = h.ibbrave;
		int item = para_item();
		b.order_para(item, IBCONST.ORDERCOUNT_MIN);
		CIBPartnerOrder o = b.ibpartners().order(0);
		h.press("UpArrow");
		while (b.adate() + 1 < o.adate_deliver()) Game.press(h, "Z", "Z");   // days off in town
		h.sm.set_strategy(IBGMState.HOME, 1, null);            // as the dungeon does when HP reaches 0
		h.settle();
		Game.press(h, "Z", "Z");                        // that day's deadlines and deliveries
		Assert.Equal(V("home_message_hangover"), line(h, "ErrorDialogFrame/Text"));
		h.press("Z");
		// The knock-out costs one day, so the date ends one past delivery, yet the delivered items
		// still arrive.
		Assert.Equal(o.adate_deliver() + 1, b.adate());
		Assert.Equal(o.count(), b.itemtimes_all(item));
	}

	[Fact]
	public void the_cursor_in_a_long_delivery_list_scrolls_it_down_to_the_last_row()
	{
		CIBHost h = Game.town();
		CIBBrave b = h.ibbrave;
		int item = para_item();
		// Twelve deliveries, of counts 1 to 12, all fall on the next day, more than the ten rows
		// shown.
		for (int n = 1; n <= 12; n++) b.ibpartners().pushback(IBPARTNER.para, item, n, b.adate() + 1);   // twelve deliveries tomorrow, ten rows
		Game.press(h, "UpArrow", "Z", "Z");        // 休む: the deadlines, then the deliveries
		// Eleven downs move the cursor from the first to the twelfth delivery. The "> " cursor
		// mark on count 12 shows that the list scrolled.
		for (int i = 0; i < 11; i++) h.press("DownArrow");
		Assert.Contains("> Canvas/Town/MessageDialogFrame/MissionList/Item/Content: " + IBTEXT.subcontractor_delivered(IBData.item.item(item).item_name(), 12), h.screen());
	}
}
