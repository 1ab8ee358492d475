using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// Load a saved game from the title's list (job 6) and save/load keeping the whole game (job 16).
public class SaveTests : IClassFixture<SaveTests.SavedGame>
{
	// A game played a little (a day off, shopping, storage, a mission, an order, a trip to the mine) and saved at home.
	public class SavedGame
	{
		public string dir, file, cash, date;
		public byte[] memento;
		public int mission, x, y, nchar, nabi;

		public SavedGame()
		{
			dir = newdir();
			CIBHost h = Game.town(dir);
			CIBBrave b = h.ibbrave;
			b.take_day_off();
			b.buy_item(1);
			b.buy_item(20);
			b.store_item(0);
			mission = b.clientmanager().mission_request(IBCLIENT.MINISTER, 0).mission_id();
			b.offer_mission(mission);
			b.order_para(30, 3);
			// into the mine, one step in and back out by the gate
			b.enter_dungeon(IBDungeon.MINE);
			EDirFlag d = b.get_movabledir();
			// Takes the first of down, up and left that the entry square allows, else right.
			EDirFlag step = (d & EDirFlag.D) != 0 ? EDirFlag.D : (d & EDirFlag.U) != 0 ? EDirFlag.U : (d & EDirFlag.L) != 0 ? EDirFlag.L : EDirFlag.R;
			b.move(step);
			x = b.char_player().x();
			y = b.char_player().y();
			// The opposite of the step above, so the hero is back on the square he entered by.
			b.move(step == EDirFlag.D ? EDirFlag.U : step == EDirFlag.U ? EDirFlag.D : step == EDirFlag.L ? EDirFlag.R : EDirFlag.L);
			// home → 記録
			h.press("Z");
			// From the first entry of the home list, six rows down is 記録.
			for (int i = 0; i < 6; i++) h.press("DownArrow");
			h.press("Z");
			file = Path.GetFileName(Directory.GetFiles(dir + "/save")[0]);
			// The confirmation shows the name of the file just written.
			Assert.Contains(file, line(h, "ErrorDialogFrame/Text"));
			cash = line(h, "InfoFrame/Cash");
			date = line(h, "InfoFrame/Date");
			// The serialized memento is compared byte for byte after loading.
			b.get_memento().get_serialized(out memento);
			// These counts are taken once the data is loaded. After a load they must match, or
			// reading the data again has added entries.
			nchar = IBData.character.num_character();
			nabi = IBData.partnerability.get_ability(IBPARTNER.rookie).Count;
		}
	}

	static string newdir()
	{
		// "N" formats the Guid as 32 hex digits without hyphens. Every call gets a fresh folder.
		string dir = Path.Combine(Path.GetTempPath(), "ibtest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir + "/save");
		return dir;
	}

	readonly SavedGame g;
	public SaveTests(SavedGame g) { this.g = g; }

	// The text shown at the end of that path, or null when nothing is shown there.
	static string line(CIBHost h, string path)
	{
		foreach (string l in h.screen().Split('\n'))
		{
			int i = l.IndexOf("/" + path + ": ");
			// Skips the "/", the path and ": ". For "InfoFrame/Cash" (14 characters) that is 17
			// characters past the "/".
			if (i >= 0) return l.Substring(i + path.Length + 3);
		}
		return null;
	}

	// A new run on that user folder with the title's save list open, as the Load command opens it.
	static CIBHost title_savelist(string dir)
	{
		CIBHost h = CIBHost.start(dir);
		h.sm.uititle.show_savedata(0);
		h.settle();
		return h;
	}

	// Pages to the file, moves the cursor onto it and chooses it.
	static void choose(CIBHost h, string file)
	{
		// At most three page turns. The row text can appear before the cursor reaches it.
		for (int i = 0; i < 3 && !h.screen().Contains("GameSaveDataFrame/Item/Text: " + file); i++) h.press("RightArrow");
		// At most ten rows. The "> " prefix marks the row under the cursor.
		for (int i = 0; i < 10 && !h.screen().Contains("> Canvas/Title/GameSaveDataFrame/Item/Text: " + file); i++) h.press("DownArrow");
		h.press("Z");
	}

	static List<string> rows(CIBHost h)
	{
		List<string> r = new List<string>();
		foreach (string l in h.screen().Split('\n'))
		{
			// Keeps the text after the first ": ". This assumes no earlier ": " on the line.
			if (l.Contains("GameSaveDataFrame/Item/Text: ")) r.Add(l.Substring(l.IndexOf(": ") + 2));
		}
		return r;
	}

	[Fact]
	public void save_files_are_listed_in_pages_and_the_chosen_one_opens_the_town()
	{
		string dir = newdir();
		// Eleven copies named with suffixes 00 to 10. That is one more than a page of ten, so page
		// 2 holds exactly one row.
		for (int i = 0; i < 11; i++) File.Copy(g.dir + "/save/" + g.file, dir + "/save/2000010100" + i.ToString("00") + ".ibs");
		CIBHost h = title_savelist(dir);
		Assert.Equal("1/2", line(h, "Title/PageFrame/Text"));
		List<string> seen = rows(h);
		Assert.Equal(10, seen.Count);
		h.press("RightArrow");
		Assert.Equal("2/2", line(h, "Title/PageFrame/Text"));
		seen.AddRange(rows(h));
		// Eleven distinct names means no row was shown on both pages.
		Assert.Equal(11, new HashSet<string>(seen).Count);

		// All copies are the same save, so whichever row is chosen must show the saved cash and
		// date.
		h.press("Z");
		Assert.Equal(g.cash, line(h, "Town/InfoFrame/Cash"));
		Assert.Equal(g.date, line(h, "Town/InfoFrame/Date"));
	}

	[Fact]
	public void a_game_saved_at_home_loads_back_whole()
	{
		CIBHost h = title_savelist(g.dir);
		choose(h, g.file);
		Assert.Equal(g.cash, line(h, "Town/InfoFrame/Cash"));
		Assert.Equal(g.date, line(h, "Town/InfoFrame/Date"));
		CIBBrave b = h.ibbrave;
		byte[] loaded;
		b.get_memento().get_serialized(out loaded);
		Assert.Equal(g.memento, loaded);
		// The first purchase (item 1) was stored, so item 20 is the first possession.
		Assert.Equal(20, b.itemid_posses(0));
		Assert.Equal(1, b.itemid_homestrage(0));
		Assert.Equal(EIBCLIENTMISSION_STAGE.OFFERED, b.clientmanager().get_mission(g.mission).stage());
		Assert.True(b.is_orderprocessing(IBPARTNER.para));
		// the data read again on load is not doubled (monster info pages, tavern lists)
		Assert.Equal(g.nchar, IBData.character.num_character());
		Assert.Equal(g.nabi, IBData.partnerability.get_ability(IBPARTNER.rookie).Count);
		// the same mine, with the step taken in it
		b.take_day_off();
		b.enter_dungeon(IBDungeon.MINE);
		Assert.True(b.current_layer().is_visited(g.x, g.y));
	}

	[Fact]
	public void an_unreadable_save_file_shows_the_error_dialog()
	{
		string dir = newdir();
		byte[] saved = File.ReadAllBytes(g.dir + "/save/" + g.file);
		// Keeps only the first 200 bytes. The saved file must be longer than that, or ArraySegment
		// throws.
		File.WriteAllBytes(dir + "/save/truncated.ibs", new ArraySegment<byte>(saved, 0, 200).ToArray());
		File.WriteAllText(dir + "/save/garbage.ibs", "garbage");
		CIBHost h = title_savelist(dir);
		foreach (string file in new[] { "truncated.ibs", "garbage.ibs" })
		{
			choose(h, file);
			Assert.Equal("セーブデータを読み込めませんでした。", line(h, "Title/ErrorDialogFrame/Text"));
			h.press("DownArrow");                  // the list under the dialog does not move
			Assert.Contains("> Canvas/Title/GameSaveDataFrame/Item/Text: " + file, h.screen());
			// One dialog is closed with cancel and the other with OK, so both ways out return to
			// the save list.
			h.press(file == "garbage.ibs" ? "LeftCommand" : "Z");
			Assert.Null(line(h, "Title/ErrorDialogFrame/Text"));
			Assert.True(h.sm.uititle.is_mode_savedata());
		}
	}

	[Fact]
	public void cancel_while_the_error_dialog_opens_leaves_no_hidden_dialog_holding_the_keys()
	{
		string dir = newdir();
		File.WriteAllText(dir + "/save/garbage.ibs", "garbage");
		CIBHost h = title_savelist(dir);
		// Frames are driven one by one, so cancel arrives while the dialog is still opening.
		h.frame(UnityEngine.KeyCode.Z);            // the error dialog begins to open
		h.frame();
		h.frame(UnityEngine.KeyCode.LeftCommand);  // back to the start list at once
		h.settle();
		Assert.False(h.sm.uititle.is_mode_errordlg());
		h.press("DownArrow");
		// After one DownArrow the cursor is on Load, the second start command.
		Assert.Contains("> Canvas/Title/GameStartFrame/Item/Text: " + csvdictionary.CCSVDictionary.value("title_start_load"), h.screen());
	}
}
