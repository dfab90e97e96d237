/*
 * Drives the performance checker screen by clicking its buttons and checks both the label each
 * button shows afterwards and the scene state the click changed. Press does each click: it finds a
 * button under the 2D UI root, clicks it and returns that button's label text. Each assertion
 * therefore compares the label read right after the click, which names the next action rather than
 * the one just done.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PerformanceTests : GameTest
	{
		/// <summary>
		/// The label is read from the button's "Label" child after Host.Click, so the text returned
		/// is the state after the click.
		/// </summary>
		static string Press(string button)
		{
			GameObject go = Host.Find("performanceChecker/UI Root (2D)/" + button);
			Host.Click(go);
			return go.transform.Find("Label").GetComponent<UILabel>().text;
		}

		[Fact]
		public void EachButtonTogglesItsPartAndItsLabelNamesTheNextAction()
		{
			Load("perf");
			Assert.Equal("Show Terrain", Press("terrain"));
			Assert.False(PerfScene.Active("Terrain"));
			Assert.Equal("Hide Terrain", Press("terrain"));
			Assert.True(PerfScene.Active("Terrain"));
			Assert.Equal("Activate Cars", Press("cars"));
			Assert.False(PerfScene.Active("aiCar1") || PerfScene.Active("aiCar2"));
			Assert.Equal("Convert Materials To PC", Press("materials"));
			Assert.Equal("Mobile/VertexLit", PerfScene.Parts["Terrain"].GetComponent<Renderer>().material.shader.name);
			Assert.Equal("Hide Water", Press("water"));
			Assert.Equal("Map Distance is 0", Press("mapDistance"));
			Assert.Equal("Map Distance is 2000", Press("mapDistance"));
			Assert.Equal(2000f, PerfScene.Parts["Terrain"].GetComponent<Terrain>().basemapDistance);

			// The panel is hidden on the frame of the press and is expected back only after 260
			// frames. The gui button hides the race objects; the panel returns after another 260
			// frames, and the race objects only after a further 260.
			Press("performance");
			Assert.False(PerfScene.PanelShown());
			Engine.Run(260);
			Assert.True(PerfScene.PanelShown());
			Press("gui");
			Assert.False(PerfScene.Active("racingSystem") || PerfScene.Active("Scorring") || PerfScene.PanelShown());
			Engine.Run(260);
			Assert.True(PerfScene.PanelShown());
			Assert.False(PerfScene.Active("racingSystem"));
			Engine.Run(260);
			Assert.True(PerfScene.Active("racingSystem") && PerfScene.Active("Scorring") && PerfScene.Active("JSInGameMenu"));
		}
	}
}
