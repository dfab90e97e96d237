
/// <summary>
/// Small helpers of the game's network code.
/// </summary>
public class SDUtil
{
	/// <summary>
	/// The MD5 of the bytes as 32 lowercase hex digits.
	/// </summary>
	public static string Md5Sum(byte[] data)
	{
		byte[] hash = System.Security.Cryptography.MD5.HashData(data);
		return System.Convert.ToHexString(hash).ToLowerInvariant();
	}
}
