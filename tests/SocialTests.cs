// Job 22: the social bridge's parsers and the PPY / PPYSession / AppFlood calls reaching their stand-ins.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the PPY, PPYSession and AppFlood calls first with only the SocialStandIns registrations,
/// then against a recorder registered for the SDK class, and finally the text parsers for users and
/// achievements.
/// </summary>
public class SocialTests
{
	// records the calls that reach the SDK's class
	class Recorder : JavaStandIn
	{
		/// <summary>
		/// Each call written as method(args), in call order; the test reads it by index from 0.
		/// </summary>
		public List<string> Calls = new List<string>();

		public override object CallStatic(string method, object[] args)
		{
			// Each argument goes through ToString and a null is written as "null", so the expected
			// strings show where a call passes null.
			Calls.Add(method + "(" + string.Join(",", Array.ConvertAll(args, x => x == null ? "null" : x.ToString())) + ")");
			// friendsList answers two parallel arrays, ids then names, which GetFriends pairs by
			// index; every other method answers null.
			return method == "friendsList" ? new List<object> { new[] { 5, 9 }, new[] { "Ann", "Bob" } } : null;
		}
	}

	[Fact]
	public void Calls_reach_the_sdk_stand_ins()
	{
		EngineHost.Reset();
		SocialStandIns.Register();
		// Before the recorder is registered, the social calls answer empty or default values and
		// the AppFlood calls throw nothing.
		Assert.Empty(PPY.GetFriends());
		Assert.False(PPYSession.isConnected());
		Assert.Equal(0, PPYSession.getUID());
		Assert.Null(PPYSession.getNickname());
		AppFlood.init(AppFlood.CrossPromotionConfig.PANEL_LANDSCAPE);
		AppFlood.setFullAdClosedDelegate("Game", "on_appflood_closed");
		AppFlood.showFullScreenAd();
		AppFlood.destroy();

		Recorder sdk = new Recorder();
		// From here the PPY calls reach the recorder, registered under the class name the bridge
		// looks up.
		AndroidJavaBridge.Register("com.papaya.social.PPYSocial", sdk);
		PPY.Init();
		PPY.SetScore(120);
		PPY.SetScore(120, "board");
		PPY.UnlockAchievement(2007, "Game", "cb_achievement");
		// ConvertUsersInfo reads a count, then one id,name,avatar_version entry per ';';
		// GetUserInfos passes the ids joined by ';', here 5;9.
		PPY.GetUserInfos("Menu", "cb", PPY.ConvertUsersInfo("2;5,Ann,1;9,Bob,0"));
		PPY.ShowSocial(PPY.UI_LEADERBOARD);
		PPY.dispose();
		PPYUser[] friends = PPY.GetFriends();
		Assert.Equal(new[] { "5 Ann", "9 Bob" }, Array.ConvertAll(friends, f => f.id + " " + f.name));
		// Only the start of init's call is checked.
		Assert.StartsWith("init(null,apiKey:", sdk.Calls[0]);
		Assert.Equal(new[] { "setScore(null,120)", "setScore(null,120,board)", "unlockAchievement(2007,Game,cb_achievement)",
			"listUserInfos(Menu,cb,5;9)", "showSocial(null,5)", "dispose()" }, sdk.Calls.GetRange(1, 6));
		// An empty user list makes GetUserInfos index past its end.
		Assert.Throws<IndexOutOfRangeException>(() => PPY.GetUserInfos("Menu", "cb", new PPYUser[0]));

		// with no stand-in for a class, its calls do nothing and answer defaults
		AndroidJavaBridge.Clear();
		PPY.ShowRecommendMyApp("try it");
		Assert.Null(PPY.GetAvatar(5));
		// Registers SocialStandIns again after the bridge was cleared.
		SocialStandIns.Register();
	}

	[Fact]
	public void Users_parser_reads_placeholders_and_fails_on_short_lists()
	{
		// Entries are id,name,isPlaying,avatar_version,avatar_url; a blank field reads as -1 for
		// numbers and null for texts.
		PPYUser[] u = PPY.ConvertUsers("2;5,Ann,1,3,http://a/5.png; , , , , ");
		Assert.Equal(new object[] { 5, "Ann", 1, 3, "http://a/5.png" }, new object[] { u[0].id, u[0].name, u[0].isPlaying, u[0].avatar_version, u[0].avatar_url });
		Assert.Equal(new object[] { -1, null, -1, -1, null }, new object[] { u[1].id, u[1].name, u[1].isPlaying, u[1].avatar_version, u[1].avatar_url });
		Assert.Empty(PPY.ConvertUsers("0"));
		// A count of 2 with only one entry throws rather than giving a shorter array.
		Assert.Throws<IndexOutOfRangeException>(() => PPY.ConvertUsers("2;5,Ann,1,3,x"));

		PPYUser[] info = PPY.ConvertUsersInfo("1;7,Bob,2");
		Assert.Equal(new object[] { 7, "Bob", 2 }, new object[] { info[0].id, info[0].name, info[0].avatar_version });
		// ConvertUsersInfo does not accept the blank placeholder: a blank id fails to parse.
		Assert.Throws<FormatException>(() => PPY.ConvertUsersInfo("1; ,Bob,2"));
	}

	[Fact]
	public void Achievements_parser_takes_only_exact_true()
	{
		// Entries are id,name,description,secret,unlock; only the exact text true gives true, so
		// TRUE reads as false.
		PPYAchievement[] a = PPY.ConvertAchievements("2;2006,First,Win once,false,true;2007,Secret,?,TRUE,true");
		Assert.Equal(2007, a[1].id);
		Assert.Equal("Win once", a[0].description);
		Assert.Equal(new[] { false, true, false, true }, new[] { a[0].secret, a[0].unlock, a[1].secret, a[1].unlock });
		// A count that is not a number fails the parse.
		Assert.Throws<FormatException>(() => PPY.ConvertAchievements("x;1"));
	}
}
