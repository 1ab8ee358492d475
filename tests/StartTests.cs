/*
 * Checks the title's five commands and which are enabled, that quit raises
 * Application.quit_requested, how names in config.ini become key and pad bindings, and that walls,
 * objects and characters each block only under their own passability flag. Each test builds its
 * own host.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start (jobs 1 and 3) and the names that config.ini and the dungeon rules go by.
public class StartTests
{
	static Text command(CIBHost h, int row)
	{
		// Counts only children named "Item" from 0, skipping the others; a row past the last item
		// gives null.
		Transform list = GameObject.Find("Canvas").transform.FindChild("Title").FindChild("GameStartFrame");
		int n = -1;
		for (int i = 0; i < list.childCount; i++)
		{
			if (list.GetChild(i).name == "Item" && ++n == row) return list.GetChild(i).FindChild("Text").GetComponent<Text>();
		}
		return null;
	}

	[Fact]
	public void the_title_shows_five_commands_with_only_licence_key_and_quit_enabled()
	{
		CIBHost h = Game.start();
		string screen = h.screen();
		foreach (string key in new[] { "title_start_start", "title_start_load", "title_start_option", "title_start_licensekey", "title_start_quit" })
		{
			Assert.Contains(csvdictionary.CCSVDictionary.value(key), screen);
		}
		// Quit (row 4) gives the enabled colour; the licence key (row 3) must match it and rows 0
		// to 2 must differ.
		Color on = command(h, 4).color;
		Assert.Equal(on, command(h, 3).color);
		for (int row = 0; row < 3; row++) Assert.NotEqual(on, command(h, row).color);

		h.press("Z");   // Start, disabled
		// OK on the greyed Start leaves both the selection and the mode unchanged.
		Assert.Equal(0, h.sm.uititle.selected());
		Assert.True(h.sm.uititle.is_mode_gamestart());
	}

	[Fact]
	public void quit_ends_the_game()
	{
		CIBHost h = Game.start();
		// Four DownArrows go from Start to the fifth command, quit.
		for (int i = 0; i < 4; i++) h.press("DownArrow");
		Assert.False(Application.quit_requested);
		h.press("Z");
		Assert.True(Application.quit_requested);
	}

	[Fact]
	public void key_names_in_config_ini_bind_keys_and_pad_directions()
	{
		string dir = Path.Combine(Path.GetTempPath(), "ibtest-keys-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "config.ini"), "key = 00000-00000-00000-00000-00000\nUP = JoystickUp\nOK = Return\nCANCEL = LeftCommand\nMISC = NoSuchKey\n");
		CIBHost h = CIBHost.start(dir);

		Assert.Equal("JoystickUp", KeyInput.get_config("UP"));
		Assert.Equal("LeftCommand", KeyInput.get_config("CANCEL"));
		Assert.Equal("Escape", KeyInput.get_config("MISC"));
		// The UpArrow key satisfies UP even though UP is bound to JoystickUp, and it also reads as
		// that pad direction.
		h.frame(KeyCode.Return, KeyCode.UpArrow);
		Assert.True(KeyInput.get_button("OK"));
		Assert.True(KeyInput.get_button("UP"));
		Assert.False(KeyInput.get_button("DOWN"));
		Assert.Equal(EKeyInput_PadDir.JoystickUp, KeyInput.get_input_paddir());
	}

	[Fact]
	public void blocks_objects_and_characters_each_stop_their_own_kind_of_passage()
	{
		CIBHost h = Game.start();
		h.begin_new_game();
		h.ibbrave.enter_dungeon(IBDungeon.FOREST);
		CDungeonLayer layer = h.ibbrave.current_layer();
		bool wall = false, tree = false, monster = false;
		for (int y = 0; y < layer.height(); y++)
		{
			for (int x = 0; x < layer.width(); x++)
			{
				// Only a bare wall cell, with no object or character, so nothing but the land flag
				// can block it.
				if (layer.mapblocktype(x, y) == EBlockType.Wall && layer.objectblock(x, y) == null && !layer.is_exist_character(x, y))
				{
					wall = true;
					Assert.False(layer.is_passable(x, y, DGNL.PSBL_LAND));
					Assert.True(layer.is_passable(x, y, DGNL.PSBL_OBJ | DGNL.PSBL_CHAR));
				}
				if (layer.object_id(x, y) == EIBObjectID.Tree)
				{
					tree = true;
					Assert.False(layer.is_passable(x, y, DGNL.PSBL_OBJ));
					Assert.True(layer.is_passable(x, y, DGNL.PSBL_LAND));
				}
				if (layer.is_exist_character(x, y))
				{
					monster = true;
					// With no flags given a character cell is blocked, but LAND | OBJ without CHAR
					// lets it through.
					Assert.False(layer.is_passable(x, y));
					Assert.True(layer.is_passable(x, y, DGNL.PSBL_LAND | DGNL.PSBL_OBJ));
				}
			}
		}
		// The forest layer must hold all three cases, or the loops above would have checked
		// nothing.
		Assert.True(wall && tree && monster);
	}
}
