/*
 * Checks the indexing controls and statistics against files in the shared test folder. It covers
 * the start pages, the state file written on pause and resume, and the notify log that update
 * calls append to. It also covers word counts over a tab-separated catalog and the stop-word list
 * read from a noise file. Each stats call fills four out values; the asserts rebuild them in a
 * different order, so the arrays must be read against their own lists.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Research.ASI.Adapt.Projects.SISCom;
using Xunit;

namespace SISCom.Tests {
	public class IndexerTests {
		static string Read(string strFile) {
			return File.ReadAllText(Path.Combine(TestData.Folder, strFile));
		}

		[Fact]
		public void ControlsTheGatherer() {
			TestData.Catalog("Gather", "Path\tDocTitle", "FILE:C:\\docs\\plan.doc\tPlan");
			// The start pages are the lines of startaddresses.txt, written once when the test data
			// is set up.
			Assert.Equal(new string[] { "MAIL://default", "FILE://C:/Documents" }, SISControl.StartPages);
			SISControl.PauseIndexing();
			Assert.Equal("Paused", Read("projectstate.txt"));
			SISControl.ResumeIndexing();
			Assert.Equal("Running", Read("projectstate.txt"));

			// The log is deleted first, so only the calls below appear in it, each line holding a
			// number and a URL separated by a tab.
			File.Delete(Path.Combine(TestData.Folder, "notify.log"));
			SISControl.ForceURLUpdate("FILE:C:\\docs\\a.doc");
			SISControl.TellGatherURLChanged("FILE:C:\\docs\\a.doc");
			((SISResult) TestData.Search("Gather", "plan")[0]).ForceGatherUpdate();
			// Carriage returns are stripped so the comparison holds whatever line ending the log
			// uses.
			Assert.Equal("1\tFILE:C:\\docs\\a.doc\n0\tFILE:C:\\docs\\a.doc\n2\tFILE:C:\\docs\\a.doc\n1\tFILE:C:\\docs\\plan.doc\n0\tFILE:C:\\docs\\plan.doc\n",
				Read("notify.log").Replace("\r", ""));
		}

		[Fact]
		public void QueryStatsCountTheWordInTheCatalog() {
			TestData.Catalog("Stats", "WorkID\tDocTitle\tCharacterization",
				"1\tBudget\tThe budget, the budget and the plan",
				"2\tPlan\tA plan without a budget",
				"3\tNotes\tNothing");
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			query.Index = "Stats";
			uint nMax, nMin, nTotal, nConfidence;
			Assert.True(query.QueryStats("budget", out nMax, out nMin, out nTotal, out nConfidence));
			// "budget" appears three times in row 1 (in the title and twice in Characterization)
			// and once in row 2. So 2 documents match, the fewest hits is 1 and the most is 3.
			Assert.Equal(new uint[] { 2, 1, 3, 100 }, new uint[] { nTotal, nMin, nMax, nConfidence });
			Assert.True(query.QueryStatsWithTripolish("SELECT Path FROM \"Stats\"..scope() WHERE Contains(All,'plan OR nothing')", out nMax, out nMin, out nTotal, out nConfidence));
			// "plan OR nothing" hits row 1 once, row 2 twice (title and text) and row 3 once,
			// giving 3 documents with min 1 and max 2.
			Assert.Equal(new uint[] { 3, 1, 2 }, new uint[] { nTotal, nMin, nMax });
			// Restricted to WorkID 2, only that row's single "budget" counts, so all three values
			// are 1.
			Assert.True(query.QueryStatsForDoc("budget", 2, out nMax, out nMin, out nTotal, out nConfidence));
			Assert.Equal(new uint[] { 1, 1, 1 }, new uint[] { nTotal, nMin, nMax });

			query = new SISQuery(SISQuery.QueryType.Exact);
			query.Index = "NoCatalog";
			// An index with no catalog file makes the stats call return false.
			Assert.False(query.QueryStats("budget", out nMax, out nMin, out nTotal, out nConfidence));
		}

		[Fact]
		public void StopWordsComeFromTheNoiseFiles() {
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			// _stopwords caches the list, so it is cleared by reflection before each read to force
			// a reload.
			FieldInfo cache = typeof(SISControl).GetField("_stopwords", BindingFlags.NonPublic | BindingFlags.Static);
			cache.SetValue(null, null);
			ArrayList words = new ArrayList(SISControl.PrivateStopWords);
			Assert.True(words.Contains("about") && words.Contains("your"));

			string strInstall = Path.Combine(TestData.Folder, "RSSearch");
			Directory.CreateDirectory(Path.Combine(strInstall, "data/config"));
			File.WriteAllLines(Path.Combine(strInstall, "data/config/noiseENU.txt"), new string[] { "alpha beta", "gamma" });
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\RSSearch");
			key.SetValue("InstallDirectory", strInstall);
			key.Close();
			cache.SetValue(null, null);
			Assert.Equal(new string[] { "alpha", "beta", "gamma" }, new ArrayList(SISControl.StopWords).ToArray());
		}
	}
}
