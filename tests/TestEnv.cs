using System;
using System.IO;
using Stockage;
using Xunit;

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

	// a fresh data folder holding the account the test saves (the game's own account manager) for that
	// user (its id in userid.db; 0: the default user), the game pointed at a server (null: no network),
	// then the boot
	public static string Boot(Action<Account> setup = null, int user = 0, string server = null)
	{
		string dir = Fresh();
		if (user != 0)
			File.WriteAllText(Path.Combine(dir, "userid.db"), user.ToString());
		if (setup != null)
		{
			Account a = AccountManager.Create();
			if (user != 0)
				a.m_user_id = user;
			setup(a);
			AccountManager.Save(a);
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
		Program.Boot();
		Program.Run("wait 15");
		return dir;
	}

	// a player command that must find its item
	public static string Run(string command)
	{
		string answer = Program.Run(command);
		Assert.DoesNotContain("no visible item", answer);
		return answer;
	}

	// what the game printed while the action ran
	public static string Log(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(old); }
		return log.ToString();
	}
}
