using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reports game events to the backend (POST ServerUrl/events); nothing waits for the reply.
/// </summary>
public class AppEngineUtility
{
	public static void logEvent(string eventName)
	{
		SDNet.Instance.NormalRequest(
			PlayerPrefsWrapper.GetString("ServerUrl") + "/events",
			null,
			new Dictionary<string, string>() { { "event", eventName } },
			null);
	}
}
