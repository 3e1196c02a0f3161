using System;
using System.Collections;
using ADODB;

namespace Microsoft.Research.ASI.Adapt.Projects.SISCom {
	/// <summary>
	/// SISResults holds the results of one query: one SISResult for each row of
	/// the recordset, and the mapping from column type to field index through
	/// which they read their values
	/// </summary>
	public class SISResults : IEnumerable {
		private Hashtable _htColTypeToIndex;
		private ArrayList _results;

		public SISResults(SISConnection connection, Recordset rs) {
			_htColTypeToIndex = new Hashtable();
			for (int i = 0; i < rs.Fields.Count; i++) {
				_htColTypeToIndex[SISQuery.ColumnTypeFromString(rs.Fields[i].Name)] = i;
			}

			_results = new ArrayList();
			while (!rs.EOF) {
				_results.Add(new SISResult(rs.Fields, this));
				rs.MoveNext();
			}
			rs.Close();
		}

		public Hashtable ColTypeToIndex {
			get {
				return _htColTypeToIndex;
			}
		}

		public ICollection Columns {
			get {
				return _htColTypeToIndex.Keys;
			}
		}

		public int Count {
			get {
				return _results.Count;
			}
		}

		public IEnumerator GetEnumerator() {
			return _results.GetEnumerator();
		}
	}
}
