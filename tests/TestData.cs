using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SISCom.Tests {
	/// <summary>
	/// One stand-in data folder for the whole run (SISControl caches what it reads from it)
	/// </summary>
	static class TestData {
		public static readonly string Folder;

		static TestData() {
			Folder = Path.Combine(Path.GetTempPath(), "siscom-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("SISCOM_STUBS", Folder);
		}

		/// <summary>
		/// Writes the catalog of an index: a header line of column names, then the rows
		/// </summary>
		public static void Catalog(string strIndex, params string[] lines) {
			File.WriteAllLines(Path.Combine(Folder, strIndex + ".tsv"), lines);
		}
	}
}
