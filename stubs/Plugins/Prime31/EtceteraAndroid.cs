// Stand-in for Prime31's Etcetera plug-in for Android: this device has no SMS composer, and the e-mail composer only logs what it would send.
using UnityEngine;

namespace Prime31
{
	public class EtceteraAndroid
	{
		public static bool isSMSComposerAvailable()
		{
			return false;
		}

		public static void showSMSComposer(string body)
		{
			Debug.Log("EtceteraAndroid.showSMSComposer: no SMS composer on this device");
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			Debug.Log("EtceteraAndroid.showEmailComposer: to <" + toAddress + "> subject \"" + subject + "\" body \"" + text + "\"" + (isHTML ? " (HTML)" : string.Empty));
		}
	}
}
