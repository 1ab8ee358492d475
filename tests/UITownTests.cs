using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The town screens' frames (issue 6): the order dialog's count and the page frame's paging, through the shops.
public class UITownTests
{
	// A new game, through the intro and the king's audience into the town.
	static CIBHost town()
	{
		CIBHost h = Game.start();
		h.begin_new_game();
		// Z is pressed while the castle is still shown or the town is not yet shown, at most 12
		// times, so the test cannot loop forever.
		for (int i = 0; i < 12 && (h.screen().Contains("Canvas/Castle/") || !h.screen().Contains("Canvas/Town/")); i++) h.press("Z");
		return h;
	}

	static void press(CIBHost h, params string[] keys)
	{
		foreach (string k in keys) h.press(k);
	}

	// The text shown at the end of that path, or null when nothing is shown there.
	static string line(CIBHost h, string path)
	{
		foreach (string l in h.screen().Split('\n'))
		{
			int i = l.IndexOf("/" + path + ": ");
			// Skips "/", the path and ": ". For "ItemName" (8 chars) that is 1 + 8 + 2 = 11
			// characters.
			if (i >= 0) return l.Substring(i + path.Length + 3);
		}
		return null;
	}

	[Fact]
	public void smith_order_dialog_counts_from_the_minimum_and_shows_price_and_materials_for_the_count()
	{
		CIBHost h = town();
		// the row of the smith's order list (orderable weapons and shields) with the first item that needs a material
		int row = 0;
		CIBItemData item = null;
		for (int i = 0; i <= IBData.item.max_itemid() && item == null; i++)
		{
			CIBItemData idt = IBData.item.item(i);
			if (idt == null || !(idt.is_type_weapon() || idt.is_type_shield()) || !idt.is_productable()) continue;
			// The count includes the chosen item's own row, so that many DownArrow presses end on
			// it.
			row++;
			if (IBData.item.item(idt.item_material1_itemid()) != null && h.ibbrave.forsale(i)) item = idt;
		}
		CIBItemData material = IBData.item.item(item.item_material1_itemid());
		// Misc → Weaponshop → Order → that item
		press(h, "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Z", "DownArrow", "Z", "DownArrow", "DownArrow", "Z");
		for (int i = 0; i < row; i++) h.press("DownArrow");
		h.press("Z");
		Assert.Equal(item.item_name(), line(h, "OrderDialogFrame/ItemName"));
		Assert.Equal(IBCONST.ORDERCOUNT_MIN.ToString(), line(h, "OrderDialogFrame/Count"));

		// At the minimum, UpArrow leaves the count unchanged.
		h.press("UpArrow");
		Assert.Equal(IBCONST.ORDERCOUNT_MIN.ToString(), line(h, "OrderDialogFrame/Count"));

		h.press("DownArrow");
		int count = IBCONST.ORDERCOUNT_MIN + 1;
		Assert.Equal(count.ToString(), line(h, "OrderDialogFrame/Count"));
		Assert.Equal(item.item_order_price(count) + "G", line(h, "OrderDialogFrame/Price"));
		// StartsWith, because the material text may go on after the count.
		Assert.StartsWith(material.item_name() + ":" + h.ibbrave.itemtimes_all(material.item_id()) + "/" + count, line(h, "OrderDialogFrame/Material"));
	}

	[Fact]
	public void tavern_partner_list_pages_forward_and_wrap_to_the_first_page()
	{
		CIBHost h = town();
		// Misc → Tavern → the rookie
		press(h, "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Z", "Z", "DownArrow", "Z");
		int perpage = 9;
		// Integer page count rounding up: 10 abilities at 9 per page give (10 - 1) / 9 + 1 = 2.
		int pages = (IBData.partnerability.get_ability(IBPARTNER.rookie).Count - 1) / perpage + 1;
		Assert.Equal("1/" + pages, line(h, "Tavern/PageFrame/Text"));

		List<string> seen = new List<string>();
		for (int i = 0; i < pages; i++)
		{
			h.press("RightArrow");
			seen.Add(line(h, "Tavern/PageFrame/Text"));
		}
		// After one RightArrow per page the frame has wrapped back to page 1.
		Assert.Equal("1/" + pages, seen[pages - 1]);
		if (pages > 1) Assert.Equal("2/" + pages, seen[0]);
	}

	[Fact]
	public void a_scroll_list_shows_its_rows_icon_colour_and_font_with_or_without_a_scroll_bar()
	{
		// The empty name runs the same checks with no scroll bar.
		foreach (string bar in new[] { "ScrollBar", "" })
		{
			CUIIconListScroll list = new GameObject("List").GetComponent<CUIIconListScroll>();
			list.itemgoname = "Item";
			list.scrollbargoname = bar;
			list.init(null);
			Sprite icon = new Sprite();
			Font font = new Font();
			int row = list.pushback_item(icon, "sword");
			list.set_color(row, new Color(1, 0, 0));
			list.set_font(row, font);
			list.show_list(0);

			Transform item = list.transform.FindChild("Item");
			Assert.Same(icon, item.FindChild("Icon").GetComponent<Image>().sprite);
			Assert.Equal(1f, item.FindChild("Icon").GetComponent<Image>().color.a);
			Text text = item.FindChild("Text").GetComponent<Text>();
			Assert.Equal("sword", text.text);
			// The row was set to red, so green is 0.
			Assert.Equal(0f, text.color.g);
			Assert.Same(font, text.font);
		}
	}
}
