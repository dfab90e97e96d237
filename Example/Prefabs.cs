using UnityEngine;

namespace Example
{
	/// <summary>The prefabs the game loads from Resources, built in code (art stays blank).</summary>
	public static class Prefabs
	{
		public static void Register()
		{
			Engine.RegisterResource("manager", Engine.Prefab("manager", go => go.AddComponent<Manager>()));
		}
	}
}
