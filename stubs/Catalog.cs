// Stand-in data of the search service: the catalog of an index, read from
// <SISCOM_STUBS>/<index>.tsv, whose first line holds the column names as the engine
// names them and each further line one document. Shared by the ADODB stand-in and the
// query statistics of the SISComMAPI stand-in.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

internal class Catalog {
	public string[] Columns;
	public ArrayList Rows;

	/// <summary>
	/// The stand-ins' data folder, named by the SISCOM_STUBS setting
	/// </summary>
	public static string Folder {
		get {
			string strFolder = Environment.GetEnvironmentVariable("SISCOM_STUBS");
			return strFolder != null ? strFolder : ".";
		}
	}

	public Catalog(string strIndex) {
		StreamReader reader = new StreamReader(Path.Combine(Folder, strIndex + ".tsv"));
		try {
			Columns = reader.ReadLine().Split('\t');
			Rows = new ArrayList();
			string strLine;
			while ((strLine = reader.ReadLine()) != null) {
				if (strLine.Length > 0) {
					Rows.Add(strLine.Split('\t'));
				}
			}
		}
		finally {
			reader.Close();
		}
	}

	public int ColumnIndex(string strName) {
		for (int i = 0; i < Columns.Length; i++) {
			if (String.Compare(Columns[i], strName, true) == 0) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The words quoted in the WHERE clause of a query, upper-cased: inside a quoted
	/// phrase such as '"a" NEAR "b"' or 'ISABOUT ("a" WEIGHT (0.5))' only its own quoted
	/// words, else every word but the operators.
	/// </summary>
	public static ArrayList QuotedWords(string strQuery) {
		ArrayList words = new ArrayList();
		string strUpper = strQuery.ToUpper();
		int iWhere = strUpper.IndexOf(" WHERE ");
		if (iWhere == -1) {
			return words;
		}
		int iOrder = strUpper.IndexOf(" ORDER BY ", iWhere);
		string strWhere = iOrder == -1 ? strUpper.Substring(iWhere) : strUpper.Substring(iWhere, iOrder - iWhere);
		foreach (Match m in Regex.Matches(strWhere, "'([^']*)'")) {
			string strText = m.Groups[1].Value;
			if (strText.IndexOf('"') != -1) {
				foreach (Match mPhrase in Regex.Matches(strText, "\"([^\"]*)\"")) {
					words.AddRange(Words(mPhrase.Groups[1].Value));
				}
			}
			else {
				foreach (string strWord in Words(strText)) {
					if (strWord != "AND" && strWord != "OR" && strWord != "NOT" && strWord != "NEAR") {
						words.Add(strWord);
					}
				}
			}
		}
		return words;
	}

	/// <summary>
	/// The words of a text, upper-cased
	/// </summary>
	public static ArrayList Words(string strText) {
		ArrayList words = new ArrayList();
		foreach (string strWord in Regex.Split(strText.ToUpper(), "\\W+")) {
			if (strWord.Length > 0) {
				words.Add(strWord);
			}
		}
		return words;
	}

	/// <summary>
	/// How many times the words occur in the values of a row
	/// </summary>
	public static int Count(string[] row, ArrayList words) {
		int n = 0;
		foreach (string strValue in row) {
			foreach (string strWord in Words(strValue)) {
				if (words.Contains(strWord)) {
					n++;
				}
			}
		}
		return n;
	}
}
