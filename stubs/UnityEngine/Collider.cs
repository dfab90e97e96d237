// Stand-in for Unity's Collider and MeshCollider: no physics; the host sends the trigger and collision messages.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Collider collider { get { return gameObject == null ? null : gameObject.collider; } }
		public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}
}
