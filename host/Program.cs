// Starts the game at the title and plays it from standard input: one Unity key name a line (Z, DownArrow,
// LeftCommand, ...), held for one frame; after each key the screen settles and its texts are printed.
// A line "clipboard TEXT" puts TEXT on the clipboard, for the licence dialog's paste.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		string userdir = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ibbrave");
		Directory.CreateDirectory(userdir);
		CIBHost host = CIBHost.start(userdir);
		Console.Write(host.screen());
		string line;
		while (!Application.quit_requested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "") continue;
			if (line.StartsWith("clipboard "))
			{
				GUIUtility.systemCopyBuffer = line.Substring("clipboard ".Length);
				continue;
			}
			KeyCode key;
			if (!Enum.TryParse(line, out key))
			{
				Console.WriteLine("? " + line + ": not a key name");
				continue;
			}
			host.press(line);
			Console.WriteLine("---- " + line);
			Console.Write(host.screen());
		}
	}
}
