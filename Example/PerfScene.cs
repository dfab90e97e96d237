/*
 * Builds a track scene and a performance panel, then presses the panel's buttons in a scripted
 * order. Build registers each scene part in the shared Parts dictionary and makes one button per
 * Buttons row, whose UIButtonMessageParam calls the row's method on RacingPerformanceChecker and
 * whose label is stored by reflection in the checker field the row names. Press clicks a button
 * and prints its label before, the state of the part it affects and its label after. Active and
 * PanelShown read through Parts rather than by looking objects up by name.
 */
using System.Linq;
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The performance panel on a race track: each button of performanceChecker/UI Root (2D) sends its
	/// message to RacingPerformanceChecker (a UIButtonMessageParam), which toggles its part of the scene
	/// and names the next action on the button's label. The track has no water.
	/// </summary>
	public static class PerfScene
	{
		/// <summary>Each button: its name, the checker's method, and the label field it shows.</summary>
		public static readonly string[][] Buttons =
		{
			new[] { "terrain", "HideShowTerrain", "terrainLabel" },
			new[] { "cars", "HideAICars", "carsLabel" },
			new[] { "teamChannel", "HideTeamChannel", "teamChannelLabel" },
			new[] { "materials", "ConvertMaterials", "materialsLabel" },
			new[] { "sides", "HideSides", "sideLable" },
			new[] { "road", "HideRoad", "roadLabel" },
			new[] { "objects", "HideAllObjects", "objectsLabel" },
			new[] { "water", "HideShowWater", "waterLabel" },
			new[] { "miniMap", "HideShowMiniMap", "miniMapLabel" },
			new[] { "gui", "HideAllGUI", "guiLabel" },
			new[] { "guiFix", "FixNGUI", "guiFixLabel" },
			new[] { "mapDistance", "ChangeTerrainDetails", "mapDistanceLabel" },
			new[] { "pixelError", "ChangePixelsError", "pixelErrorLabel" },
			new[] { "textureScale", "changeTexturesScale", "textureScaleLabel" },
			new[] { "racingHud", "hideShowRacingHud", "racingHudLabel" },
			new[] { "score", "hideShowScoringGui", "scoreLabel" },
			new[] { "input", "hideShowInputGui", "inputLabel" },
			new[] { "performance", "hideShowPerformanceGui", "performanceLabel" },
		};

		/// <summary>The scene's objects by name, hidden ones too.</summary>
		public static readonly System.Collections.Generic.Dictionary<string, GameObject> Parts = new System.Collections.Generic.Dictionary<string, GameObject>();

		public static void Register()
		{
			Scenes.Add("perf", "performance panel: each button toggles its part of the track and its label names the next action", Build, Play);
		}

		static void Build()
		{
			// Parts is static and outlives a scene load, so it is emptied before the new objects
			// are registered.
			Parts.Clear();
			GameObject terrain = Part("Terrain");
			terrain.AddComponent<Terrain>();
			// The terrain gets two Diffuse materials; the texture-scale presses read its
			// material's tiling.
			terrain.AddComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")) };
			// MAIN gets Transparent/Diffuse and the other parts Mobile/VertexLit, so Shaders shows
			// different starting shaders before the materials presses.
			foreach (string name in new[] { "teamChannel", "miniMap", "racingSystem", "Scorring", "JSInGameMenu", "MAIN", "SideWallLeftProc", "SideWallRight1Proc", "TerrainTrack1", "road" })
				Part(name).AddComponent<MeshRenderer>().material = new Material(Shader.Find(name == "MAIN" ? "Transparent/Diffuse" : "Mobile/VertexLit"));
			foreach (string name in new[] { "aiCar1", "aiCar2" })
				Part(name).AddComponent<AI4EdyVehiclePhysics>().gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
			Obj("MainCamera").AddComponent<Camera>();
			// The GUI camera starts clearing depth only, which the guiFix presses print.
			Obj("GUICamera").AddComponent<Camera>().clearFlags = CameraClearFlags.Depth;

			GameObject checker = Obj("performanceChecker");
			// Registered in Parts under its name but parented to the checker, so it is not made
			// through Part.
			Parts["UI Root (2D)"] = Obj("UI Root (2D)", checker);
			RacingPerformanceChecker performance = checker.AddComponent<RacingPerformanceChecker>();
			GameObject panel = Parts["UI Root (2D)"];
			foreach (string[] b in Buttons)
			{
				// The lambda captures b, the foreach variable, which C# makes new on each pass, so
				// each button gets its own method name.
				UIButtonMessageParam button = Add<UIButtonMessageParam>(panel, b[0], m => { m.target = checker; m.functionName = b[1]; });
				button.gameObject.AddComponent<Collider>();
				// GetField finds only a public field with exactly the row's name; a name that
				// matches no field returns null and SetValue then throws.
				typeof(RacingPerformanceChecker).GetField(b[2]).SetValue(performance, Label(button.gameObject, "Label"));
			}
		}

		static void Play()
		{
			Application.LoadLevel("perf");
			Engine.Run(2);
			Say("== the performance panel on a track with no water");
			// Each toggle is pressed twice, showing the part hidden and then shown again and the
			// label switching back.
			Press("terrain", () => "Terrain active " + Active("Terrain"));
			Press("terrain", () => "Terrain active " + Active("Terrain"));
			Press("cars", () => "AI cars active " + Active("aiCar1") + ", " + Active("aiCar2"));
			Press("cars", () => "AI cars active " + Active("aiCar1") + ", " + Active("aiCar2"));
			Press("teamChannel", () => "teamChannel active " + Active("teamChannel"));
			Press("materials", () => "shaders " + Shaders());
			Press("materials", () => "shaders " + Shaders());
			Press("sides", () => "side walls active " + Active("SideWallLeftProc") + ", " + Active("SideWallRight1Proc"));
			Press("road", () => "road active " + Active("TerrainTrack1") + ", " + Active("road"));
			Press("objects", () => "renderers on " + Object.FindObjectsOfType<Renderer>().Count(r => r.enabled));
			Press("objects", () => "renderers on " + Object.FindObjectsOfType<Renderer>().Count(r => r.enabled));
			// The water button is still pressed on a track without water; the text printed for it
			// is fixed.
			Press("water", () => "nothing to hide: the track has no Daylight Water");
			Press("miniMap", () => "miniMap active " + Active("miniMap"));
			Press("guiFix", () => "GUICamera clears " + Find("GUICamera").GetComponent<Camera>().clearFlags + ", MainCamera " + Find("MainCamera").GetComponent<Camera>().clearFlags);
			Press("guiFix", () => "GUICamera clears " + Find("GUICamera").GetComponent<Camera>().clearFlags);
			// The detail buttons are pressed several times, twice, twice and four times, to step
			// through their values.
			for (int i = 0; i < 2; i++)
				Press("mapDistance", () => "basemapDistance " + Find("Terrain").GetComponent<Terrain>().basemapDistance);
			for (int i = 0; i < 2; i++)
				Press("pixelError", () => "heightmapPixelError " + Find("Terrain").GetComponent<Terrain>().heightmapPixelError);
			for (int i = 0; i < 4; i++)
				Press("textureScale", () => "terrain tiling " + Find("Terrain").GetComponent<Renderer>().material.mainTextureScale);
			Press("racingHud", () => "racingSystem active " + Active("racingSystem"));
			Press("racingHud", () => "racingSystem active " + Active("racingSystem"));
			Press("score", () => "Scorring active " + Active("Scorring"));
			Press("input", () => "JSInGameMenu active " + Active("JSInGameMenu"));
			Press("input", () => "JSInGameMenu active " + Active("JSInGameMenu"));
			Press("score", () => "Scorring active " + Active("Scorring"));
			Press("performance", () => "panel shown " + PanelShown());
			// 260 frames are 5.2 s at 50 frames a second, just past the 5 s the message states.
			Engine.Run(260);
			Say("  5 s later the panel is back: " + PanelShown());
			Press("gui", () => "racingSystem, Scorring, JSInGameMenu, panel active: " + Active("racingSystem") + ", " + Active("Scorring") + ", " + Active("JSInGameMenu") + ", " + PanelShown());
			Engine.Run(260);
			Say("  5 s later the panel is back: " + PanelShown() + "; the rest: " + Active("racingSystem"));
			Engine.Run(260);
			Say("  10 s later all is back: " + Active("racingSystem") + ", " + Active("Scorring") + ", " + Active("JSInGameMenu"));
		}

		static GameObject Part(string name)
		{
			// The indexer assignment overwrites a name registered twice instead of throwing.
			return Parts[name] = Obj(name);
		}

		/// <summary>Clicks the panel's button and shows the part it toggled and the label after.</summary>
		public static void Press(string button, System.Func<string> part)
		{
			// Looked up under the checker's transform by the button's name from Buttons.
			GameObject go = Find("performanceChecker").transform.Find("UI Root (2D)/" + button).gameObject;
			string before = go.transform.Find("Label").GetComponent<UILabel>().text;
			Click(go);
			// part runs after the click, so it reports the state the button left.
			Say("  [" + before + "] " + part() + "; the label now: " + go.transform.Find("Label").GetComponent<UILabel>().text);
		}

		public static bool Active(string name)
		{
			return Parts[name].activeInHierarchy;
		}

		public static bool PanelShown()
		{
			return Parts["UI Root (2D)"].activeInHierarchy;
		}

		static string Shaders()
		{
			// Reads the shader of each of four parts' materials, one from each group Build set up.
			return string.Join(", ", new[] { "Terrain", "aiCar1", "MAIN", "road" }.Select(n => n + " " + Parts[n].GetComponent<Renderer>().material.shader.name));
		}
	}
}
