using UnityEngine;

namespace Example
{
	/// <summary>The prefabs the game loads from Resources, built in code (art stays blank).</summary>
	public static class Prefabs
	{
		public static void Register()
		{
			Engine.RegisterResource("manager", Engine.Prefab("manager", go => go.AddComponent<Manager>()));
			Engine.RegisterResource("LandCruiser", Car("LandCruiser"));
		}

		/// <summary>A car model: the body with its Rigidbody and the vehicle kit's CarControl, and a collider.</summary>
		public static GameObject Car(string model)
		{
			return Engine.Prefab(model, go =>
			{
				go.AddComponent<Rigidbody>();
				go.AddComponent<CarControl>();
				Build.Obj("body", go).AddComponent<Collider>();
			});
		}
	}
}
