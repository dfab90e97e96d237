/*
 * Checks that logged errors reach the backend as numbered JSON report files in its crashlogs
 * folder. It also checks that a report the server cannot receive is kept and then sent on the next
 * start. The constructor empties that folder so each test counts files from zero, and Report reads
 * one file back by its number.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Example;
using Xunit;

namespace Game.Tests
{
	[Collection("backend")]
	public class CrashReportTests : GameTest
	{
		/// <summary>
		/// Folder under the backend data path where each received report lands as its own numbered
		/// JSON file.
		/// </summary>
		readonly string reports;

		public CrashReportTests(Backend backend)
		{
			reports = Path.Combine(backend.data, "crashlogs");
			foreach (string f in Directory.GetFiles(reports))
				File.Delete(f);
		}

		JsonElement Report(int n)
		{
			// n counts from 1, so the first report posted is read back as 1.json.
			return JsonDocument.Parse(File.ReadAllText(Path.Combine(reports, n + ".json"))).RootElement;
		}

		[Fact]
		public void AnErrorIsPostedWithItsFieldsAndARepeatAgainAtItsFifthRepeat()
		{
			CrashScene.Start();
			for (int i = 0; i < 6; i++)
			{
				CrashScene.TypedKeyError();
				// The first error makes one file and repeats two to five add none. The sixth call
				// (i = 5) posts the repeat report, so the count reads 1 five times and then 2.
				Assert.Equal(i < 5 ? 1 : 2, Directory.GetFiles(reports).Length);
			}
			JsonElement report = Report(1);
			Assert.Equal("Driving Game", report.GetProperty("application").GetString());
			Assert.Equal("1.0", report.GetProperty("version").GetString());
			Assert.Equal("title", report.GetProperty("scene").GetString());
			Assert.Equal("Error", report.GetProperty("type").GetString());
			Assert.Equal("Profile : incorrect typed key Money", report.GetProperty("condition").GetString());
			Assert.Contains("DataChunk.Set", report.GetProperty("stacktrace").GetString());
			Assert.Equal("0", report.GetProperty("count").GetString());
			Assert.Equal("LinuxPlayer", report.GetProperty("platform").GetString());
			// The repeat report carries count 5, against 0 on the first report.
			Assert.Equal("5", Report(2).GetProperty("count").GetString());
			// Index 6 of the single kept entry reads "True" here; the next test sees "False" in
			// the same field while the server is unreachable.
			Assert.Equal(new[] { "True" }, CrashScene.Kept().Select(e => e[6]));
		}

		[Fact]
		public void AReportTheServerDidNotGetIsKeptAndSentAtTheNextStart()
		{
			CrashScene.Start();
			// Pointing the common profile's ServerUrl at an unreachable address makes the post
			// fail, so no file appears and the entry stays kept.
			PlayerPrefsWrapper.SetStringToProfile(PlayerPrefsWrapper.CommonProfile, "ServerUrl", CrashScene.Unreachable());
			CrashScene.PairError();
			Assert.Empty(Directory.GetFiles(reports));
			Assert.Equal("False", CrashScene.Kept().Single()[6]);

			// After a restart the kept report is posted, so it shows up as 1.json and its index 6
			// turns to "True".
			Program.Start();
			CrashScene.Start();
			Assert.Equal("Profile : pair key is not correct : data is Money", Report(1).GetProperty("condition").GetString());
			Assert.Equal("True", CrashScene.Kept().Single()[6]);
		}
	}
}
