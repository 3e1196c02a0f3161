/*
 * Builds a SQL-like search statement for the CollatorDSO provider and runs it through an ADODB
 * Recordset. Callers first add return columns, search terms, is-about terms, restrictions and
 * nested groups. BuildQuery then walks the term list and the restriction list in insertion order
 * and writes SELECT ... FROM "index"..scope() WHERE ... ORDER BY into _strTripolish. The Tripolish
 * setter can supply that text directly instead. DoQuery needs _strTripolish to be set first, so
 * BuildQuery or the setter must run before it. The three statistics methods share one helper
 * object, which is created on first use and bound to whatever Index holds at that moment.
 */
using System;
using System.Collections;
using System.Text;
using SISComMAPI;
using ADODB;

namespace Microsoft.Research.ASI.Adapt.Projects.SISCom 
{
	/// <summary>
	/// Summary description for SISQuery.
	/// </summary>
	public class SISQuery
	{
		/// <summary>
		/// The type of a column in the query
		/// </summary>
		public enum ColumnType
		{
            // THIS MUST STAY IN THIS ORDER - matches up to _rgstrColumnNames array.
            Unknown=-1,
			/// <summary>
			/// Each value from All to ConversationID is used directly as an index into
			/// _rgstrColumnNames, so All is "All" at 0 and MsgRead is "IsRead" at 4; Unknown has no
			/// entry.
			/// </summary>
			All=0,
			PrettyPath,
			DocFormat,
			HasAttach,
			MsgRead,
			Characterization,
			DocTitle,
			UserDate,
			DocAuthor,
			Path,
			Size,
			Rank,
			FileType,
			DisplayTo,
			DisplayCC,
			WriteDate,
			Condensed,
			WorkID,
			PerceivedType,
			DocTitlePrefix,
			SISTag,
			SISTag2,
			SISDate,
			SISDate2,
			SISInt,
			SISInt2,
			HitCount,
			People,
			FlagStatus,
			GatherTimeModified,
			MusicGenre,
			Store,
			FileName,
            DocSubject,
			Icon,
            ConversationID,
			/// <summary>
			/// LastCol is 36, the length of _rgstrColumnNames, and has no name of its own.
			/// </summary>
			LastCol,
        };

		/// <summary>
		/// The query operation type
		/// </summary>
		public enum QueryOperator
		{
			/// <summary>
			/// StringFromOp writes these as "AND ", "OR ", "AND NOT " and "NEAR "; a Not on the
			/// first term of a query or group becomes a bare "NOT ".
			/// </summary>
			And=0,
			Or,
			Not,
			Near,
		};

		/// <summary>
		/// In BuildQuery, Exact emits Contains and merges adjacent terms, Fuzzy emits one Freetext
		/// per term, and PureFuzzy sorts terms by column and emits one FreeText per column run.
		/// </summary>
		public enum QueryType
		{
			Exact=0,	// every word must match exactly
			Fuzzy,		// use innoflection, and substring matching
			PureFuzzy,	// just use freetext() matching
		};

		/// <summary>
		/// The type of term in the query
		/// </summary>
		private enum TermType
		{
			/// <summary>
			/// None is only assigned to BuildQuery's lookahead term when the current term is the
			/// last; IsAbout terms go only to _terms and Restriction terms only to _restrictions.
			/// </summary>
			None=0,		// i.e. a sentinel at the end of the terms list
			SearchTerm,	// a search term
			BeginGroup,	// a begin group
			EndGroup,	// an end group
			IsAbout,	// an "is about" (fuzzy) term
			Restriction
		}

		/// <summary>
		/// The query restriction
		/// </summary>
		public enum RestrictionOperator
		{
			/// <summary>
			/// BuildQuery maps these to =, &gt;, &lt;, &gt;=, &lt;= and !=.
			/// </summary>
			Equals=0,
			GreaterThan,
			LessThan,
			GreaterThanOrEqual,
			LessThanOrEqual,
			NotEqual
		}
	

		/// <summary>
		/// Information about one term in a query
		/// </summary>
		private struct Term
		{
			/// <summary>
			/// Which fields matter depends on termtype: weight for IsAbout, coercion for EndGroup
			/// (-1 means none), querytype for BeginGroup, rop for Restriction; reading one back
			/// from an ArrayList yields a copy of the boxed struct.
			/// </summary>
			public SISQuery.TermType termtype;
			public SISQuery.ColumnType columntype;
			public string strSearch;
			public float weight;	
			public int coercion;	
			public SISQuery.QueryOperator op;
			public SISQuery.QueryType querytype;
			public SISQuery.RestrictionOperator rop;
		};

		private static readonly string[] _rgstrColumnNames = 
		{
			"All",
			"DisplayFolder",
			"DOCFormat",
			"HasAttach",
			"IsRead",
			"Characterization",
			"DocTitle",
			"PrimaryDate",
			"DocAuthor",
			"Path",
			"Size",
            "Rank",
			"FileExt",
			"ToName",
			"CCName",
			"Write",
			"Condensed",
			"WorkID",
			"PerceivedType",
            "DocTitlePrefix",
			"SISTag",
            "SISTag2",
            "SISDate",
            "SISDate2",
            "SISInt",
            "SISInt2",
            "HitCount",
            "People",
            "FlagStatus",
            "GatherTimeModified",
            "MusicGenre",
            "Store",
            "Filename",
            "DocSubject",
			"Icon",
            "ConversationID"
		};

		/// <summary>
		/// Given a type - return a string
		/// </summary>
		public static string	ColumnNameFromType(SISQuery.ColumnType col)
		{
            // Unknown yields null; any other value is used as an array index, so LastCol or an
            // undefined value throws IndexOutOfRangeException.
            if (col==ColumnType.Unknown)
                return null;
            return _rgstrColumnNames[(int)col];
		}

		/// <summary>
		/// Given a string return the type
		/// </summary>
		public static SISQuery.ColumnType	ColumnTypeFromString(string str)
		{
			// Matching is case-insensitive against the index column names, not the enum names:
			// "isread" gives MsgRead (4), while "MsgRead" gives Unknown.
			SISQuery.ColumnType colres=SISQuery.ColumnType.Unknown;

			for(int i=0;i<_rgstrColumnNames.Length;i++)
			{
                if (0 == CaseInsensitiveComparer.Default.Compare( _rgstrColumnNames[i],str))
                {
					colres=(SISQuery.ColumnType)i;
				}
			}
			return colres;
		}

        /// <summary>
        /// Used in the FROM clause of BuildQuery and passed to the statistics helper when it is
        /// created.
        /// </summary>
        string _strIndex = "MyIndex";
		public string App
		{
			get
			{
				return _strApp;
			}
			set
			{
				_strApp=value;
			}
		}
		/// <summary>
		/// Inserted unescaped into the Application property of ConnectionString.
		/// </summary>
		string _strApp = "RSApp";

		public string Index
		{
			get
			{
				return _strIndex;
			}
			set
			{
				_strIndex=value;
			}
		}

		/// <summary>
		/// Querytype has no setter, so the mode chosen here holds for the object's lifetime.
		/// </summary>
		public SISQuery(QueryType querytype)
		{
			Reset();

			_querytype = querytype;
		}
		
		/// <summary>
		/// Leaves _bSortAscending false, so the default order is UserDate (PrimaryDate) descending;
		/// the statistics helper is not touched.
		/// </summary>
		void Reset()
		{
			_bDynamicQuery = true;
			_strTripolish = null;
			_returncolumns = new ArrayList();
			_terms=new ArrayList();
			_restrictions = new ArrayList();
			_secondarySortColumns = new Hashtable();
			_nLevel = 0;
			_sortcolumn=ColumnType.UserDate;
		}

        /// <summary>
        /// Outputs are zeroed before the call; any exception from the helper call is reported as
        /// false, but failures while creating the helper propagate.
        /// </summary>
        public bool QueryStatsWithTripolish(string strQuery, out uint nMax, out uint nMin, out uint nTotal, out uint nConfidence)
        {
            if (_querystats == null)
            {
                _querystats = new CQueryStatsHelperClass();
                _querystats.Initialize();
                _querystats.SetIndex(_strIndex);
            }
            
            nMax = nMin = nTotal = nConfidence = 0;

            try
            {
                _querystats.QueryStatsWithString(strQuery, out nMin, out nMax, out nTotal, out nConfidence);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same lazy helper and error handling as QueryStatsWithTripolish, for a single word.
        /// </summary>
        public bool QueryStats(string strWord, out uint nMax, out uint nMin, out uint nTotal, out uint nConfidence)
        {
            if (_querystats == null)
            {
                _querystats = new CQueryStatsHelperClass();
                _querystats.Initialize();
                _querystats.SetIndex(_strIndex);
            }

            nMax = nMin = nTotal = nConfidence = 0;

            try
            {
                _querystats.QueryStats(strWord, out nMin, out nMax, out nTotal, out nConfidence);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same pattern, with the statistics limited to the document numbered docID.
        /// </summary>
        public bool QueryStatsForDoc(string strWord, uint docID, out uint nMax, out uint nMin, out uint nTotal, out uint nConfidence)
        {
            if (_querystats == null)
            {
                _querystats = new CQueryStatsHelperClass();
                _querystats.Initialize();
                _querystats.SetIndex(_strIndex);
            }

            nMax = nMin = nTotal = nConfidence = 0;

            try
            {
                _querystats.QueryStatsForDoc(strWord, docID, out nMin, out nMax, out nTotal, out nConfidence);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
         
	    /// <summary>
	    /// False by default, which produces DESC in the ORDER BY.
	    /// </summary>
	    public bool SortAscending
	    {
		    get
		    {
			    return _bSortAscending;
		    }
		    set
		    {
			    _bSortAscending=value;
		    }
	    }

	    /// <summary>
	    /// Because setting this clears the secondary columns, set SortColumn before any
	    /// AddSortColumn call.
	    /// </summary>
	    public ColumnType SortColumn
	    {
		    get
		    {
			    return _sortcolumn;
		    }
		    set
		    {
			    _sortcolumn=value;
                // also when we set the first sorting column reset the 
                // secondary.
                _secondarySortColumns.Clear();
		    }
	    }

	    /// <summary>
	    /// While no text has been assigned and BuildQuery has not run, the getter returns a
	    /// placeholder message rather than null; DoQuery checks the field, not this property.
	    /// </summary>
	    public string Tripolish
	    {
		    get
		    {
			    if(_bDynamicQuery)
			    {
				    if(_strTripolish==null)
					    return "Not yet computed.";
				    else
					    return _strTripolish;
			    }
			    else
			    {
				    return _strTripolish;
			    }
		    }
		    set
		    {
				_bDynamicQuery = false;
			    _strTripolish = value;
		    }
	    }

	    /// <summary>
	    /// -1 tells DoQuery(int) not to set MaxRecords.
	    /// </summary>
	    public SISResults DoQuery()
	    {
            return DoQuery(-1);
	    }

		/// <summary>
		/// For example, the default App yields EXTENDED PROPERTIES="Application=RSApp".
		/// </summary>
		public string ConnectionString
		{
			get
			{
                return "provider=RSSearch.CollatorDSO.1;EXTENDED PROPERTIES=\"Application=" + _strApp + "\"";
			}
		}

        public SISConnection ConnectForQuery()
        {
            return new SISConnection(ConnectionString);
        }

        /// <summary>
        /// Opens a new SISConnection on every call; the connection is handed to the SISResults
        /// returned.
        /// </summary>
        public SISResults DoQuery(int nResults)
        {
	        // Connect to app "RSApp" because we're going to do some searches
	        SISConnection conn = ConnectForQuery();
  
	        // Do the query
            return DoQuery(conn, nResults);
        }

        /// <summary>
        /// Runs _strTripolish as the Recordset source on a static, read-only cursor and wraps the
        /// open recordset and connection in SISResults.
        /// </summary>
        public SISResults DoQuery(SISConnection connect, int nResults)
        {            
            SISResults results = null;
            if (_strTripolish == null)
                throw new Exception("Haven't got a query string");
            Recordset rs = null;
		    
            try 
		    {
                rs = new RecordsetClass();
			    rs.CursorType = CursorTypeEnum.adOpenStatic;
                // Only -1 skips the cap; any other value, including 0, is passed to ADO's
                // MaxRecords.
                if (nResults != -1)
                {
                    rs.MaxRecords = nResults;
                }
                rs.Open(_strTripolish, connect.Connection, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockReadOnly, 0);
                results = new SISResults(connect,rs);
		    }
		    catch(Exception e) 
		    {
                // The recordset is closed before rethrowing, and errors from Close are ignored so
                // the original error is reported.
                try
                {
                    if (rs != null)
                    {
                        rs.Close();
                        rs = null;
                    }
                }
                catch
                {
                }
		        // A thread abort is passed on unchanged; every other error is rethrown with the
		        // query text appended.
		        if (e is System.Threading.ThreadAbortException)
		            throw e;
		        // There was an error with the query, some messages
				throw new Exception("Error with in query or with MSSearch\r\n"+e.ToString()+"\r\n"+_strTripolish);
		    }

            return results;
        }

		/// <summary>
		/// The query type (right or fuzzy)
		/// </summary>
		public SISQuery.QueryType Querytype
		{
			get
			{
				return _querytype;
			}
		}

		/// <summary>
		/// Duplicates are ignored and insertion order is the SELECT order; Icon is dropped, and All
		/// is rejected because "All" is not a returnable column.
		/// </summary>
		public void AddReturnColumn(SISQuery.ColumnType coltype)
		{
			if(coltype==ColumnType.All)
				throw new Exception("Can't return 'All' column.");
            if (coltype == ColumnType.Icon)
                return; // we get this one for free with the bodyicon stuff.
            if (!_returncolumns.Contains(coltype))
            {
                _returncolumns.Add(coltype);
            }
		}

		/// <summary>
		/// Add an is About term to this query.
		/// </summary>
		/// <param name="strSearch">The term</param>
		public void AddIsAbout(string strSearch, float weight, SISQuery.QueryOperator op)
		{
			// A string that is null, empty or a lone double-quote is rejected; single quotes are
			// doubled so the text stays inside the quoted literal, e.g. O'Brien becomes O''Brien.
			if(strSearch==null || strSearch.Length==0 || strSearch=="\"")
				throw new Exception("Must have a valid search string for term.");
			Term tt;
			tt = new Term();
			tt.termtype=SISQuery.TermType.IsAbout;
			tt.weight=weight;
			tt.op=op;
			tt.strSearch=strSearch.Replace("'","''");
			_terms.Add(tt);
		}

		/// <summary>
		/// Add a term to this query.
		/// </summary>
		public void AddTerm(SISQuery.ColumnType coltype, string strSearch, SISQuery.QueryOperator op)
		{
			// Same validation and quote doubling as AddIsAbout; the operator joins this term to
			// the previous one in its group.
			if(strSearch==null || strSearch.Length==0 || strSearch=="\"")
				throw new Exception("Must have a valid search string for term.");
			Term tt;
			tt = new Term();
			tt.termtype=SISQuery.TermType.SearchTerm;
			tt.columntype=coltype;
			tt.strSearch=strSearch.Replace("'","''");
			tt.op=op;
			_terms.Add(tt);
		}

		/// <summary>
		/// The restriction text is not escaped and is written right after the comparison, so the
		/// caller supplies any quoting, e.g. "1000" gives (Size&gt;1000).
		/// </summary>
		public void AddRestriction(SISQuery.ColumnType coltype, string strRestriction, SISQuery.QueryOperator op, SISQuery.RestrictionOperator rop)
		{
			if(strRestriction==null || strRestriction.Length==0 || strRestriction=="\"")
				throw new Exception("Must have valid string for restriction");
			if(coltype==ColumnType.All)
				throw new Exception("Must use a column when creating a restriction");
			Term tr;
			tr = new Term();
			tr.termtype=SISQuery.TermType.Restriction;
			tr.columntype=coltype;
			tr.strSearch=strRestriction;
			tr.op=op;
			tr.rop=rop;
			_restrictions.Add(tr);
		}

		/// <summary>
		/// Begin a query sub group
		/// </summary>
		public void BeginGroup(SISQuery.QueryOperator op, bool fRestriction)
		{
			BeginGroup(op, _querytype, fRestriction);
		}

		/// <summary>
		/// _nLevel is shared by both lists, so BuildQuery only checks that all groups combined are
		/// closed, not each list separately.
		/// </summary>
		public void BeginGroup(SISQuery.QueryOperator op, SISQuery.QueryType querytype, bool fRestriction)
		{
			Term tb;
			tb = new Term();
			tb.termtype=SISQuery.TermType.BeginGroup;
			tb.op = op;
			tb.querytype = querytype;
			if(!fRestriction)
				_terms.Add(tb);
			else
				_restrictions.Add(tb);
			_nLevel++;
		}

		/// <summary>
		/// End a sub query group
		/// </summary>
		public void EndGroup(bool fRestriction)
		{
			EndGroup(-1,fRestriction);
		}

		/// <summary>
		/// Throws when no group is open; coercion is only written for groups in the terms list, and
		/// -1 means no Rank by clause.
		/// </summary>
		public void EndGroup(int coercion, bool fRestriction)
		{
			if(_nLevel==0)
				throw new Exception("Already at level 0 for groups!");
			Term te;
			te = new Term();
			te.termtype = SISQuery.TermType.EndGroup;
			te.coercion = coercion;
			if(!fRestriction)
				_terms.Add(te);
			else
				_restrictions.Add(te);
			_nLevel--;
		}

		/// <summary>
		/// Returns null for a value outside the four operators, which AppendFormat writes as an
		/// empty string.
		/// </summary>
		private string StringFromOp(SISQuery.QueryOperator op)
		{
			string strRes=null;
			switch(op)
			{
				case QueryOperator.And:
					strRes="AND ";
					break;
				case QueryOperator.Or:
					strRes="OR ";
					break;
				case QueryOperator.Not:
					strRes="AND NOT ";
					break;
				case QueryOperator.Near:
					strRes="NEAR ";
					break;
				default:
					break;
			}
			return strRes;
		}

        /// <summary>
        /// Orders terms by column name ignoring case; ArrayList.Sort is not stable, so terms in the
        /// same column may change relative order.
        /// </summary>
        private class SortByColumn : IComparer
        {
            public int Compare(object x, object y)
            {
                Term txx = (Term)x;
                Term tyy = (Term)y;
                return String.Compare(ColumnNameFromType(txx.columntype), 
                    ColumnNameFromType(tyy.columntype),
                    true /* ignore case */ );
            }
        }

        /// <summary>
        /// Add any number of columns to do a secondary sort.  Remembers the
        /// primary column and will not use it for the secondary sort.  Though
        /// that would be a dumb thing to try to do anyway, ne?
        /// </summary>
        public void AddSortColumn(ColumnType ct, bool ascending)
        {
            // Icon is ignored, and Hashtable.Add throws on a column already added; Hashtable key
            // order is not insertion order, so the ORDER BY may list secondary columns in any
            // order.
            if (ct != SISQuery.ColumnType.Icon)
            {
                _secondarySortColumns.Add(ct, ascending);
            }
        }

        /// <summary>
        /// Have to take into account PureFuzzy implicit groupings.  Call this
        /// then continue on.
        /// </summary>
        public void AddPureFuzzyGroup(StringBuilder sb, ref int iTerm)
        {
            // Starting at iTerm, opens FreeText(col,' whenever the column changes, joins columns
            // with AND and appends each word with a space, ignoring operators. For example,
            // DocTitle a, DocTitle b, Path c gives FreeText(DocTitle,' a b') AND FreeText(Path,'
            // c'). IsAbout and BeginGroup terms are skipped.
            ColumnType ct = ColumnType.Unknown;
            bool bEndCurlStmt = false;
            while (iTerm < _terms.Count)
            {
                Term tx = (Term)_terms[iTerm];

                if (tx.termtype == SISQuery.TermType.SearchTerm && tx.columntype != ct)
                {
                    if (bEndCurlStmt)
                    {
                        sb.AppendFormat("') AND ");
                        bEndCurlStmt = false;
                    }
                    ct = tx.columntype;
                    sb.AppendFormat("FreeText({0},'", ColumnNameFromType(ct));
                    bEndCurlStmt = true;
                }
               
                if (tx.termtype == SISQuery.TermType.SearchTerm)
                {
                    sb.AppendFormat(" {0}", tx.strSearch);
                }
                else if (tx.termtype == SISQuery.TermType.EndGroup)
                {
                    // An EndGroup closes the open literal and the group's parenthesis and stops
                    // with iTerm still on it, so the caller's loop increment moves past it.
                    if (bEndCurlStmt)
                    {
                        sb.AppendFormat("') ");
                        bEndCurlStmt = false;
                    }
                    sb.AppendFormat(") ");
                    if (tx.coercion != -1)
                    {
                        sb.AppendFormat(" Rank by COERCION(Absolute, {0})", tx.coercion.ToString());
                    }
                    break;
                }
                iTerm++;
            }
            // Closes the literal when the list ends without an EndGroup, as in the top-level
            // PureFuzzy case.
            if (bEndCurlStmt)
            {
                sb.AppendFormat("') ");
                bEndCurlStmt = false;
            }
        }

		public void BuildQuery()
		{
			Term nextTerm=new Term();
			StringBuilder sb=new StringBuilder();

			// Throws when both lists are empty or a group is still open; a finished query always
			// has at least one term or restriction.
			if(_terms.Count==0 && _restrictions.Count==0)
				throw new Exception("No terms specified");
			if(_nLevel!=0)
				throw new Exception("All query groups have not been ended");
			
			sb.Append("SELECT ");

			// DocTitle, Path, HasAttach, MsgRead and SISTag are appended when not requested, so
			// every result row carries them.
			bool fDocTitle=false, fPath=false, fHasAttach=false, fMsgRead=false;
			bool fSISTag=false;
            bool fFirst = true;
			for(int i=0; i<_returncolumns.Count;i++)
			{
				ColumnType ct=(ColumnType)_returncolumns[i];
				if(!fFirst)
					sb.Append(", ");
				else
                    fFirst = false;

				if(ct==ColumnType.DocTitle)
					fDocTitle=true;
				if(ct==ColumnType.Path)
					fPath=true;
				if(ct==ColumnType.HasAttach)
					fHasAttach=true;
                if (ct == ColumnType.MsgRead)
					fMsgRead=true;
				if(ct==ColumnType.SISTag)
					fSISTag=true;
					
				sb.Append(ColumnNameFromType(ct));
			}

			// With no requested columns the list starts with " DocTitle" and no comma, giving
			// SELECT  DocTitle, Path, HasAttach, IsRead, SISTag.
			if(!fDocTitle)
			{
				if(_returncolumns.Count>0)
					sb.Append(",");
				sb.AppendFormat(" {0}",ColumnNameFromType(ColumnType.DocTitle));
			}
			if(!fPath)
			{
				sb.AppendFormat(", {0}",ColumnNameFromType(ColumnType.Path));
			}
			if(!fHasAttach)
			{
				sb.AppendFormat(", {0}",ColumnNameFromType(ColumnType.HasAttach));
			}
			if(!fMsgRead)
			{
				sb.AppendFormat(", {0}",ColumnNameFromType(ColumnType.MsgRead));
			}
			if(!fSISTag)
			{
				sb.AppendFormat(", {0}",ColumnNameFromType(ColumnType.SISTag));
			}

			sb.Append(" FROM \"");
			sb.Append(_strIndex);
			sb.Append("\"..scope() WHERE ");

			fFirst=true;



			// The sort reorders _terms in place, so the stored order changes; fFirst stays false
			// when terms exist so a following restriction is prefixed by its operator.
			if (Querytype == QueryType.PureFuzzy)
			{
                int iTerm = 0;
                _terms.Sort(new SortByColumn());
                AddPureFuzzyGroup(sb, ref iTerm);
                fFirst = (_terms.Count == 0);
			}
			else if(_terms.Count>0)
			{
				sb.Append("( ");

				for(int i=0; i<_terms.Count; i++)
				{
					Term tx = (Term)_terms[i];
					// Lookahead for NEAR handling; after the last term it is a None sentinel with
					// op And.
					nextTerm.op=QueryOperator.And;
					if(i<_terms.Count-1)
						nextTerm=(Term)_terms[i+1];
					else
						nextTerm.termtype=SISQuery.TermType.None;

					string strOp="";
					// The first term after the start or after a normal BeginGroup gets no joining
					// operator.
					if(!fFirst)
						strOp=StringFromOp(tx.op);
					else
					{
						fFirst=false;
						if(tx.op==SISQuery.QueryOperator.Not)
							strOp="NOT ";
					}

					switch(tx.termtype)
					{
						case SISQuery.TermType.SearchTerm:
						{
							
							string strFind;
							string strFunc;
							if(Querytype==SISQuery.QueryType.Exact)
							{
								strFunc = "Contains";

								StringBuilder sbSearch=new StringBuilder();

								sbSearch.Append(tx.strSearch);
								// Merges following terms into one Contains while they are search
								// terms on the same column with the same operator, that operator
								// is not Not or Near, and the term after is not Near. For example,
								// DocTitle a And, DocTitle b And gives Contains (DocTitle,'a AND
								// b').
								while(i<_terms.Count-1)
								{
									if(((Term)_terms[i+1]).columntype != tx.columntype)
										break;
									Term ty=(Term)_terms[i+1];
									if(ty.termtype!=SISQuery.TermType.SearchTerm)
										break;
									if(ty.op!=tx.op)
										break;
									if(tx.op==SISQuery.QueryOperator.Not || tx.op==SISQuery.QueryOperator.Near)
										break;
									if(i<_terms.Count-2 && ((Term)_terms[i+2]).op==SISQuery.QueryOperator.Near)
										break;
									sbSearch.AppendFormat(" {0} {1}",StringFromOp(ty.op),ty.strSearch);
									i++;
								}
								strFind=sbSearch.ToString();
							}
							else
							{
								strFunc="Freetext";
								strFind=tx.strSearch;
							}

							// NEAR chains span several terms: a term followed by Near opens the
							// literal, middle Near terms add "x", and the last Near closes it. For
							// example, a then Near b gives Contains (DocTitle, '"a"  NEAR  "b"'),
							// all on the first term's column.
							if(tx.op!=SISQuery.QueryOperator.Near && (nextTerm.termtype==SISQuery.TermType.None || (nextTerm.termtype!=SISQuery.TermType.None && nextTerm.op!=SISQuery.QueryOperator.Near)))
							{
								sb.AppendFormat(" {0}{1} ({2},'{3}')",strOp,strFunc,ColumnNameFromType(tx.columntype),strFind);
							}
							else if(tx.op!=SISQuery.QueryOperator.Near && 
								nextTerm.termtype!=SISQuery.TermType.None && 
								nextTerm.op==SISQuery.QueryOperator.Near)
							{
								sb.AppendFormat(" {0}{1} ({2}, '\"{3}\" ",strOp,strFunc,ColumnNameFromType(tx.columntype),strFind);
							}
							else if(tx.op==SISQuery.QueryOperator.Near && 
								nextTerm.termtype!=SISQuery.TermType.None && 
								nextTerm.op==SISQuery.QueryOperator.Near)
							{
								sb.AppendFormat(" {0} \"{1}\" ",strOp,strFind);
							}
							else if(tx.op==SISQuery.QueryOperator.Near)
							{
								if((nextTerm.termtype!=SISQuery.TermType.None && nextTerm.op!=SISQuery.QueryOperator.Near) ||
									nextTerm.termtype==SISQuery.TermType.None)
								{
									sb.AppendFormat(" {0} \"{1}\"')",strOp,strFind);
								}
							}
							else
							{
								throw new Exception("Problem around term "+i+" we've had some parsing issues\r\n"+sb.ToString());
							}
						}
							break;
						case SISQuery.TermType.IsAbout:
							// Has no column argument and takes its text and weight straight from
							// the term.
							sb.AppendFormat(" {0} CONTAINS ('ISABOUT (\"{1}\" WEIGHT ({2}))') ",strOp,tx.strSearch,tx.weight);
							break;
						case SISQuery.TermType.BeginGroup:
							// A PureFuzzy group skips its BeginGroup, and AddPureFuzzyGroup
							// consumes terms up to and including the group's closing parenthesis;
							// fFirst is not reset here.
							if(tx.querytype==QueryType.PureFuzzy)
							{
								i++;
								sb.AppendFormat(" {0}(",strOp);
								AddPureFuzzyGroup(sb, ref i);
							}
							else
							{
								sb.AppendFormat(" {0}(",strOp);
								// The group's first term is then written without a joining
								// operator.
								fFirst=true;
							}
							break;
						case SISQuery.TermType.EndGroup:
							sb.Append(") ");
							if(tx.coercion!=-1)
								sb.AppendFormat(" Rank by COERCION(Absolute, {0})",tx.coercion.ToString());
							break;
						default:
							break;
					}

				}
				sb.Append(")");
			}

			// Restrictions follow all terms; each is prefixed with its operator unless it is the
			// first item in the WHERE clause or in a restriction group.
			for(int i=0; i<_restrictions.Count;i++)
			{
				Term tr = (Term)_restrictions[i];
				string op = "";
				string strOp = "=";
				if(!fFirst)
				{
				    switch(tr.op)
				    {
					    case QueryOperator.And:
						    op=" AND ";
						    break;
					    case QueryOperator.Or:
						    op=" OR ";
						    break;
					    case QueryOperator.Not:
						    op=" AND NOT ";
						    break;
					    case QueryOperator.Near:
						    op=" NEAR ";
						    break;
						default:
						    break;
				    }
				}
				else
				{
					fFirst=false;
				}
				switch(tr.rop)
				{
					case RestrictionOperator.GreaterThan:
						strOp = ">";	
						break;
					case RestrictionOperator.GreaterThanOrEqual:
						strOp=">=";
						break;
					case RestrictionOperator.LessThan:
						strOp="<";
						break;
					case RestrictionOperator.LessThanOrEqual:
						strOp="<=";
						break;
					case RestrictionOperator.NotEqual:
						strOp="!=";
						break;
					// Equals keeps the default "=".
					case RestrictionOperator.Equals:
						break;
				}

				switch(tr.termtype)
				{
					case SISQuery.TermType.Restriction:
						sb.AppendFormat("{0} ({1}{2}{3}) ",op,ColumnNameFromType(tr.columntype),strOp,tr.strSearch);
						break;
					case SISQuery.TermType.BeginGroup:
						sb.AppendFormat(" {0}(",op);
						fFirst=true;
						break;
					case SISQuery.TermType.EndGroup:
						sb.Append(") ");
						break;
					default:
						break;
				}
			}

			// Primary sort first, then each secondary column with its own direction.
			sb.AppendFormat(" ORDER BY {0} {1}",ColumnNameFromType(_sortcolumn),_bSortAscending ? "ASC" : "DESC");
			if (_secondarySortColumns.Count > 0)
			{
                foreach (ColumnType ct in _secondarySortColumns.Keys)
                {
                    sb.AppendFormat(", {0} {1}", ColumnNameFromType(ct),
                        ((Boolean)_secondarySortColumns[ct]) ? " ASC" : " DESC");
				}
			}
			
            // Overwrites any text set through Tripolish but leaves _bDynamicQuery unchanged.
            _strTripolish=sb.ToString();
		}

		/// <summary>
		/// Becomes false once Tripolish is set directly and only changes the getter's placeholder
		/// behaviour.
		/// </summary>
		private bool				_bDynamicQuery;
	    private string				_strTripolish;
		private ArrayList			_returncolumns;
		private ArrayList			_terms;
		private ArrayList			_restrictions;
		/// <summary>
		/// Number of groups currently open across both terms and restrictions; BuildQuery requires
		/// it to be zero.
		/// </summary>
		private int					_nLevel;
        private ColumnType _sortcolumn;        
        private Hashtable _secondarySortColumns;
        private bool _bSortAscending;
		private QueryType			_querytype;
        /// <summary>
        /// Created on the first statistics call and reused afterward.
        /// </summary>
        private IQueryStatsHelper   _querystats;
    }
}
