/*
 * Drives the garage scene through the engine host. Each test sets the money, loads the scene and
 * waits for the car bundles, then clicks part buttons and confirms the buy dialog. The tests check
 * what buying costs and saves in player prefs, how owned parts are equipped and labelled, and how
 * the show car and driver textures cycle. They also check that choices survive Program.Quit
 * followed by Program.Start. RaceCar builds a car from the saved body model and customizes it,
 * showing that saved parts reach its physics and textures.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GarageTests : GameTest
	{
		/// <summary>
		/// Looked up from the scene on each use, so it always refers to the BuyMessage of the
		/// current garage load.
		/// </summary>
		static BuyMessage Dialog { get { return Object.FindObjectOfType<BuyMessage>(); } }

		/// <summary>
		/// The dialog counts as open while the camera under it is enabled.
		/// </summary>
		static bool DialogOpen { get { return Dialog.GetComponentInChildren<Camera>().enabled; } }

		/// <summary>The garage as the menu leaves it: 10000 Money; the cars loaded.</summary>
		static void OpenGarage(int money = 10000)
		{
			PlayerPrefsWrapper.SetInt("Money", money);
			Load("garage");
			// Bundles load over several frames; the test fails if the loader label has not read
			// "loading done" when RunUntil reaches its limit of 20.
			Assert.True(Engine.RunUntil(() => Host.Text("carSelector/loading") == "loading done", 20));
		}

		static void Buy(string button)
		{
			Host.Click("garageGui/" + button);
			// Confirms the dialog that the click opened; without enough money or stars the
			// purchase is refused and a message is shown instead.
			Dialog.Buy();
		}

		static CustomizeCar RaceCar()
		{
			// The model name comes from the saved car_body_model, so the car built is whichever
			// one the garage last saved.
			GameObject car = (GameObject)Object.Instantiate(Resources.Load(PlayerPrefsWrapper.GetString("car_body_model")));
			return car.AddComponent<CustomizeCar>();
		}

		[Fact]
		public void ClickingTheShowCarCyclesTheBundleCarsAndSavesTheChoice()
		{
			OpenGarage();
			// The show car cycles LandCruiser, Hummer, LandCruiser, and each click saves the name
			// without the (Clone) suffix.
			Assert.Equal("LandCruiser(Clone)", GarageScene.ShowCar());
			Assert.Equal("LandCruiser", PlayerPrefsWrapper.GetString("car_body_model"));
			GarageScene.ClickCar();
			Assert.Equal("Hummer(Clone)", GarageScene.ShowCar());
			Assert.Equal("Hummer", PlayerPrefsWrapper.GetString("car_body_model"));
			GarageScene.ClickCar();
			Assert.Equal("LandCruiser", PlayerPrefsWrapper.GetString("car_body_model"));
		}

		[Fact]
		public void ReopenedGarageLoadsTheCarBundlesAgain()
		{
			OpenGarage();
			Load("menu");
			OpenGarage();
			Assert.Equal("LandCruiser(Clone)", GarageScene.ShowCar());
		}

		[Fact]
		public void DriverTexturesCycleWrapAndAreSaved()
		{
			OpenGarage();
			GameObject driver = Host.Find("driver");
			for (int i = 0; i < 4; i++)
				driver.SendMessage("ChangeFace");
			driver.SendMessage("Change");
			driver.SendMessage("ChangeHelmet");
			driver.SendMessage("ChangeFlag");
			Assert.Equal("driver_face_2", Host.Find("driver/face").renderer.material.mainTexture.name);
			Assert.Equal("driver_face_2", PlayerPrefsWrapper.GetString("driver_face_texture"));
			Assert.Equal("driver_body_2", PlayerPrefsWrapper.GetString("driver_body_texture"));
			Assert.Equal("helmet_blue", PlayerPrefsWrapper.GetString("driver_helmet_texture"));
			Assert.Equal("flag_uk", Host.Find("driver/flag").renderer.material.mainTexture.name);
		}

		[Fact]
		public void BuyingTakesTheMoneyThenTheOwnedPartIsEquippedAndCustomizesTheCar()
		{
			OpenGarage();
			Host.Click("garageGui/LandCruiser_sport");
			Assert.True(DialogOpen);
			Assert.Equal("2000", Host.Text("buyMessage/window/price"));
			Dialog.Buy();
			Assert.False(DialogOpen);
			// 10000 less the 2000 sport price leaves 8000.
			Assert.Equal(8000, PlayerPrefsWrapper.GetInt("Money"));
			Assert.Equal("In use", Host.Text("garageGui/LandCruiser_sport/Label"));

			Buy("LandCruiser_red");
			// Physics is set back to stock by hand, so the next click has to re-equip the owned
			// sport part.
			PlayerPrefsWrapper.SetString("landcruiser;physics", "stock");
			Host.Click("garageGui/LandCruiser_sport");
			Assert.False(DialogOpen);
			Assert.Equal("sport", PlayerPrefsWrapper.GetString("landcruiser;physics"));
			// Re-equipping an owned part opens no dialog and costs nothing: 8000 less 500 for the
			// red body leaves 7500.
			Assert.Equal(7500, PlayerPrefsWrapper.GetInt("Money"));

			CustomizeCar car = RaceCar();
			car.DoCustomize();
			CarControl control = car.GetComponent<CarControl>();
			// The sport physics gives a motor peak 1.1 times the base of 5800 and a sideways grip
			// of 1.05.
			Assert.Equal(5800f * 1.1f, control.motorPerformancePeak, 1);
			Assert.Equal(1.05f, control.SidewaysWheelFriction.grip, 3);
			Assert.Equal("LandCruiser_red", car.transform.Find("body").renderer.material.mainTexture.name);
			Assert.True(car.transform.Find("tyres/stock").gameObject.activeSelf);
		}

		[Fact]
		public void EquippingAnOwnedPartRelabelsThePanel()
		{
			OpenGarage(20000);
			// Three stars let the race part pass its star check.
			PlayerPrefsWrapper.SetInt("Star", 3);
			Buy("LandCruiser_race");
			Buy("LandCruiser_sport");
			Host.Click("garageGui/LandCruiser_race");
			Assert.Equal("race", PlayerPrefsWrapper.GetString("landcruiser;physics"));
			Assert.Equal("In use", Host.Text("garageGui/LandCruiser_race/Label"));
			// Only the equipped part reads "In use"; the other bought part falls back to "Owned".
			Assert.Equal("Owned", Host.Text("garageGui/LandCruiser_sport/Label"));
		}

		[Fact]
		public void ACarOnlyShownStaysUnownedAndABoughtOneStaysOwned()
		{
			OpenGarage();
			// Clicking the car only shows it; the test checks that this does not buy it.
			GarageScene.ClickCar();
			Load("menu");
			OpenGarage();
			CarData hummer = Host.Find("CarSelection/Hummer").GetComponent<CarInformations>().CarInfo;
			Assert.False(hummer.IsPurchased());
			PlayerPrefsWrapper.SetInt("Star", 5);
			// The dialog is given an empty item list and the Hummer as its car, so Buy buys the
			// car itself.
			Dialog.items = new System.Collections.Generic.List<Item>();
			Dialog.car = hummer;
			Dialog.Show("Buy");
			Dialog.Buy();
			Program.Quit();
			Program.Start();
			Assert.True(hummer.IsPurchased());
			// The purchase survives a restart and leaves 2000 of the 10000, so the car cost 8000.
			Assert.Equal(2000, PlayerPrefsWrapper.GetInt("Money"));
		}

		[Fact]
		public void NothingIsBoughtWithoutEnoughMoneyOrStars()
		{
			OpenGarage(100);
			Buy("LandCruiser_red");
			Assert.True(Dialog.notEnoughMessage.enabled);
			Assert.Equal("Not enough money", Dialog.notEnoughMessage.TextKey);
			Assert.Equal(100, PlayerPrefsWrapper.GetInt("Money"));
			// GetString returns an empty string for a key that was never set, which shows no body
			// texture was saved.
			Assert.Equal("", PlayerPrefsWrapper.GetString("landcruiser;bodyTexture"));
			// The label keeps showing the 500 price because the part stayed unbought.
			Assert.Equal("500", Host.Text("garageGui/LandCruiser_red/Label"));

			PlayerPrefsWrapper.SetInt("Money", 10000);
			// The offroad parts need one star (see the dialog test) and Star was never set here,
			// so the money check passes and the star check fails.
			Buy("LandCruiser_offroad");
			Assert.Equal("Not enough Stars", Dialog.notEnoughMessage.TextKey);
			Assert.Equal(10000, PlayerPrefsWrapper.GetInt("Money"));
			Assert.False(PlayerPrefsWrapper.HasKey("landcruiser;tyreMesh;offroad"));
		}

		[Fact]
		public void ANotBoughtCarOnlyPreviewsItsParts()
		{
			OpenGarage();
			Host.Click("CarSelection/Hummer");
			Assert.Null(GameObject.Find("garageGui/LandCruiser_red"));
			Host.Click("garageGui/Hummer_red");
			Assert.False(DialogOpen);
			Assert.Equal("Hummer_red", Host.Find("CarSelection/Hummer/car/body").renderer.material.mainTexture.name);
			Assert.Equal(10000, PlayerPrefsWrapper.GetInt("Money"));
		}

		[Fact]
		public void TheDialogAsksForTheTotalOfAllItsParts()
		{
			OpenGarage();
			Host.Click("garageGui/LandCruiser_offroad");
			// The dialog sums every item of the button: 2300 money and 1 star for the offroad set.
			Assert.Equal("2300", Host.Text("buyMessage/window/price"));
			Assert.Equal("1", Host.Text("buyMessage/window/stars"));
		}

		[Fact]
		public void TheBestHandlingPaysItsAchievementOnce()
		{
			OpenGarage(20000);
			PlayerPrefsWrapper.SetInt("Star", 3);
			Buy("LandCruiser_race");
			// Buying the race part sets A14 and S4 to 1 and adds 50 XP.
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("A14"));
			Assert.Equal(50, PlayerPrefsWrapper.GetInt("TotalXP"));
			Assert.Equal(1, PlayerPrefsWrapper.GetInt("S4"));
			Assert.Equal(0, AchievementsManager.Instance.AchievementCompleted("A14"));
			Assert.Equal(100, AchievementsManager.Instance.AchievementCompleted("A1"));
			Assert.Equal(2, AchievementsManager.Instance.AchievementCompletedCount());
		}

		[Fact]
		public void BoughtPartsAndTheDriverChoiceSurviveQuittingTheGame()
		{
			OpenGarage(20000);
			PlayerPrefsWrapper.SetInt("Star", 3);
			Buy("LandCruiser_offroad");
			Host.Find("driver").SendMessage("ChangeFace");
			Host.Find("driver").SendMessage("ChangeFlag");
			Program.Quit();
			Program.Start();
			string dump = RaceCar().Dump();
			// Dump lists key=value- pairs. The offroad set saves a tyre mesh and texture and
			// leaves physics empty.
			Assert.Contains("landcruiser;tyreMesh=offroad-", dump);
			Assert.Contains("landcruiser;tyreTexture=gold-", dump);
			Assert.Contains("landcruiser;physics=-", dump);
			// 20000 less the 2300 offroad total leaves 17700 after the restart.
			Assert.Equal(17700, PlayerPrefsWrapper.GetInt("Money"));
			Assert.Equal("driver_face_2", PlayerPrefsWrapper.GetString("driver_face_texture"));
			Assert.Equal("flag_uk", PlayerPrefsWrapper.GetString("driver_flag_texture"));
		}

		[Fact]
		public void PartsOfButtonsNamingNoOwnerAreBoughtForTheSelectedCarAndNotSoldTwice()
		{
			OpenGarage(20000);
			PlayerPrefsWrapper.SetInt("Star", 3);
			// With every owner cleared, the parts are bought for the car selected in the garage.
			foreach (CarItemCommand button in Object.FindObjectsOfType<CarItemCommand>())
				foreach (Item item in button.items)
					item.owner = string.Empty;
			Buy("LandCruiser_sport");
			Buy("LandCruiser_race");
			Assert.Equal("race", PlayerPrefsWrapper.GetString("landcruiser;physics"));
			Assert.Equal("Owned", Host.Text("garageGui/LandCruiser_sport/Label"));
			Host.Click("garageGui/LandCruiser_sport");
			Assert.False(DialogOpen);
			// 20000 less 2000 for sport and 6000 for race leaves 12000. The later click on the
			// owned sport part charges nothing and opens no dialog.
			Assert.Equal(12000, PlayerPrefsWrapper.GetInt("Money"));
		}

		[Fact]
		public void ReopenedGarage2LoadsTheDriverSkinBundlesAgain()
		{
			// Loading the scene a second time checks that the driver skin bundles are fetched
			// again rather than left loaded from the first pass.
			for (int i = 0; i < 2; i++)
			{
				Load("garage2");
				Assert.True(Engine.RunUntil(() => Host.Text("driverSelector/loading") == "loading done", 20));
			}
		}

		[Fact]
		public void ATextureSetOnOneWidgetLeavesItsFilesOtherWidgetsAndAHiddenOneTakesAMaterial()
		{
			OpenGarage();
			UITexture background = Host.Find("background").GetComponent<UITexture>();
			GameObject other = (GameObject)Object.Instantiate(background.gameObject);
			// Setting a texture on a copy must leave the original widget showing garage_bg.
			other.GetComponent<UITextureDynamic>().SetTexture(new Texture2D(1, 1) { name = "photo" });
			Assert.Equal("garage_bg", background.material.mainTexture.name);
			Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
			// Even with the dynamic component disabled, SetMaterial still gives the widget that
			// exact material.
			background.GetComponent<UITextureDynamic>().enabled = false;
			background.GetComponent<UITextureDynamic>().SetMaterial(m);
			Assert.Same(m, background.material);
		}

		[Fact]
		public void TheRewardTableGivesAKnownKeyAndADefault()
		{
			// A9 pays 1 star, 0 money and 200 XP. An unknown key yields a default entry keyed
			// "nil" with 0 XP instead of failing.
			EconomyDataBase.EconomyData known = EconomyManager.Instance.GetDataForKey("A9");
			Assert.Equal(new[] { 1, 0, 200 }, new[] { known.star, known.money, known.xp });
			EconomyDataBase.EconomyData unknown = EconomyManager.Instance.GetDataForKey("no such key");
			Assert.Equal("nil", unknown.key);
			Assert.Equal(0, unknown.xp);
		}
	}
}
