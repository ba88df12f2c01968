/*
 * Static getters that each forward one call to a native session helper class and return its value
 * unchanged. The helper class handle is created once by a static field initializer, which the
 * runtime completes before any of these methods reads it.
 */
using UnityEngine;

public class PPYSession
{
	public static bool isConnected()
	{
		return session.CallStatic<bool>("isConnected");
	}
	
	public static string getNickname()
	{
		return session.CallStatic<string>("getNickname");
	}

	public static int getUID()
	{
		return session.CallStatic<int>("getUID");
	}

	public static int getScore()
	{
		return session.CallStatic<int>("getScore");
	}

    /// <summary>
    /// Board-specific overload, while the parameterless getScore sends no board ID.
    /// </summary>
    public static int getScore(string boardID)
    {
        return session.CallStatic<int>("getScore",boardID);
    }

    public static string getDefaultBoardID()
    {
        return session.CallStatic<string>("getDefaultBoardID");
    }

	public static int getAppID()
	{
		return session.CallStatic<int>("getAppID");
	}

	public static string getSessionSecret()
	{
		return session.CallStatic<string>("getSessionSecret");
	}

	public static string getSessionReceipt()
	{
		return session.CallStatic<string>("getSessionReceipt");
	}

	public static string toString()
	{
		return session.CallStatic<string>("sessionToString");
	}

	private static AndroidJavaClass session = new AndroidJavaClass("com.papaya.social.UnitySessionHelper");
}
