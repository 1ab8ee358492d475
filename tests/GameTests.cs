using System;
using System.IO;
using Xunit;

// The game keeps its state in statics, as Unity scripts do: one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	/// A new run of the game with its own user folder (config.ini, save/).
	public static CIBHost start()
	{
		string dir = Path.Combine(Path.GetTempPath(), "ibtest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return CIBHost.start(dir);
	}
}
