using System;
using System.IO;

// Each test gets its own data and cache folders (the engine stand-in reads them from the settings).
static class TestEnv
{
	public static string Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
		Environment.SetEnvironmentVariable("GAME_CACHE_PATH", Path.Combine(dir, "cache"));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		return dir;
	}
}
