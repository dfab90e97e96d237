// Stand-ins for Unity's small enums.
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum Space { World, Self }
	public enum PlayMode { StopSameLayer, StopAll }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }
	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }
	/// <summary>
	/// Only four of Unity's key codes are declared, each with Unity's number.
	/// </summary>
	public enum KeyCode { None = 0, Escape = 27, Space = 32, O = 111 }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }
}
