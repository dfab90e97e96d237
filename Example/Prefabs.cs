using UnityEngine;

namespace Example
{
	/// <summary>The prefabs the game loads from Resources, built in code (art stays blank).</summary>
	public static class Prefabs
	{
		/// <summary>The cars of Resources/carsList.json.</summary>
		public static readonly string[] Cars = { "LandCruiser", "Hummer" };

		public static void Register()
		{
			Engine.RegisterResource("manager", Engine.Prefab("manager", go => go.AddComponent<Manager>()));
			foreach (string model in Cars)
			{
				GameObject car = Car(model);
				Engine.RegisterResource(model, car);
				Engine.RegisterBundle(model + ".assetBundle_android", car);
			}
			Engine.RegisterBundle("allCars.assetBundle_android", Engine.Prefab("allCars", go => go.AddComponent<CarBodyModels>().cars = Cars));
		}

		/// <summary>
		/// A car: its Rigidbody and CarControl, the body with its collider, and the parts the garage's items change (Resources/&lt;car&gt;_items.json):
		/// the body, the tyres (stock shown, offroad hidden), and the children the garage hides; for online games a NetworkView and NetworkRigidbody.
		/// </summary>
		public static GameObject Car(string model)
		{
			return Engine.Prefab(model, go =>
			{
				go.AddComponent<Rigidbody>();
				go.AddComponent<CarControl>();
				// What an online game needs of a car: its view and the NetworkRigidbody that records its owner.
				go.AddComponent<NetworkView>();
				go.AddComponent<NetworkRigidbody>();
				Build.Add<MeshRenderer>(go, "body").gameObject.AddComponent<Collider>();
				GameObject tyres = Build.Obj("tyres", go);
				Build.Add<MeshRenderer>(tyres, "stock");
				Build.Inactive(Build.Add<MeshRenderer>(tyres, "offroad").gameObject);
				foreach (string child in new[] { "cone", "fire", "Racer" })
					Build.Obj(child, go);
			});
		}
	}
}
