/*
 * Drives the smith and the tavern through the town menus with simulated key presses on a fresh
 * Game.town host, then checks cash, held items and partner orders on the CIBBrave model. enter and
 * leave_to_dayoff move between the town's lists and a shop, smith_item works out which row of a
 * smith list an item sits on, and take_day_off advances days while collecting the new-day notices.
 * Each press assumes the cursor was left where the previous steps put it, so reordering or
 * removing a press shifts every later selection.
 */
using System;
using Xunit;

// Jobs 11 and 13: the smith (buy, order with materials) and the tavern (the barman's advice, orders from partners).
public class ShopTests
{
	/// <summary>
	/// The part of a screen() line before the tavern's spoken text, so a test can append the
	/// expected words.
	/// </summary>
	const string TAVERN_TALK = "Canvas/Tavern/TalkTextFrame/Text: ";

	/// Town: the "misc" list (5th entry), then its `row`-th entry (1 the tavern, 2 the smith).
	static void enter(CIBHost h, int row, string root)
	{
		Game.press(h, "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Z");
		// row counts from 1, so row 1 adds no press and row 2 adds one DownArrow.
		for (int i = 1; i < row; i++) h.press("DownArrow");
		h.press("Z");
		// Fails here, on a wrong path, instead of on some later press that lands on the wrong
		// menu.
		Assert.Contains("Canvas/" + root + "/CommandFrame/", h.screen());
	}

	/// Back from a shop to the town's first list, with the cursor on "take a day off" (6th entry).
	static void leave_to_dayoff(CIBHost h)
	{
		// The first LeftCommand closes the shop, and the 60 frames let the town reopen before more
		// keys arrive.
		h.press("LeftCommand");
		h.frames(60);
		// The second LeftCommand backs out of the misc list, and five DownArrows move from the
		// first entry to the sixth.
		Game.press(h, "LeftCommand", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow");
		Assert.Contains("> Canvas/Town/TownCommandFrame/Item/Text: " + csvdictionary.CCSVDictionary.value("town_takedayoff"), h.screen());
	}

	/// Takes a day off and closes the new-day dialogs; returns what they showed.
	static string take_day_off(CIBHost h)
	{
		// Holds whole screen dumps, so callers search it with Contains; a day with no notices
		// returns "".
		string shown = "";
		h.press("Z");
		// 期限の案内が閉じてから納品の案内が開くまで
		for (h.frames(60); h.screen().Contains("Canvas/Town/MessageDialogFrame/"); h.frames(60))
		{
			// Taken before Z closes that dialog; the loop stops once 60 frames pass with no
			// MessageDialogFrame on screen.
			shown += h.screen();
			h.press("Z");
		}
		return shown;
	}

	/// The first item of one of the smith's lists (the items `shown`) that is `wanted`, and its row there.
	static CIBItemData smith_item(Func<CIBItemData, bool> shown, Func<CIBItemData, bool> wanted, out int row)
	{
		// Counts only the items that shown accepts, in item id order, skipping null ids; e.g. if
		// ids 3, 5 and 8 are shown and 5 is the first wanted, row is 2.
		row = 0;
		for (int i = 0; i <= IBData.item.max_itemid(); i++)
		{
			CIBItemData idt = IBData.item.item(i);
			if (idt == null || !shown(idt)) continue;
			row++;
			if (wanted(idt)) return idt;
		}
		return null;
	}

	/// <summary>
	/// Scans the bag slots only, not the home storage.
	/// </summary>
	static bool possessed(CIBBrave b, int itemid)
	{
		for (int i = 0; i < b.num_item(); i++)
		{
			if (b.itemid_posses(i) == itemid) return true;
		}
		return false;
	}

	static bool orderable(CIBItemData idt)
	{
		// Only weapons and shields that can be produced count as smith orders.
		return (idt.is_type_weapon() || idt.is_type_shield()) && idt.is_productable();
	}

	/// <summary>
	/// Each press moves one row; reaching the first item of a list needs one DownArrow, as in the
	/// buys below.
	/// </summary>
	static void down(CIBHost h, int n)
	{
		for (int i = 0; i < n; i++) h.press("DownArrow");
	}

	[Fact]
	public void the_smith_sells_a_weapon_and_a_shield_and_delivers_an_order_made_with_its_materials_on_its_day()
	{
		CIBHost h = Game.town();
		CIBBrave b = h.ibbrave;
		enter(h, 2, "Blacksmith");

		// 武器を買う・盾を買う: それぞれ1番目の品
		int row;
		// Both lookups accept any item, so they return the first weapon and the first shield; row
		// is overwritten by the order lookup below.
		CIBItemData weapon = smith_item(i => i.is_type_weapon(), i => true, out row);
		CIBItemData shield = smith_item(i => i.is_type_shield(), i => true, out row);
		int cash = b.cash();
		Game.press(h, "Z", "DownArrow", "Z");
		// Measured against one item_price, so exactly one piece was bought.
		Assert.Equal(cash - weapon.item_price(), b.cash());
		Assert.True(possessed(b, weapon.item_id()));
		Game.press(h, "LeftCommand", "DownArrow", "Z", "DownArrow", "Z");
		Assert.Equal(cash - weapon.item_price() - shield.item_price(), b.cash());
		Assert.True(possessed(b, shield.item_id()));
		// Also checks that the shop's own cash display was refreshed, not just the model.
		Assert.Contains("Canvas/Blacksmith/InfoFrame/Cash: " + b.cash() + "G", h.screen());

		// 注文する: 材料のいる品を最少数、材料を揃えて
		CIBItemData item = smith_item(orderable, i => IBData.item.item(i.item_material1_itemid()) != null, out row);
		// The first material is bought below through the model, without the menus.
		int material = item.item_material1_itemid();
		int count = IBCONST.ORDERCOUNT_MIN;
		int mats = b.itemtimes_all(material);
		b.buy_item(material, count);
		cash = b.cash();
		int had = b.count_item(item.item_id());
		Game.press(h, "LeftCommand", "DownArrow", "Z");
		down(h, row);
		Game.press(h, "Z", "Z");
		Assert.Equal(cash - item.item_order_price(count), b.cash());
		Assert.Equal(mats, b.itemtimes_all(material));
		CIBPartnerOrder po = b.ibpartners().get_order_ordered(IBPARTNER.smith);
		Assert.Equal(item.item_id(), po.itemid());
		h.press("Z");
		// The Z after ordering makes the smith read back the delivery week and day stored on the
		// order.
		Assert.Contains("Canvas/Blacksmith/TalkTextFrame/Text: " + IBTEXT.subcontractor_blacksmith_ordered(item.item_name(), po.week_deliver(), po.day_deliver()), h.screen());

		// 納品日まで休む: その日の案内に載り、品が届く
		leave_to_dayoff(h);
		// Runs days − 1 times; e.g. with 3 delivery days, two days pass with nothing delivered and
		// the third, below, delivers.
		for (int d = 1; d < item.item_deliver_days(count); d++) take_day_off(h);
		Assert.Equal(had, b.count_item(item.item_id()));
		// The delivery notice is found in the dialog text that take_day_off collected on the
		// delivery day.
		Assert.Contains(IBTEXT.subcontractor_delivered(item.item_name(), count), take_day_off(h));
		Assert.Equal(had + count, b.count_item(item.item_id()));
		Assert.Null(b.ibpartners().get_order_ordered(IBPARTNER.smith));
	}

	[Fact]
	public void the_tavern_barman_gives_his_advice_and_a_partner_delivers_an_order_on_its_day()
	{
		CIBHost h = Game.town();
		CIBBrave b = h.ibbrave;
		enter(h, 1, "Tavern");
		// A game without prior tavern contact opens with the NO_CONTACT greeting.
		Assert.Contains(TAVERN_TALK + IBTAVERN.get_greeting(IBTAVERN.NO_CONTACT), h.screen());

		// マスター: 話しかけるたびに次の助言
		int advice = b.tavern_state();
		// Each talk speaks the advice for the current state, and the next talk speaks the one
		// after it, from get_next.
		h.press("Z");
		Assert.Contains(TAVERN_TALK + IBTAVERN.get_advice(advice), h.screen());
		h.press("Z");
		Assert.Contains(TAVERN_TALK + IBTAVERN.get_advice(IBTAVERN.get_next(advice)), h.screen());

		// 見習い兵士: 1番目の品を最少数
		CIBPartnerAbility abi = IBData.partnerability.get_ability(IBPARTNER.rookie)[0];
		int count = IBCONST.ORDERCOUNT_MIN;
		int cash = b.cash();
		int had = b.count_item(abi.item_id);
		// The last Z confirms the count dialog; the cash check below shows it opened at
		// ORDERCOUNT_MIN.
		Game.press(h, "DownArrow", "Z", "DownArrow", "Z", "Z");
		Assert.Equal(cash - abi.price(count), b.cash());
		CIBPartnerOrder po = b.ibpartners().get_order_ordered(IBPARTNER.rookie);
		Assert.Equal(abi.item_id, po.itemid());
		h.press("Z");
		Assert.Contains(TAVERN_TALK + IBTEXT.subcontractor_partner_ordered(IBPARTNER.rookie, abi.itemdata().item_name(), po.week_deliver(), po.day_deliver()), h.screen());

		// 納品日まで休む: その日の案内に載り、品が届く
		leave_to_dayoff(h);
		// A partner's delivery time comes from its productibity through the static overload, not
		// from the item's own data.
		for (int d = 1; d < CIBItemData.item_deliver_days(abi.productibity, count); d++) take_day_off(h);
		Assert.Equal(had, b.count_item(abi.item_id));
		Assert.Contains(IBTEXT.subcontractor_delivered(abi.itemdata().item_name(), count), take_day_off(h));
		Assert.Equal(had + count, b.count_item(abi.item_id));
		Assert.Null(b.ibpartners().get_order_ordered(IBPARTNER.rookie));
	}

	[Fact]
	public void the_smith_refuses_a_purchase_or_an_order_the_cash_or_the_materials_cannot_cover()
	{
		CIBHost h = Game.town();
		CIBBrave b = h.ibbrave;
		enter(h, 2, "Blacksmith");
		int row;
		CIBItemData item = smith_item(orderable, i => IBData.item.item(i.item_material1_itemid()) != null, out row);
		int count = IBCONST.ORDERCOUNT_MIN;

		// 材料なし: 注文出来ない
		Game.press(h, "DownArrow", "DownArrow", "Z");
		// Same row arithmetic as the smith order above, here with none of the material held.
		down(h, row);
		Game.press(h, "Z");
		Assert.Contains("OrderDialogFrame/Text: " + csvdictionary.CCSVDictionary.value("smith_orderdlg_comment_lackedmaterials"), h.screen());
		// Read after the refusal shows, so the checks below prove closing it changes neither the
		// order nor the cash.
		int cash = b.cash();
		h.press("Z");
		Assert.Null(b.ibpartners().get_order_ordered(IBPARTNER.smith));
		Assert.Equal(cash, b.cash());

		// 材料はあるがお金が足りない: 注文も、武器を買うことも出来ない
		h.press("LeftCommand");
		// Materials are added and cash set one short of the order price, so only the cash is
		// lacking.
		b.buy_item(item.item_material1_itemid(), count);
		b.ibasset().set_cash(item.item_order_price(count) - 1);
		h.press("Z");
		Assert.Contains("OrderDialogFrame/Text: " + csvdictionary.CCSVDictionary.value("smith_orderdlg_comment_lackedcash"), h.screen());
		h.press("Z");
		Assert.Null(b.ibpartners().get_order_ordered(IBPARTNER.smith));
		// A refused order leaves the bought materials in place.
		Assert.Equal(count, b.itemtimes_all(item.item_material1_itemid()));

		CIBItemData weapon = smith_item(i => i.is_type_weapon(), i => true, out row);
		b.ibasset().set_cash(weapon.item_price() - 1);
		// Two LeftCommands leave the item list, two UpArrows go from the order command to the
		// weapon-buy command, and DownArrow, Z picks the first weapon.
		Game.press(h, "LeftCommand", "LeftCommand", "UpArrow", "UpArrow", "Z", "DownArrow", "Z");
		// A purchase refusal appears in the explain frame, not in an order dialog.
		Assert.Contains("ExplainFrame/Text: " + csvdictionary.CCSVDictionary.value("subcontractor_blacksmith_notenoughmoney"), h.screen());
		Assert.False(possessed(b, weapon.item_id()));
		Assert.Equal(weapon.item_price() - 1, b.cash());
	}

	[Fact]
	public void a_tavern_order_refused_for_lack_of_cash_goes_through_once_the_count_is_lowered()
	{
		CIBHost h = Game.town();
		CIBBrave b = h.ibbrave;
		CIBPartnerAbility abi = IBData.partnerability.get_ability(IBPARTNER.rookie)[0];
		int count = IBCONST.ORDERCOUNT_MIN;
		// Enough for count but not for count + 1; e.g. price(count) 100 and price(count + 1) 150
		// give cash 149, and 49 remains after ordering.
		b.ibasset().set_cash(abi.price(count + 1) - 1);
		enter(h, 1, "Tavern");

		// The last DownArrow changes the count in the open dialog to one the cash cannot cover,
		// which brings up the lacked-cash message.
		Game.press(h, "DownArrow", "Z", "DownArrow", "Z", "DownArrow");
		Assert.Contains("OrderDialogFrame/Text: " + csvdictionary.CCSVDictionary.value("tavern_orderdlg_comment_lackedcash"), h.screen());
		h.press("Z");
		Assert.Null(b.ibpartners().get_order_ordered(IBPARTNER.rookie));

		Game.press(h, "LeftCommand", "Z");        // reopened: the count shown, and its message
		Assert.Contains("OrderDialogFrame/Text: " + csvdictionary.CCSVDictionary.value("tavern_orderdlg_comment"), h.screen());
		h.press("Z");
		Assert.Equal(count, b.ibpartners().get_order_ordered(IBPARTNER.rookie).count());
		// Only price(count) is taken; the refused attempt charged nothing.
		Assert.Equal(abi.price(count + 1) - 1 - abi.price(count), b.cash());
	}
}
