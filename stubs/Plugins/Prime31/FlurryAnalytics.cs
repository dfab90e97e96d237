// Stand-in for Prime31's Flurry analytics plug-in: events are only logged.
using UnityEngine;

namespace Prime31
{
	public class FlurryAnalytics
	{
		public static void logEvent(string eventName)
		{
			Debug.Log("FlurryAnalytics.logEvent: " + eventName);
		}
	}
}
