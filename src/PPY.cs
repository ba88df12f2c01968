/*
 * Static wrapper around a native Android social SDK class, reached through Unity's JNI bridge.
 * Each method looks up the SDK class again and makes one static call, passing the current Unity
 * activity when the native method takes one. Init attaches the thread and hands over the settings
 * string. Asynchronous queries take an obj and callback string pair that is passed unchanged to
 * the native side. The Convert methods parse strings delimited by semicolons and commas into
 * PPYUser and PPYAchievement arrays.
 */
using UnityEngine;

public class PPY : MonoBehaviour
{
	public static int UI_HOME = 0;
	public static int UI_FRIENDS = 1;
	public static int UI_PHOTO = 2;
	public static int UI_PMAIL = 3;
	public static int UI_AVATAR = 4;
	public static int UI_LEADERBOARD = 5;
	public static int UI_OFFLINE_LEADERBOARD = 6;
	public static int UI_INVITE = 7;
	public static int UI_ACHIEVEMENT = 8;
	public static int UI_CIRCLE = 9;
	public static int UI_LOCATION = 10;
	public static int UI_CHALLENGE = 11;
	
	
	public static int CHALLENGE_SUCCESS = 2;
	public static int CHALLENGE_FAILED = 3;
	
	private static string apiKey = "YOUR_API_KEY";
	private static string chinaAPIKey = "YOUR_CHINA_API_KEY";
	private static string AndroidMapsAPIKey = "YOUR_ANDROID_MAPS_API_KEY";
	private static string SNSRegion = "GLOBAL";
	private static string timeToShowRegistration = "0";
	private static string billingChannels = "ALL";
	private static string LeaderboardVisible = "1" ;
	private static string SkipVisible = "0";
	
	/// <summary>
	/// Static initializers run in textual order, so this line must stay below the fields it
	/// concatenates. It yields key:value pairs that each end in a semicolon, such as
	/// SNSRegion:GLOBAL;.
	/// </summary>
	private static string settings = "apiKey:"+apiKey+";chinaApiKey:"+chinaAPIKey+";AndroidMapsAPIKey:"+AndroidMapsAPIKey+";SNSRegion:"+SNSRegion+";timeToShowRegistration:"+timeToShowRegistration+";billingChannels:"+billingChannels+";LeaderboardVisible:"+LeaderboardVisible+";SkipVisible:"+SkipVisible+";";
	
	public static void Init()
	{
		// Attaches the calling thread to the Java VM before any JNI call is made.
		AndroidJNI.AttachCurrentThread();
		
		
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		clsPapaya.CallStatic("init", activity, settings);
	}
	
	public static void ShowPostNewsfeedDialog(string message, string uri = "")
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		clsPapaya.CallStatic("showPostNewsFeed", activity, message, uri);
	}
	
	public static void ShowSocial(int id)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

		clsPapaya.CallStatic("showSocial", activity, id);
	}
	
	public static void OpenCircle(string circleId)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

		clsPapaya.CallStatic("openCircle", activity, circleId);
	}
	
	public static void ShowRecommendMyApp(string message)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

		clsPapaya.CallStatic("showRecommendMyAppDialog", activity, message);
	}
	
	/// <summary>
	/// A null boardID selects the two-argument native setScore, and any other value selects the
	/// three-argument form that names a board.
	/// </summary>
	public static void SetScore(int score, string boardID = null)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		if (boardID == null)
			clsPapaya.CallStatic("setScore", activity, score);
		else
			clsPapaya.CallStatic("setScore", activity, score, boardID);
	}
	
	public static void UpdateScore(int score, string boardID = null)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

		// Same overload choice as SetScore: without a board ID the form that takes no board is
		// called.
		if (boardID == null)
			clsPapaya.CallStatic("updateScore", activity, score);
		else
			clsPapaya.CallStatic("updateScore", activity, score, boardID);
	}
	
	public static void ShowPayment(string name, string desc, int price, string payload, string obj, string callback)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		// Logs the activity object through MonoBehaviour.print before the payment call.
		print("current_Activity is " + activity);
		
		clsPapaya.CallStatic("showPayment", activity, name, desc, price, payload, obj, callback);
	}
	
	public static void AddChallengeDelegate(string obj, string callback)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		
		clsPapaya.CallStatic("addChallengeDelegate", obj, callback);
	}
	
	public static void SendChallenge(int challengeID, int receiverID,string message, string payload, string obj, string callback)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		clsPapaya.CallStatic("sendChallenge", activity, challengeID, receiverID, message, payload, obj, callback);
	}
	
	public static void UpdateChallengeStatus(string recordID, int status, string obj, string callback)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");

		clsPapaya.CallStatic("updateChallengeStatus", recordID, status, obj, callback);
	}
	
	public static void UnlockAchievement(int aid, string obj, string callback)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");

		clsPapaya.CallStatic("unlockAchievement", aid, obj, callback);
	}
	
	public static void SocialQuery(string command, string obj, string callback, int offset = 0, int limit = 100)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");

		clsPapaya.CallStatic("unitySocialQuery", command, obj, callback, offset, limit);
	}
	
	/// <summary>
	/// Returns the string the native side gives for the user's head avatar, while GetAvatar below
	/// asks for the body avatar the same way.
	/// </summary>
	public static string GetAvatarHead(int userId)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");

		return clsPapaya.CallStatic<string>("getAvatarUrlString", userId);
	}
	
	public static string GetAvatar(int userId)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");

		return clsPapaya.CallStatic<string>("getAvatarbodyUrlString", userId);
	}
	
	/// <summary>
	/// Asynchronous counterpart of the parameterless GetFriends: results go to the obj and callback
	/// pair and are paged by offset and limit, which default to the first 100.
	/// </summary>
	public static void GetFriends(string obj, string callback, int offset=0, int limit=100)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");

		clsPapaya.CallStatic("listFriends", obj, callback, offset, limit);
	}
	
	/// <summary>
	/// Synchronous friend list: the native result is a list whose item 0 is an int array of user
	/// IDs and whose item 1 is an array of name strings, read side by side by index.
	/// </summary>
	public static PPYUser[] GetFriends()
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");

		AndroidJavaObject array = clsPapaya.CallStatic<AndroidJavaObject>("friendsList"); ;
		AndroidJavaObject obj = array.Call<AndroidJavaObject>("get",0);
		System.IntPtr arrPtr = obj.GetRawObject();

		int count = AndroidJNI.GetArrayLength(arrPtr);
		
		// At most 100 friends are returned, so with 150 IDs count becomes 100 and the rest are
		// ignored. The name array must hold at least count entries.
		if(count > 100)
		{
			count = 100;
		}
		
		int[] ids = new int[count];

		AndroidJavaObject obj2 = array.Call<AndroidJavaObject>("get",1);
		System.IntPtr arrPtr2 = obj2.GetRawObject();

		
		string[] names = new string[count];
		PPYUser[] user = new PPYUser[count];
		for(int i=0; i< count; i++)
		{
			ids[i] = AndroidJNI.GetIntArrayElement(arrPtr, i);	
			// Each name is a Java string element turned into a managed string by
			// GetStringUTFChars.
			names[i] = AndroidJNI.GetStringUTFChars(AndroidJNI.GetObjectArrayElement(arrPtr2, i));
			
			// Only id and name are filled here, and the other PPYUser fields keep their defaults
			// of 0 or null.
			PPYUser temp_user = new PPYUser();
			temp_user.id = ids[i];
			temp_user.name = names[i];
			user[i] = temp_user;
		}

		return user;
	}
	
	/// <summary>
	/// Parses count;record;record..., where each record is
	/// id,name,isPlaying,avatar_version,avatar_url. For example, the text 1;42,abc,1,3 followed by
	/// a comma and a single space yields one user with id 42, name abc, isPlaying 1, version 3 and
	/// a null URL. Entries past count, such as an empty one after a trailing semicolon, are
	/// ignored.
	/// </summary>
	public static PPYUser[] ConvertUsers(string message)
	{
		string[] users_msg = message.Split(new char[]{';'});
		
		int count = int.Parse(users_msg[0]);
		
		PPYUser[] user = new PPYUser[count];
		
		for (int i = 0; i < count; i++)
		{
			string[] user_part = users_msg[i+1].Split(new char[]{','});
			
			user[i] = new PPYUser();
			// A field made of exactly one space marks a missing value: -1 for the integer fields
			// and null for the strings. Any other non-numeric integer field makes int.Parse throw
			// FormatException.
			user[i].id = user_part[0] == " " ? -1 : int.Parse (user_part[0]);
			user[i].name = user_part[1] == " " ? null : user_part[1];
			user[i].isPlaying = user_part[2] == " " ? -1 : int.Parse (user_part[2]);
			user[i].avatar_version = user_part[3] == " " ? -1 : int.Parse (user_part[3]);
			user[i].avatar_url = user_part[4] == " " ? null : user_part[4];
		}
		return user;
	}
	
	/// <summary>
	/// Joins the user IDs with semicolons, so IDs 4 and 9 become 4;9. The array must have at least
	/// one element, because user[0] is read before the loop.
	/// </summary>
	public static void GetUserInfos(string obj, string callback, PPYUser[] user)
	{
		string users = string.Empty;
		users = users + user[0].id;
		
		for(int i = 1; i < user.Length; i++)
		{
			users = users + ";" + user[i].id;
		}
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		clsPapaya.CallStatic("listUserInfos",obj, callback, users);
	}
	
	/// <summary>
	/// Uses the same count-prefixed layout as ConvertUsers, but each record holds only
	/// id,name,avatar_version and there is no single-space placeholder, so every id and version
	/// must parse as an integer.
	/// </summary>
	public static PPYUser[] ConvertUsersInfo(string message)
	{
		string[] users_msg = message.Split(new char[]{';'});
		
		int count = int.Parse(users_msg[0]);

		PPYUser[] user = new PPYUser[count];
		
		for (int i = 0; i < count; i++)
		{
			string[] user_part = users_msg[i+1].Split(new char[]{','});
		
		
			
			user[i] = new PPYUser();
			user[i].id = int.Parse (user_part[0]);
			user[i].name = user_part[1];
			user[i].avatar_version = int.Parse (user_part[2]);
		}
		return user;
	}
	
	public static void GetRecommendedFriends(string obj, string callback)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");
		clsPapaya.CallStatic("listRecommendedFriends", obj, callback);
	}
	
	/// <summary>
	/// Parses count;record... with records id,title,description,secret,unlock, so titles and
	/// descriptions must not contain commas or semicolons. secret and unlock become true only for
	/// the exact lowercase text true, so True or 1 read as false.
	/// </summary>
	public static PPYAchievement[] ConvertAchievements(string message)
	{
		string[] msg = message.Split(new char[]{';'});
		
		int count = int.Parse(msg[0]);
		
		PPYAchievement[] achievement = new PPYAchievement[count];
		
		for (int i = 0; i < count; i++)
		{
			string[] part = msg[i+1].Split(new char[]{','});

			achievement[i] = new PPYAchievement();
			achievement[i].id = int.Parse (part[0]);
			achievement[i].title = part[1];
			achievement[i].description = part[2];
			achievement[i].secret = part[3] == "true" ? true : false;
			achievement[i].unlock = part[4] == "true" ? true : false;
		}
		return achievement;
	}
	
	public static void ListAchievements(string obj, string callback)
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");

		clsPapaya.CallStatic("listAchievements", obj, callback);
	}

	public static void dispose()
	{
		AndroidJavaClass clsPapaya = new AndroidJavaClass("com.papaya.social.PPYSocial");

		clsPapaya.CallStatic("dispose");
	}
}
