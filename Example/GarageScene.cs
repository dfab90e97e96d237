/*
 * Registers the garage and garage2 scenes with builders that put their objects together in code,
 * plus a scripted Play that drives them frame by frame and prints what changes. The builders name
 * objects to match the paths that Play and its helpers look up, such as
 * CarSelection/<model>/car/body and garageGui/<model>_<button>. Renaming a node therefore breaks a
 * later lookup. Play's steps depend on PlayerPrefsWrapper carrying purchases and choices from one
 * step to the next, so they must run in the written order.
 */
using System.Collections.Generic;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The garage: the show car chosen from the car bundles, the driver's textures, and the car grid
	/// whose parts are equipped or bought through the buy dialog. garage2 holds the other pickers: the
	/// car prefabs and the driver skin bundles.
	/// </summary>
	public static class GarageScene
	{
		/// <summary>Each button of the parts panel: its name and the parts (category/id) it sells together.</summary>
		static readonly string[][] Buttons =
		{
			new[] { "sport", "physics/sport" },
			new[] { "race", "physics/race" },
			new[] { "red", "bodyTexture/red" },
			new[] { "offroad", "tyreMesh/offroad", "tyreTexture/gold" },
		};

		/// <summary>
		/// Adds both scene builders and registers the asset bundles under the file names given
		/// here.
		/// </summary>
		public static void Register()
		{
			Scenes.Add("garage", "garage: choose the car and the driver, buy and equip parts, the reward table", BuildGarage, Play);
			Scenes.Add("garage2", null, BuildGarage2, null);
			// One bundle holds a prefab whose DriverBodyTextures lists the two body skin names,
			// and each of those names also gets a bundle of its own below.
			Engine.RegisterBundle("allBodyTextures.assetBundle_android", Engine.Prefab("allBodyTextures", go =>
				go.AddComponent<DriverBodyTextures>().textures = new[] { "driver_body_1", "driver_body_2" }));
			// Each skin bundle is a 1x1 texture named after its skin, so a printed texture name
			// tells which bundle ended up on the renderer.
			foreach (string skin in new[] { "driver_body_1", "driver_body_2" })
				Engine.RegisterBundle(skin + ".assetBundle_android", new Texture2D(1, 1) { name = skin });
		}

		static void BuildGarage()
		{
			Obj("background").AddComponent<UITextureDynamic>().File = "garage_bg";

			CarSelector selector = Obj("carSelector").AddComponent<CarSelector>();
			// The loading label is a child of the selector, and Play waits for its text to read
			// loading done before inspecting the show car.
			selector.loadingLabel = Label(selector.gameObject, "loading");

			DriverSelector2 driver = Obj("driver").AddComponent<DriverSelector2>();
			// The four renderers are children named body, face, helmet and flag, the same names
			// Driver() looks up under driver/.
			driver.body = Add<SkinnedMeshRenderer>(driver.gameObject, "body").transform;
			driver.face = Add<SkinnedMeshRenderer>(driver.gameObject, "face").transform;
			driver.helmet = Add<SkinnedMeshRenderer>(driver.gameObject, "helmet").transform;
			driver.flag = Add<SkinnedMeshRenderer>(driver.gameObject, "flag").transform;
			// Each part has its own list of texture names: two for most parts and three for the
			// face.
			driver.body_textures = new[] { "driver_body_1", "driver_body_2" };
			driver.face_textures = new[] { "driver_face_1", "driver_face_2", "driver_face_3" };
			driver.helmet_textures = new[] { "helmet_red", "helmet_blue" };
			driver.flag_textures = new[] { "flag_uae", "flag_uk" };

			// The car grid: each car with its list entry and a customisable model.
			UIGridSelected grid = Obj("CarSelection").AddComponent<UIGridSelected>();
			grid.gameObject.AddComponent<UpdateItemsGuiOnSelect>();
			// The panel is the parent of every parts button and also each button's forward target.
			GameObject panel = Obj("garageGui");
			panel.AddComponent<GarageGui>();
			// One grid node is added per car in the carsList asset, named by the car's model so
			// that Play can click a path such as CarSelection/Hummer.
			foreach (CarData data in ((CarListData)Resources.Load("carsList", typeof(CarListData))).cars)
			{
				GameObject node = Obj(data.model, grid.gameObject);
				node.AddComponent<CarInformations>().CarInfo = data;
				// The model is instantiated from Resources under the same name and renamed car,
				// which fixes the path CarSelection/<model>/car/body that Play reads.
				GameObject car = (GameObject)Object.Instantiate(Resources.Load(data.model));
				car.name = "car";
				car.transform.parent = node.transform;
				car.AddComponent<CustomizeCar>().owner = data.model;

				// The car's parts buttons, each selling the items of the car's table.
				CarItemsData table = (CarItemsData)Resources.Load(data.model + "_items", typeof(CarItemsData));
				// The table is loaded as <model>_items, and its owner is set to the model before
				// any items are taken from it.
				table.owner = data.model;
				foreach (string[] button in Buttons)
				{
					// Worked example: the model LandCruiser and the button sport give a node named
					// LandCruiser_sport under garageGui, the path Play clicks.
					CarItemCommand command = Obj(data.model + "_" + button[0], panel).AddComponent<CarItemCommand>();
					command.owner = data.model;
					command.forwards = new[] { panel };
					command.items = new List<Item>();
					// Entries from index 1 on are parts. For offroad, i=1 splits tyreMesh/offroad
					// into category tyreMesh and id offroad, and i=2 adds tyreTexture/gold, so one
					// button carries two items.
					for (int i = 1; i < button.Length; i++)
						command.items.Add(table.GetItem(button[i].Split('/')[0], button[i].Split('/')[1]));
					// This child label is what ShowPanel reads through
					// GetComponentInChildren<UILabel>.
					Label(command.gameObject, "Label");
				}
			}

			// The buy dialog: open while its camera is on.
			BuyMessage buy = Obj("buyMessage").AddComponent<BuyMessage>();
			// The item list starts empty. The dialog's camera child is what ShowDialog checks to
			// decide whether the dialog counts as open.
			buy.items = new List<Item>();
			Add<Camera>(buy.gameObject, "camera");
			buy.window = Obj("window", buy.gameObject);
			// Title, price and stars sit under window, while notEnough (below) sits directly under
			// the dialog root, so it can be reported while the window is inactive, the third case
			// in ShowDialog.
			buy.buyLabel = DynamicLabel(buy.window, "title");
			buy.moneyLabel = DynamicLabel(buy.window, "price");
			buy.xpLabel = DynamicLabel(buy.window, "stars");
			buy.notEnoughMessage = DynamicLabel(buy.gameObject, "notEnough");
		}

		static void BuildGarage2()
		{
			CarSelector2 selector = Obj("carSelector2").AddComponent<CarSelector2>();
			// There is one prefab slot per name in Prefabs.Cars, each loaded from Resources by
			// that name. A name with no asset leaves its slot null.
			selector.carPrefabs = new GameObject[Prefabs.Cars.Length];
			for (int i = 0; i < Prefabs.Cars.Length; i++)
				selector.carPrefabs[i] = (GameObject)Resources.Load(Prefabs.Cars[i]);
			// An empty root. Play later reads its first child as the previewed car, so the root
			// must keep this name.
			Obj("cars");

			DriverSelector skins = Obj("driverSelector").AddComponent<DriverSelector>();
			skins.loadingLabel = Label(skins.gameObject, "loading");
			// bodyMesh is the renderer's object, whose material texture Play prints as the chosen
			// skin.
			skins.bodyMesh = Add<MeshRenderer>(skins.gameObject, "body").gameObject;
		}

		static void Play()
		{
			Say("== the main menu sets the money, then the garage opens");
			// The menu is loaded and run for two frames before the garage; Play's heading says the
			// menu is where the money gets set.
			Application.LoadLevel("menu");
			Engine.Run(2);
			Application.LoadLevel("garage");
			// Frames run until the selector's label reads loading done, before anything reads the
			// show car.
			Engine.RunUntil(() => Text("carSelector/loading") == "loading done", 20);
			Say("  background " + Find("background").GetComponent<UITexture>().material.mainTexture.name + "; car selector: " + Text("carSelector/loading") + ", showing " + ShowCar());
			ShowSettings("Money", "Star", "car_body_model");

			Say("== choose a car: each click on the show car shows the next one and saves it");
			// Two clicks, each followed by one frame inside ClickCar, with car_body_model read
			// after each.
			for (int i = 0; i < 2; i++)
			{
				ClickCar();
				Say("  showing " + ShowCar() + ", car_body_model = " + PlayerPrefsWrapper.GetString("car_body_model"));
			}

			Say("== choose the driver: body, face, helmet and flag cycle");
			Say("  " + Driver());
			// The five messages go to the driver object in this order, so the face gets two
			// changes while each other part gets one.
			foreach (string change in new[] { "Change", "ChangeFace", "ChangeFace", "ChangeHelmet", "ChangeFlag" })
				Find("driver").SendMessage(change);
			Say("  after Change, ChangeFace twice, ChangeHelmet, ChangeFlag: " + Driver());
			ShowSettings("driver_body_texture", "driver_face_texture", "driver_helmet_texture", "driver_flag_texture");

			Say("== customise the LandCruiser (owned): the parts panel shows its buttons");
			ShowPanel();
			Say("-- press sport (physics): not owned, so the buy dialog opens");
			// Click sends OnPress and OnClick to the button, and the dialog state is printed
			// before and after Buy.
			Click("garageGui/LandCruiser_sport");
			ShowDialog();
			Say("-- Buy");
			Object.FindObjectOfType<BuyMessage>().Buy();
			ShowDialog();
			ShowSettings("Money", "landcruiser;physics", "landcruiser;physics;sport");
			ShowPanel();
			Say("-- press offroad (tyres and their texture together): the total of both");
			Click("garageGui/LandCruiser_offroad");
			ShowDialog();
			Say("-- Buy with 0 Stars: the gold texture needs one");
			Object.FindObjectOfType<BuyMessage>().Buy();
			ShowDialog();
			Say("-- with a Star from a race, press offroad again and Buy");
			// Star is written straight into the settings store before the second press of offroad;
			// the first attempt ran with the star count as it was.
			PlayerPrefsWrapper.SetInt("Star", 5);
			Click("garageGui/LandCruiser_offroad");
			Object.FindObjectOfType<BuyMessage>().Buy();
			ShowSettings("Money", "landcruiser;tyreMesh", "landcruiser;tyreTexture");
			Say("-- press race (6000): too little money left");
			Click("garageGui/LandCruiser_race");
			Object.FindObjectOfType<BuyMessage>().Buy();
			ShowDialog();
			ShowSettings("Money", "landcruiser;physics");
			Say("-- press sport again: owned, so it is equipped without the dialog");
			Click("garageGui/LandCruiser_sport");
			ShowDialog();

			Say("== the Hummer (not bought): its parts are only previewed");
			// A grid node is clicked and the panel printed again, then a Hummer part is pressed.
			// The next line reads the body texture and whether the dialog camera is on.
			Click("CarSelection/Hummer");
			ShowPanel();
			Click("garageGui/Hummer_red");
			Say("  body texture: " + Texture(Find("CarSelection/Hummer/car/body")) + ", dialog open: " + Find("buyMessage/camera").GetComponent<Camera>().enabled);

			Say("== the race loads the chosen car and CustomizeCar applies the saved parts");
			// A fresh LandCruiser instance outside the grid gets a new CustomizeCar whose
			// DoCustomize is called directly. Its CarControl, body and tyre objects are then read.
			GameObject raceCar = (GameObject)Object.Instantiate(Resources.Load("LandCruiser"));
			raceCar.AddComponent<CustomizeCar>().DoCustomize();
			CarControl control = raceCar.GetComponent<CarControl>();
			Say("  CarControl: motorPerformancePeak " + control.motorPerformancePeak + ", forward grip " + control.ForwardWheelFriction.grip + ", sideways grip " + control.SidewaysWheelFriction.grip);
			// tyres/offroad is reported as offroad only while its own object is active; otherwise
			// the line says stock.
			Say("  body " + Texture(raceCar.transform.Find("body").gameObject) + ", tyres " + (raceCar.transform.Find("tyres/offroad").gameObject.activeSelf ? "offroad" : "stock") + " with " + Texture(raceCar.transform.Find("tyres/offroad").gameObject));
			Say("  saved parts (CustomizeCar.Dump): " + raceCar.GetComponent<CustomizeCar>().Dump());

			Say("== the reward table (EconomyManager)");
			foreach (string key in new[] { "A14", "unknown" })
			{
				// Each key's reward record is printed field by field.
				EconomyDataBase.EconomyData reward = EconomyManager.Instance.GetDataForKey(key);
				Say("  " + key + ": key " + reward.key + ", stars " + reward.star + ", money " + reward.money + ", xp " + reward.xp);
			}

			Say("== garage2: the car prefab picker and the driver skin bundles");
			// The second scene is loaded and run for frames before its picker and skin are read.
			Application.LoadLevel("garage2");
			Engine.Run(50);
			Say("  preview " + Find("cars").transform.GetChild(0).name + ", skin " + Texture(Find("driverSelector/body")));
			// Change goes to the car picker and OnMouseDown to the driver picker, with one frame
			// after, before both are printed again.
			Find("carSelector2").SendMessage("Change");
			Find("driverSelector").SendMessage("OnMouseDown");
			Engine.Frame();
			Say("  after Change and a click on the driver: preview " + Find("cars").transform.GetChild(0).name + ", skin " + Texture(Find("driverSelector/body")));
			ShowSettings("car_body_model", "driver_body_texture");
		}

		/// <summary>A click on the show car, which the car forwards to the selector.</summary>
		public static void ClickCar()
		{
			// FindObjectOfType picks one object carrying ForwardOnMouseDown, and that object is
			// the show car. A frame runs after the message so the click takes effect before
			// anything is read.
			Object.FindObjectOfType<ForwardOnMouseDown>().SendMessage("OnMouseDown");
			Engine.Frame();
		}

		public static string ShowCar()
		{
			// The show car's name is the name of the object carrying ForwardOnMouseDown.
			return Object.FindObjectOfType<ForwardOnMouseDown>().name;
		}

		static string Texture(GameObject go)
		{
			Texture t = go.GetComponent<Renderer>().material.mainTexture;
			// A renderer with no main texture prints (none) rather than failing on null.
			return t == null ? "(none)" : t.name;
		}

		static string Driver()
		{
			List<string> parts = new List<string>();
			// Parts are read in the fixed order body, face, helmet, flag, each as the part name
			// followed by its texture name.
			foreach (string part in new[] { "body", "face", "helmet", "flag" })
				parts.Add(part + " " + Texture(Find("driver/" + part)));
			return string.Join(", ", parts);
		}

		static void ShowPanel()
		{
			List<string> shown = new List<string>();
			// Each button is printed as its name followed by its label text in brackets.
			foreach (CarItemCommand button in Object.FindObjectsOfType<CarItemCommand>())
				shown.Add(button.name + " [" + button.GetComponentInChildren<UILabel>().text + "]");
			Say("  parts panel: " + string.Join(", ", shown));
		}

		static void ShowDialog()
		{
			BuyMessage buy = Object.FindObjectOfType<BuyMessage>();
			// Three cases, in this order: camera off means the dialog is closed; camera on with
			// the window active prints title, price and stars; camera on with the window inactive
			// prints the not-enough message key and whether it is enabled.
			if (!buy.GetComponentInChildren<Camera>().enabled)
				Say("  buy dialog closed");
			else if (buy.window.activeSelf)
				Say("  buy dialog: " + Text("buyMessage/window/title") + " for " + Text("buyMessage/window/price") + " money and " + Text("buyMessage/window/stars") + " stars");
			else
				Say("  buy dialog: \"" + buy.notEnoughMessage.TextKey + "\" shown: " + buy.notEnoughMessage.enabled);
		}
	}
}
