/*
 * Tests tagging and deleting of files that are addressed by a "FILE:" path, either directly
 * through SISControl or through a result found by a catalog search. Each test first writes a real
 * file under the shared test folder, because the code works on the file on disk. Tagging a path
 * whose file doesn't exist returns false.
 */
using System;
using System.IO;
using Microsoft.Research.ASI.Adapt.Projects.SISCom;
using Xunit;

namespace SISCom.Tests {
	public class FileTests {
		/// <summary>
		/// Writes the file with fixed text so the tagging and trash calls have something on disk,
		/// and returns its full path without the FILE: prefix.
		/// </summary>
		static string NewFile(string strName) {
			string strFile = Path.Combine(TestData.Folder, strName);
			File.WriteAllText(strFile, "plan");
			return strFile;
		}

		static SISResult Find(string strFile) {
			// A one-row catalog whose title is Plan makes a search for "plan" return exactly this
			// file as its first result.
			TestData.Catalog("Files", "Path\tDocTitle\tFileExt", "FILE:" + strFile + "\tPlan\tdoc");
			return (SISResult) TestData.Search("Files", "plan")[0];
		}

		[Fact]
		public void TagsAFileThroughItsPath() {
			string strPath = "FILE:" + NewFile("tagged.doc");
			string strValue;
			Assert.True(SISControl.AddTagToFile(strPath, "Project", "Search", true));
			// With the last argument false, an existing value is kept and the tag still reads
			// Search afterwards; passing true replaces it, here with Index.
			Assert.True(SISControl.AddTagToFile(strPath, "Project", "Other", false));
			SISControl.GetTagFromFile(strPath, "Project", out strValue);
			Assert.Equal("Search", strValue);
			Assert.True(SISControl.AddTagToFile(strPath, "Project", "Index", true));
			SISControl.GetTagFromFile(strPath, "Project", out strValue);
			Assert.Equal("Index", strValue);
			Assert.False(SISControl.AddTagToFile("FILE:" + Path.Combine(TestData.Folder, "missing.doc"), "Project", "Search", true));
		}

		[Fact]
		public void TagsAFileResultOfASearch() {
			SISResult result = Find(NewFile("result.doc"));
			string strValue;
			Assert.True(result.AddTag("Project", "Search", true));
			Assert.True(result.GetActualTag("Project", out strValue));
			Assert.Equal("Search", strValue);
		}

		[Fact]
		public void DeletingAFileResultMovesItToTheTrash() {
			// Points the trash at the test folder, so the move lands under data/Trash there.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(TestData.Folder, "data"));
			string strFile = NewFile("deleted plan.doc");
			Find(strFile).DeleteOrMoveItemToWastkebasket();
			Assert.False(File.Exists(strFile));
			Assert.True(File.Exists(Path.Combine(TestData.Folder, "data/Trash/files/deleted plan.doc")));
			// The info file records the original path, with each space encoded as %20.
			Assert.Contains("Path=" + strFile.Replace(" ", "%20"), File.ReadAllLines(Path.Combine(TestData.Folder, "data/Trash/info/deleted plan.doc.trashinfo")));
		}
	}
}
