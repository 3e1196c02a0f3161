// Stand-in for the maker's managed helper library over the WinINet cache (SISCOMMapiLib).
using System;

namespace SISCOMMapiLib {
	public class WinINetCache {
		public static string FindURLFromTempInternetFile(string strPath) {
			throw new NotImplementedException();
		}
	}
}
