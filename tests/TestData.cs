using System;
using System.Collections;
using System.IO;
using Microsoft.Research.ASI.Adapt.Projects.SISCom;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SISCom.Tests {
	/// <summary>
	/// One stand-in data folder for the whole run (SISControl caches what it reads from it)
	/// </summary>
	static class TestData {
		public static readonly string Folder;

		static TestData() {
			// A fresh folder per run keeps files from earlier runs out of the index.
			Folder = Path.Combine(Path.GetTempPath(), "siscom-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			// The static constructor runs before any test reaches TestData, so SISCOM_STUBS
			// already points here when SISCOM first reads it.
			Environment.SetEnvironmentVariable("SISCOM_STUBS", Folder);
			File.WriteAllLines(Path.Combine(Folder, "startaddresses.txt"), new string[] { "MAIL://default", "FILE://C:/Documents" });
			Directory.CreateDirectory(Path.Combine(Folder, "mail/default/Mailbox"));
			File.WriteAllText(Path.Combine(Folder, "mail/default/Mailbox/UserName"), "Alice Archer");
		}

		/// <summary>
		/// Writes a message into a folder (levels joined by '\\') of the default profile's store
		/// Mailbox and gives its path as the index has it
		/// </summary>
		public static string Message(string strFolder, string strEID, params string[] lines) {
			// Index paths join levels with '\\' but disk paths use '/'. For example, "Inbox\\Old"
			// is written to Mailbox/Inbox/Old, while the returned path keeps "Inbox\\Old".
			string strDir = Path.Combine(Folder, "mail/default/Mailbox/" + strFolder.Replace('\\', '/'));
			Directory.CreateDirectory(strDir);
			File.WriteAllLines(Path.Combine(strDir, strEID), lines);
			return "MAIL://default/Mailbox/" + strFolder + "/" + strEID;
		}

		/// <summary>
		/// The results of a search of an index for any of the words
		/// </summary>
		public static ArrayList Search(string strIndex, params string[] words) {
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			query.Index = strIndex;
			foreach (string strWord in words) {
				// Terms are joined with Or across all columns, so a row matches if any one word
				// appears.
				query.AddTerm(SISQuery.ColumnType.All, strWord, SISQuery.QueryOperator.Or);
			}
			query.AddReturnColumn(SISQuery.ColumnType.DocFormat);
			query.AddReturnColumn(SISQuery.ColumnType.FileType);
			// Terms and return columns must all be added before BuildQuery, and BuildQuery must
			// run before DoQuery.
			query.BuildQuery();
			ArrayList results = new ArrayList();
			foreach (SISResult result in query.DoQuery()) {
				results.Add(result);
			}
			return results;
		}

		/// <summary>
		/// This is the disk path of a message written by Message, using the same '\\' to '/'
		/// mapping.
		/// </summary>
		public static string MessageFile(string strFolder, string strEID) {
			return Path.Combine(Folder, "mail/default/Mailbox/" + strFolder.Replace('\\', '/') + "/" + strEID);
		}

		/// <summary>
		/// Writes the catalog of an index: a header line of column names, then the rows
		/// </summary>
		public static void Catalog(string strIndex, params string[] lines) {
			// The catalog is rewritten whole on each call, so tests that reuse an index name
			// replace its rows.
			File.WriteAllLines(Path.Combine(Folder, strIndex + ".tsv"), lines);
		}
	}
}
