// Stand-in for Prime31's Facebook plug-in: no sign-in service here, so no session is ever valid.
public class FacebookAndroid
{
	public static bool isSessionValid()
	{
		return false;
	}

	public static void logout()
	{
	}
}
