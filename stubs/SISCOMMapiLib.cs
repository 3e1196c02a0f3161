// Stand-in for the maker's managed helper library over the WinINet cache (SISCOMMapiLib):
// the cache is the list <SISCOM_STUBS>/urlcache.tsv, one cached file a line: its path, a
// tab, and the URL of the page that it holds.
using System;
using System.IO;

namespace SISCOMMapiLib {
	public class WinINetCache {
		/// <summary>
		/// The URL of the page that a temporary internet file holds, or null when the cache lacks it
		/// </summary>
		public static string FindURLFromTempInternetFile(string strPath) {
			string strCache = Path.Combine(Catalog.Folder, "urlcache.tsv");
			if (String.Compare(strPath, 0, "FILE:", 0, 5, true) == 0) {
				strPath = strPath.Substring(5);
			}
			if (File.Exists(strCache)) {
				foreach (string strLine in File.ReadAllLines(strCache)) {
					string[] rgParts = strLine.Split('\t');
					if (rgParts.Length == 2 && String.Compare(rgParts[0], strPath, true) == 0) {
						return rgParts[1];
					}
				}
			}
			return null;
		}
	}
}
