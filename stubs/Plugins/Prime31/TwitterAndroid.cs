// Stand-in for Prime31's Twitter plug-in: no sign-in service here, so never logged in.
using UnityEngine;

public class TwitterAndroid
{
	public static bool isLoggedIn()
	{
		return false;
	}

	public static void logout()
	{
	}

	public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
	{
		Debug.Log("TwitterAndroid.init: no sign-in service here");
	}
}
