// Stand-in for Unity's SystemInfo: this machine.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>
		/// Gives the OS platform name; Unity gives the hardware model.
		/// </summary>
		public static string deviceModel { get { return Environment.OSVersion.Platform.ToString(); } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
	}
}
