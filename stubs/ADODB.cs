// Stand-in for ADO (ADODB) with the search service's OLE DB provider RSSearch.CollatorDSO.1
// behind it. A connection opens for that provider only. A recordset runs the query plainly
// over the catalog of its index (see Catalog.cs): it returns the SELECT's columns in their
// order, for the rows in which some value holds a word quoted in the WHERE clause (every row
// when none is quoted), at most MaxRecords of them; True and False come back as bool, an
// empty value as DBNull.
// ORDER BY and restrictions are not evaluated.
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace ADODB {
	public enum CursorTypeEnum {
		adOpenStatic = 3
	}

	public enum LockTypeEnum {
		adLockReadOnly = 1
	}

	public interface Connection {
		void Open(string ConnectionString, string UserID, string Password, int Options);
		void Close();
	}

	public class ConnectionClass : Connection {
		internal bool _bOpen;

		/// <summary>
		/// UserID, Password and Options are ignored in this stub, unlike ADO, which passes them to
		/// the provider.
		/// </summary>
		public void Open(string ConnectionString, string UserID, string Password, int Options) {
			string strProvider = null;
			foreach (string strPart in ConnectionString.Split(';')) {
				int iEquals = strPart.IndexOf('=');
				if (iEquals != -1 && String.Compare(strPart.Substring(0, iEquals).Trim(), "provider", true) == 0) {
					strProvider = strPart.Substring(iEquals + 1).Trim();
				}
			}
			if (String.Compare(strProvider, "RSSearch.CollatorDSO.1", true) != 0) {
				throw new Exception("Provider cannot be found: " + strProvider);
			}
			_bOpen = true;
		}

		public void Close() {
			_bOpen = false;
		}
	}

	public interface Recordset {
		CursorTypeEnum CursorType { get; set; }
		int MaxRecords { get; set; }
		Fields Fields { get; }
		bool EOF { get; }
		void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options);
		void MoveNext();
		void Close();
	}

	public class RecordsetClass : Recordset {
		private CursorTypeEnum _cursortype;
		private int _nMaxRecords;
		internal string[] _rgNames;
		internal ArrayList _rows;
		internal int _iRow;

		public CursorTypeEnum CursorType {
			get {
				return _cursortype;
			}
			set {
				_cursortype = value;
			}
		}

		public int MaxRecords {
			get {
				return _nMaxRecords;
			}
			set {
				_nMaxRecords = value;
			}
		}

		public Fields Fields {
			get {
				return new Fields(this);
			}
		}

		public bool EOF {
			get {
				return _iRow >= _rows.Count;
			}
		}

		/// <summary>
		/// Cursor type, lock type and options are ignored in this stub, unlike ADO, which opens the
		/// recordset with the cursor and lock asked for.
		/// </summary>
		public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options) {
			ConnectionClass conn = ActiveConnection as ConnectionClass;
			if (conn == null || !conn._bOpen) {
				throw new Exception("The connection is not open.");
			}
			string strQuery = Source.ToString();
			Match m = Regex.Match(strQuery, "^\\s*SELECT\\s+(.*?)\\s+FROM\\s+\"([^\"]*)\"\\.\\.scope\\(\\)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (!m.Success) {
				throw new Exception("Syntax error in query: " + strQuery);
			}
			Catalog catalog = new Catalog(m.Groups[2].Value);
			ArrayList words = Catalog.QuotedWords(strQuery);

			_rgNames = m.Groups[1].Value.Split(',');
			int[] rgIndex = new int[_rgNames.Length];
			for (int i = 0; i < _rgNames.Length; i++) {
				_rgNames[i] = _rgNames[i].Trim();
				rgIndex[i] = catalog.ColumnIndex(_rgNames[i]);
			}
			_rows = new ArrayList();
			_iRow = 0;
			foreach (string[] row in catalog.Rows) {
				if (_nMaxRecords > 0 && _rows.Count == _nMaxRecords) {
					break;
				}
				if (words.Count > 0 && Catalog.Count(row, words) == 0) {
					continue;
				}
				object[] rgValues = new object[rgIndex.Length];
				for (int i = 0; i < rgIndex.Length; i++) {
					if (rgIndex[i] != -1 && rgIndex[i] < row.Length) {
						string strValue = row[rgIndex[i]];
						if (strValue == "True" || strValue == "False") {
							rgValues[i] = strValue == "True";
						}
						else if (strValue.Length == 0) {
							rgValues[i] = DBNull.Value;
						}
						else {
							rgValues[i] = strValue;
						}
					}
				}
				_rows.Add(rgValues);
			}
		}

		public void MoveNext() {
			_iRow++;
		}

		public void Close() {
			_rows = null;
		}
	}

	public class Fields {
		private RecordsetClass _rs;

		internal Fields(RecordsetClass rs) {
			_rs = rs;
		}

		public int Count {
			get {
				return _rs._rgNames.Length;
			}
		}

		public Field this[int Index] {
			get {
				return new Field(_rs, Index);
			}
		}
	}

	public class Field {
		private RecordsetClass _rs;
		private int _iField;

		internal Field(RecordsetClass rs, int iField) {
			_rs = rs;
			_iField = iField;
		}

		public string Name {
			get {
				return _rs._rgNames[_iField];
			}
		}

		public object Value {
			get {
				return ((object[]) _rs._rows[_rs._iRow])[_iField];
			}
		}
	}
}
