/*
 * Tests path-driving mode in the Desert level. StartPath stores the scene and path choice, loads
 * the level and plays the fly-by. PathScene helpers then drive the player car along a path's
 * waypoints at a sideways offset, or tests call setLineScore on a path directly. The tests cover
 * per-segment scores, facing blends, finishing once, keeping the best score, unlocking the next
 * path, straying off the path, the flame mesh and the editor preview.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PathTests : GameTest
	{
		/// <summary>The level with that path chosen, its fly-by played to the end.</summary>
		static void StartPath(string path)
		{
			PlayerPrefsWrapper.SetString("scene", "desert");
			PlayerPrefsWrapper.SetString("PathToLoad", path);
			Load("Desert");
			PathScene.FlyBy("StartPathMode");
		}

		static wayPointsPath Path(string name)
		{
			// Each path sits under PathGame, in a child named after it, as "<name> Path".
			return Host.Find("PathGame/" + name + "/" + name + " Path").GetComponent<wayPointsPath>();
		}

		static playerFollowPath Follower()
		{
			return Host.Find("PathGame/carPathScroringObj").GetComponent<playerFollowPath>();
		}

		static bool Locked(string path)
		{
			return Host.Find("pathsGrid/" + path + "/lock").GetComponent<UISprite>().enabled;
		}

		[Fact]
		public void DrivingAPathScoresItSavesTheBestUnlocksTheNextAndContinueStartsIt()
		{
			PlayerPrefsWrapper.SetString("scene", "desert");
			Load("path");
			Host.Click("Button(start)");
			Engine.Run(2);
			// Start places the car at the Curve spawn point and plays the fly-by.
			Assert.Equal(Host.Find("Curve/SpawnPoint").transform.position, PathScene.PlayerCar().transform.position);
			Assert.Equal("StartFlyBy", PathScene.Events("FlyBy", "CameraFlyBy"));
			Host.Find("MAIN").SendMessage("StartPathMode");
			Assert.True(Host.Find("MAIN").GetComponent<RelayGUIInput>().enableControls);

			string hud = null;
			// The callback records the HUD only at second 3, and ?? keeps that first capture.
			PathScene.DrivePath(0, 0.2f, 0f, second => hud = hud ?? (second == 3 ? Host.Text("HUD/currentScore") + " | " + Host.Text("HUD/currentTime") : null));
			Assert.Matches("^Current Score: [1-9][0-9]* \\| Current time: 3$", hud);
			// The best score is saved under the level name, the path name and "_Score".
			float best = PlayerPrefsWrapper.GetFloat("Desert_Curve Path_Score");
			Assert.True(best > 50);
			Assert.Equal("Final Score: " + best, Host.Text("HUD/finalScore"));
			Assert.True(PlayerProgress.IsUnlocked("Desert_Hill Path_Status"));
			Assert.Equal(best, Object.FindObjectOfType<ScoreManager>().levels[0].score);

			// enableNextPath switches the follower to the Hill path and moves the car to its spawn
			// point.
			Host.Find("MAIN").SendMessage("enableNextPath");
			Engine.Frame();
			Assert.Equal("Hill Path", Follower().path.name);
			Assert.Equal(Host.Find("Hill/SpawnPoint").transform.position, PathScene.PlayerCar().transform.position);
			Assert.Equal("StartFlyBy", PathScene.Events("FlyBy", "CameraFlyBy"));
			Assert.Equal("Animation Start, Reset", PathScene.Events("TargetBoard", "Explosion"));
		}

		[Fact]
		public void SelectionShowsLocksUntilAPathIsUnlockedAndSavesTheChoice()
		{
			StartPath("Loop");
			PathScene.DrivePath(2, 0f);
			// An empty PathToLoad makes the path scene show its selection grid again.
			PlayerPrefsWrapper.SetString("PathToLoad", string.Empty);
			Load("path");
			Assert.False(Locked("Curve"));
			Assert.True(Locked("Hill"));
			Host.Click("pathsGrid/Hill");
			Assert.Equal("Hill", PlayerPrefsWrapper.GetString("PathToLoad"));
		}

		[Fact]
		public void ABetterScoreReplacesTheBestAndAWorseOneDoesNot()
		{
			StartPath("Curve");
			// The second argument is the sideways offset: driving at 0 beats 1.2, and 1.4 scores
			// too low to replace the best.
			PathScene.DrivePath(0, 1.2f);
			float first = PlayerPrefsWrapper.GetFloat("Desert_Curve Path_Score");
			StartPath("Curve");
			Assert.Equal("Highest Score: " + first, Host.Text("HUD/highScore"));
			PathScene.DrivePath(0, 0f);
			float second = PlayerPrefsWrapper.GetFloat("Desert_Curve Path_Score");
			Assert.True(second > first);
			StartPath("Curve");
			PathScene.DrivePath(0, 1.4f);
			Assert.Equal(second, PlayerPrefsWrapper.GetFloat("Desert_Curve Path_Score"));
		}

		[Fact]
		public void SegmentScoresAreTheMidpointOfTheirExtremesAndThePathAveragesTheLeadingOnes()
		{
			StartPath("Curve");
			wayPointsPath wpp = Path("Curve");
			wpp.enableOrientation = false;
			wpp.setLineScore(0, 0.2f, Follower());
			wpp.setLineScore(0, 0.6f, Follower());
			wpp.setLineScore(1, 0.2f, Follower());
			wpp.setLineScore(3, 0.9f, Follower());
			// Segment 0 scored 0.2 and 0.6 keeps their midpoint of 0.4. Segment 2 was never scored
			// and reads -1.
			Assert.Equal(0.4f, wpp.getLineScore(0), 3);
			Assert.Equal(-1f, wpp.getLineScore(2));
			// 0.7 equals 1 less 0.3, the average of segments 0 and 1 (0.4 and 0.2), the scored run
			// before unscored segment 2; segment 3's 0.9 is left out.
			Assert.Equal(new Vector2(0.7f, 0.5f), wpp.score);
			Assert.Equal(new Vector2(0.7f, 2f), wpp.getPathScoreRange(0, 3));
		}

		[Fact]
		public void FacingMoreThan30DegreesOffTheSegmentIsBlendedIntoItsScore()
		{
			StartPath("Curve");
			wayPointsPath wpp = Path("Curve");
			Transform car = PathScene.PlayerCar().transform;
			car.rotation = Quaternion.Euler(0, 20, 0);
			wpp.setLineScore(0, 0.2f, Follower());
			car.rotation = Quaternion.LookRotation(PathScene.Waypoints[0][2] - PathScene.Waypoints[0][1]) * Quaternion.Euler(0, 90, 0);
			wpp.setLineScore(1, 0.2f, Follower());
			// Facing 20 degrees off stays under 30, so segment 0 keeps its 0.2.
			Assert.Equal(0.2f, wpp.getLineScore(0), 3);
			// Facing 90 degrees off blends into segment 1, raising 0.2 to 0.3.
			Assert.Equal(0.3f, wpp.getLineScore(1), 3);
		}

		[Fact]
		public void APathIsFinishedOnceWhenTheSegmentAfterTheOneScoredIsScoredAlready()
		{
			StartPath("Curve");
			wayPointsPath wpp = Path("Curve");
			wpp.setLineScore(3, 0f, Follower());
			wpp.setLineScore(1, 0f, Follower());
			Assert.Equal(string.Empty, Host.Text("HUD/finalScore"));
			// Scoring segment 0 while segment 1 is already scored finishes the path and unlocks
			// Hill.
			wpp.setLineScore(0, 0f, Follower());
			Assert.StartsWith("Final Score", Host.Text("HUD/finalScore"));
			Assert.True(PlayerProgress.IsUnlocked("Desert_Hill Path_Status"));
			Host.Find("HUD/finalScore").GetComponent<UILabel>().text = string.Empty;
			// Segment 3 was scored first, but scoring 2 now does not finish the path a second
			// time.
			wpp.setLineScore(2, 0f, Follower());
			Assert.Equal(string.Empty, Host.Text("HUD/finalScore"));
		}

		[Fact]
		public void DistanceScoresRiseFromTheMinWidthAndStrayingPastTheFailDistanceStartsAgain()
		{
			StartPath("Hill");
			Vector3[] hill = PathScene.Waypoints[1];
			Transform car = PathScene.PlayerCar().transform;
			// Starting 1.6 to the side of the first waypoint leaves the car outside the path.
			PathScene.Drive(car, new[] { hill[0] + new Vector3(1.6f, 0, 0), hill[0] + new Vector3(1.6f, 0, 1) });
			Assert.False(Follower().isInsidePath);
			PathScene.Drive(car, new[] { hill[0], hill[1], hill[2] }, 0.4f);
			PathScene.Drive(car, new[] { hill[2], hill[3] }, 1f);
			Assert.True(Follower().isInsidePath);
			// An offset of 0.4 scores 0 and an offset of 1 scores 0.5.
			Assert.Equal(0f, Path("Hill").getLineScore(0), 3);
			Assert.Equal(0.5f, Path("Hill").getLineScore(2), 2);

			// At an offset of 2.5, past the fail distance, the follower resets to place 0, scores
			// are cleared to -1, and the HUD and start marker send the car back.
			PathScene.Drive(car, new[] { hill[3], hill[4] }, 2.5f);
			Assert.False(Follower().isInsidePath);
			Assert.Equal(0, Follower().currentPlace);
			Assert.Equal(-1f, Path("Hill").getLineScore(0));
			Assert.Equal("GET BACK TO START", Host.Text("HUD/insidePath"));
			Assert.True(Host.Find("Hill/StartMarker").activeInHierarchy);

			PathScene.Drive(car, new[] { hill[0], hill[1] });
			// Driving back from the start puts the car inside again and clears the message.
			Assert.True(Follower().isInsidePath);
			Assert.Equal(string.Empty, Host.Text("HUD/insidePath"));
		}

		[Fact]
		public void TheFlameCoversEveryScoredSegment()
		{
			StartPath("Curve");
			PathScene.DrivePath(0, 0f);
			Mesh flame = Path("Curve").GetComponent<MeshFilter>().mesh;
			// Four segments of 12 vertices each, and no vertex left at the origin.
			Assert.Equal(4 * 12, flame.vertices.Length);
			Assert.DoesNotContain(Vector3.zero, flame.vertices);
		}

		[Fact]
		public void TheEditorPreviewDrawsTheWholeFlameOnAPathAwayFromTheOrigin()
		{
			Application.LoadLevel("Desert");
			Transform path = Path("Curve").transform;
			// An empty mesh for the gizmo pass to fill.
			path.gameObject.AddComponent<MeshFilter>().mesh = new Mesh();
			path.position = new Vector3(0, 0, 5);
			path.SendMessage("OnDrawGizmos");
			Vector3[] flame = path.GetComponent<MeshFilter>().mesh.vertices;
			Assert.Equal(4 * 12, flame.Length);
			// The vertices are in the path's local space, so the path moved to z = 5 still matches
			// its first child's local position.
			Assert.Equal(path.GetChild(0).localPosition, flame[2]);
		}

		[Fact]
		public void AStoredPathThisLevelLacksKeepsThePathTheLevelSet()
		{
			// Desert has no Canyon path. The test sets the Hill path and spawn point before any
			// frame runs, and that choice stays in place.
			PlayerPrefsWrapper.SetString("PathToLoad", "Canyon");
			Application.LoadLevel("Desert");
			Follower().path = Path("Hill").gameObject;
			Host.Find("MAIN").GetComponent<InitializeSystem>().spawnPosition = Host.Find("Hill/SpawnPoint").transform;
			Engine.Run(2);
			Assert.Equal("Hill Path", Follower().path.name);
			// With no score saved for Hill, the best score reads 0.
			Assert.Equal("Highest Score: 0", Host.Text("HUD/highScore"));
		}
	}
}
