/*
 * Covers the title's licence-key dialog and key configuration: pasting or typing a key, saving it
 * to config.ini and staying locked when it is refused, and rebinding OK and the directions so that
 * later presses follow the new bindings. Each test opens the dialog on a fresh host and reads
 * config.ini back from persistentDataPath to see what the game wrote.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The title's licence-key dialog (job 2) and key configuration (job 4).
public class TitleTests
{
	static string configini()
	{
		// Reads the file the game wrote under persistentDataPath.
		return File.ReadAllText(Path.Combine(Application.persistentDataPath, "config.ini"));
	}

	static CIBHost open_licensekey()
	{
		CIBHost h = Game.start();
		// Three DownArrows move from Start to the fourth command, the licence key.
		h.press("DownArrow");
		h.press("DownArrow");
		h.press("DownArrow");
		h.press("Z");
		Assert.True(h.sm.uititle.is_mode_licensekey());
		return h;
	}

	// Start is greyed out: OK on it opens nothing.
	static void assert_locked(CIBHost h)
	{
		Assert.True(h.sm.uititle.is_mode_gamestart());
		// Assumes the cursor is on the licence-key row, three below Start.
		h.press("UpArrow");
		h.press("UpArrow");
		h.press("UpArrow");
		h.press("Z");
		Assert.False(h.sm.uititle.is_mode_resume());
		Assert.True(h.sm.uititle.is_mode_gamestart());
	}

	[Fact]
	public void pasted_licence_key_is_saved_on_ok_and_refused_so_the_title_stays_locked()
	{
		CIBHost h = open_licensekey();
		// The first RightArrow, Z pastes while the dialog stays open; the second pair saves and
		// closes.
		GUIUtility.systemCopyBuffer = "ABCDE-fghij-K1M2N-PQRST-98765";
		h.press("RightArrow");
		h.press("Z");
		Assert.True(h.sm.uititle.is_mode_licensekey());
		h.press("RightArrow");
		h.press("Z");

		// Saved exactly as pasted, lower-case letters included; the refusal is what keeps Start
		// greyed.
		Assert.Contains("key = ABCDE-fghij-K1M2N-PQRST-98765\n", configini());
		assert_locked(h);
	}

	[Fact]
	public void malformed_clipboard_is_not_pasted_and_a_typed_malformed_key_is_saved_and_refused()
	{
		CIBHost h = open_licensekey();
		// Set straight on the field, as if typed.
		GameObject.Find("LicensekeyFrame").transform.FindChild("InputField").GetComponent<InputField>().text = "ABCDE-12345";
		GUIUtility.systemCopyBuffer = "ABCDE-FGHIJ-KLMNP-QRSTU-00000";
		h.press("LeftArrow");
		h.press("Z");
		h.press("LeftArrow");
		h.press("Z");

		// The typed text is saved, so the clipboard was not pasted over it.
		Assert.Contains("key = ABCDE-12345\n", configini());
		assert_locked(h);
	}

	// Behind the licence: the Option command shows the key configuration.
	static CIBHost open_keyconfig()
	{
		CIBHost h = Game.start();
		// Called directly, without the Option command.
		h.sm.uititle.show_keyconfig();
		h.settle();
		Assert.True(h.sm.uititle.is_mode_keyconfig());
		return h;
	}

	[Fact]
	public void key_bound_to_ok_is_saved_to_config_ini_and_acts_as_ok_from_then_on()
	{
		CIBHost h = open_keyconfig();
		// Each press binds the next row; per the ini below, UpArrow gives UP JoystickUp, X gives
		// OK and Escape gives CANCEL.
		foreach (string key in new[] { "UpArrow", "DownArrow", "LeftArrow", "RightArrow", "X", "Escape", "A", "LeftAlt", "LeftShift" })
		{
			h.press(key);
		}
		Assert.True(h.sm.uititle.is_configkey_ok_selected());
		// X is already OK here, so it confirms the new bindings.
		h.press("X");

		string ini = configini();
		Assert.Contains("UP = JoystickUp\n", ini);
		Assert.Contains("OK = X\n", ini);
		Assert.Contains("CANCEL = Escape\n", ini);
		Assert.True(h.sm.uititle.is_mode_gamestart());

		// the licence item: Z no longer opens it, X does
		h.press("DownArrow");
		h.press("DownArrow");
		h.press("DownArrow");
		h.press("Z");
		// Z no longer acts as OK once X is bound to it.
		Assert.False(h.sm.uititle.is_mode_licensekey());
		h.press("X");
		Assert.True(h.sm.uititle.is_mode_licensekey());
	}

	[Fact]
	public void ok_moved_from_a_key_to_a_pad_direction_no_longer_answers_to_the_key()
	{
		CIBHost h = open_keyconfig();
		// The second RightArrow binds OK to JoystickRight, and the final Z closes the
		// configuration.
		foreach (string key in new[] { "UpArrow", "DownArrow", "LeftArrow", "RightArrow", "RightArrow", "X", "A", "LeftAlt", "LeftShift", "Z" })
		{
			h.press(key);
		}
		Assert.Contains("OK = JoystickRight\n", configini());
		Assert.True(h.sm.uititle.is_mode_gamestart());

		// the licence item: Z no longer opens it, the pad direction does
		Game.press(h, "DownArrow", "DownArrow", "DownArrow", "Z");
		Assert.False(h.sm.uititle.is_mode_licensekey());
		// The right arrow now acts as OK through the pad direction.
		h.press("RightArrow");
		Assert.True(h.sm.uititle.is_mode_licensekey());
	}

	[Fact]
	public void held_direction_is_bound_to_one_row_only()
	{
		CIBHost h = open_keyconfig();
		// LeftArrow held for five frames binds only the current row, UP; DOWN keeps JoystickDown.
		for (int i = 0; i < 5; i++) h.frame(KeyCode.LeftArrow);
		h.settle();

		CUIIBKeyConfig keyconfig = h.sm.uititle.ibkeyconfig();
		Assert.Equal(EKeyInput_PadDir.JoystickLeft, keyconfig.get_paddir("UP"));
		Assert.Equal(EKeyInput_PadDir.JoystickDown, keyconfig.get_paddir("DOWN"));
	}

	// Behind the licence: Start hides the start list and shows the résumés; left from the first wraps to the last, cancel goes back.
	[Fact]
	public void resume_choice_wraps_round_and_cancel_goes_back_to_the_start_list()
	{
		CIBHost h = Game.start();
		CUIIBResumeDialog resumedlg = h.sm.uititle.transform.FindChild("ResumeDialog").GetComponent<CUIIBResumeDialog>();
		resumedlg.show();
		// The start list is hidden alongside show(), as Start does.
		h.sm.uititle.transform.FindChild("GameStartFrame").GetComponent<CUIIconList>().set_visible(false);
		h.settle();
		Assert.Contains("ResumeDialog/Name: " + IBData.resume.resume(0).name(), h.screen());

		// Left from the first résumé wraps to the last; no equals num_resume, so no counts from 1
		// while resume() takes an index from 0, e.g. 5 résumés give no 5 at index 4.
		resumedlg.select_left();
		Assert.Equal(IBData.resume.num_resume(), h.sm.uititle.selected_resume().no);
		Assert.Contains("ResumeDialog/Name: " + IBData.resume.resume(IBData.resume.num_resume() - 1).name(), h.screen());

		// Cancel closes the résumé choice and returns to the start list.
		h.press("LeftCommand");
		Assert.False(h.sm.uititle.is_mode_resume());
		Assert.True(h.sm.uititle.is_mode_gamestart());
	}
}
