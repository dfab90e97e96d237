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
		/// For the race: the engine sound (its RPM), the racing AI's link, the cone seen on the mini-map, the board with the driver's name,
		/// the "Label" an AI car marks, the hazard and fog lights (off); an AI car (ai) carries SetupAICar.
		/// </summary>
		public static GameObject Car(string model, bool ai = false)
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
				foreach (string child in new[] { "fire", "Racer" })
					Build.Obj(child, go);
				go.AddComponent<CarSound>();
				go.AddComponent<AI4EdyVehiclePhysics>();
				Build.Add<MeshRenderer>(go, "cone");
				InfoBoard board = Build.Add<InfoBoard>(go, "InfoBoard");
				board.driverLabel = Build.DynamicLabel(board.gameObject, "driver");
				board.carLabel = Build.DynamicLabel(board.gameObject, "car");
				Build.Label(go, "Label");
				foreach (string light in new[] { "HazardLight", "volumeFogLight" })
					Build.Inactive(Build.Obj(light, go));
				if (ai)
					go.AddComponent<SetupAICar>();
			});
		}
	}
}
