// Stand-in for Unity's Camera: holds its settings; Camera.main is the active camera tagged MainCamera.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		/// <summary>A plain projection onto the screen, the camera looking along its forward axis.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float depthZ = local.z == 0f ? 1e-5f : local.z;
			float f = Screen.height * 0.5f / Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(Screen.width * 0.5f + local.x / depthZ * f, Screen.height * 0.5f + local.y / depthZ * f, local.z);
		}
	}
}
