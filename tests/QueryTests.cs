/*
 * Checks how SISQuery turns terms, groups, restrictions and return columns into query text, and
 * how DoQuery reads matching rows from a tab-separated catalog. Build runs BuildQuery and then
 * reads Tripolish, so all terms must be added before it. The default index name MyIndex appears in
 * every built query whose Index is unset. The expected strings pin exact spacing, which follows
 * from how each piece is concatenated, so a change to any separator in the builder breaks these
 * asserts.
 */
using System;
using System.Collections;
using Microsoft.Research.ASI.Adapt.Projects.SISCom;
using Xunit;

namespace SISCom.Tests {
	public class QueryTests {
		/// <summary>
		/// Tripolish holds the text only after BuildQuery has run.
		/// </summary>
		static string Build(SISQuery query) {
			query.BuildQuery();
			return query.Tripolish;
		}

		[Fact]
		public void DoQueryReturnsTheMatchingRowsOfTheIndex() {
			TestData.Catalog("Search",
				"Path\tDocTitle\tDOCFormat\tFileExt\tHasAttach\tIsRead\tSize",
				"FILE:C:\\docs\\budget.doc\tBudget plan\tapplication/msword\tdoc\tFalse\tTrue\t100",
				"MAIL://default/Mailbox/Inbox/00A1\tBudget meeting\tMAPI/IPM.Note\t\tTrue\tFalse\t200",
				"FILE:C:\\docs\\other.txt\tOther\ttext/plain\ttxt\tFalse\tTrue\t300");
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			query.Index = "Search";
			query.AddTerm(SISQuery.ColumnType.All, "budget", SISQuery.QueryOperator.And);
			query.AddReturnColumn(SISQuery.ColumnType.FileType);
			query.AddReturnColumn(SISQuery.ColumnType.Size);
			query.BuildQuery();

			// Two of the three rows contain "budget"; other.txt has no match.
			SISResults results = query.DoQuery();
			Assert.Equal(2, results.Count);
			ArrayList list = new ArrayList();
			foreach (SISResult result in results) {
				list.Add(result);
			}
			SISResult file = (SISResult) list[0], mail = (SISResult) list[1];
			// A file's name is its file name without extension, while a mail's name is its title.
			Assert.Equal("budget", file.Name);
			Assert.Equal(SISResult.SISResultType.File, file.SISType);
			Assert.Equal("doc", file[SISQuery.ColumnType.FileType]);
			Assert.Equal("100", file[SISQuery.ColumnType.Size]);
			Assert.True(new ArrayList(file.Columns).Contains(SISQuery.ColumnType.Size));
			Assert.Equal("Budget meeting", mail.Name);
			Assert.Equal("MAIL://default/Mailbox/Inbox/00A1", mail.Path);
			// The mail type combines flags: HasAttach True adds HasAttachment and IsRead False
			// adds Unread.
			Assert.Equal(SISResult.SISResultType.Mail | SISResult.SISResultType.HasAttachment | SISResult.SISResultType.Unread, mail.SISType);

			// The argument caps the result count, here at one row.
			Assert.Equal(1, query.DoQuery(1).Count);
			// A query with no terms that was never built throws on DoQuery.
			Assert.Throws<Exception>(() => new SISQuery(SISQuery.QueryType.Exact).DoQuery());
		}

		[Fact]
		public void ExactMergesTermsOfOneColumnWithTheSameOperator() {
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "bar", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.DocAuthor, "baz", SISQuery.QueryOperator.Or);
			// Consecutive terms on one column with And merge into one Contains, and the Or term on
			// DocAuthor starts its own. With no return columns the select list is DocTitle, Path,
			// HasAttach, IsRead and SISTag, and rows sort by PrimaryDate descending.
			Assert.Equal("SELECT  DocTitle, Path, HasAttach, IsRead, SISTag FROM \"MyIndex\"..scope() WHERE (  Contains (DocTitle,'foo AND  bar') OR Contains (DocAuthor,'baz')) ORDER BY PrimaryDate DESC", Build(query));
		}

		[Fact]
		public void NearJoinsTwoTermsInOnePhrase() {
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "bar", SISQuery.QueryOperator.Near);
			// A Near term pulls the term before it into one phrase, with each word in double
			// quotes.
			Assert.Contains("WHERE (  Contains (DocTitle, '\"foo\"  NEAR  \"bar\"')) ORDER", Build(query));

			query = new SISQuery(SISQuery.QueryType.Exact);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "bar", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "baz", SISQuery.QueryOperator.Near);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "qux", SISQuery.QueryOperator.Near);
			// Only the last And term joins the Near chain: foo keeps its own Contains, then bar,
			// baz and qux form one phrase.
			Assert.Contains("WHERE (  Contains (DocTitle,'foo') AND Contains (DocTitle, '\"bar\"  NEAR  \"baz\"  NEAR  \"qux\"')) ORDER", Build(query));
		}

		[Fact]
		public void QuotesInTermsAreDoubled() {
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "O'Brien", SISQuery.QueryOperator.And);
			query.AddIsAbout("Bob's", 0.5f, SISQuery.QueryOperator.Or);
			// Each single quote is doubled inside the quoted literal, both in a plain term and in
			// ISABOUT.
			Assert.Contains("Contains (DocTitle,'O''Brien') OR  CONTAINS ('ISABOUT (\"Bob''s\" WEIGHT (0.5))')", Build(query));
		}

		[Fact]
		public void FuzzyUsesFreetextForEachTerm() {
			SISQuery query = new SISQuery(SISQuery.QueryType.Fuzzy);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "bar", SISQuery.QueryOperator.Not);
			// Fuzzy writes one Freetext per term, and Not becomes AND NOT.
			Assert.Contains("WHERE (  Freetext (DocTitle,'foo') AND NOT Freetext (DocTitle,'bar')) ORDER", Build(query));
		}

		[Fact]
		public void PureFuzzyGathersTheTermsOfEachColumn() {
			SISQuery query = new SISQuery(SISQuery.QueryType.PureFuzzy);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.All, "bar", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "baz", SISQuery.QueryOperator.And);
			// PureFuzzy gathers the terms of each column into one FreeText, each word preceded by
			// a space; All comes out before DocTitle although foo was added first.
			Assert.Contains("WHERE FreeText(All,' bar') AND FreeText(DocTitle,' foo baz')  ORDER", Build(query));
		}

		[Fact]
		public void GroupsRestrictionsAndSortColumns() {
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			query.BeginGroup(SISQuery.QueryOperator.Or, false);
			query.AddTerm(SISQuery.ColumnType.DocAuthor, "bar", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "baz", SISQuery.QueryOperator.And);
			// The 500 passed to EndGroup becomes Rank by COERCION(Absolute, 500) after the group's
			// parenthesis.
			query.EndGroup(500, false);
			query.AddRestriction(SISQuery.ColumnType.Size, "100", SISQuery.QueryOperator.And, SISQuery.RestrictionOperator.GreaterThan);
			// With true, the group holds restrictions and is joined by its Or outside the term
			// parentheses. Restriction values are inserted as given, so a string value carries its
			// own quotes.
			query.BeginGroup(SISQuery.QueryOperator.Or, true);
			query.AddRestriction(SISQuery.ColumnType.FileType, "'doc'", SISQuery.QueryOperator.And, SISQuery.RestrictionOperator.Equals);
			query.AddRestriction(SISQuery.ColumnType.FileType, "'xls'", SISQuery.QueryOperator.Or, SISQuery.RestrictionOperator.NotEqual);
			query.EndGroup(true);
			query.AddReturnColumn(SISQuery.ColumnType.Size);
			query.AddReturnColumn(SISQuery.ColumnType.Path);
			query.AddReturnColumn(SISQuery.ColumnType.Icon);
			// SortColumn with SortAscending sets the first sort key, and AddSortColumn appends
			// DocTitle DESC after it.
			query.SortColumn = SISQuery.ColumnType.Size;
			query.SortAscending = true;
			query.AddSortColumn(SISQuery.ColumnType.DocTitle, false);
			// Return columns come first: Size and Path are listed once, Icon adds no column, and
			// the fixed columns follow without repeating Path. FileType is written as FileExt.
			Assert.Equal("SELECT Size, Path, DocTitle, HasAttach, IsRead, SISTag FROM \"MyIndex\"..scope() WHERE "
				+ "(  Contains (DocTitle,'foo') OR ( Contains (DocAuthor,'bar') AND Contains (DocTitle,'baz'))  Rank by COERCION(Absolute, 500))"
				+ " AND  (Size>100)   OR ( (FileExt='doc')  OR  (FileExt!='xls') )  ORDER BY Size ASC, DocTitle  DESC", Build(query));
		}

		[Fact]
		public void IsAboutTakesItsOperator() {
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			query.AddIsAbout("bar", 0.5f, SISQuery.QueryOperator.Or);
			// The operator passed to AddIsAbout joins it to the terms before it, here OR, and the
			// weight 0.5 is written as given.
			Assert.Contains("Contains (DocTitle,'foo') OR  CONTAINS ('ISABOUT (\"bar\" WEIGHT (0.5))')", Build(query));
		}

		[Fact]
		public void PureFuzzyJoinsItsRestrictionsWithTheirOperator() {
			SISQuery query = new SISQuery(SISQuery.QueryType.PureFuzzy);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			query.AddRestriction(SISQuery.ColumnType.Size, "100", SISQuery.QueryOperator.And, SISQuery.RestrictionOperator.GreaterThan);
			// Restrictions follow the FreeText part, joined by their own operator, here AND.
			Assert.Contains("WHERE FreeText(DocTitle,' foo')  AND  (Size>100)  ORDER", Build(query));
		}

		[Fact]
		public void PureFuzzyGroupEndsWithItsLastColumn() {
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			// A group can carry its own query type: inside this PureFuzzy group bar and baz merge
			// into one FreeText, while the outer term stays a Contains.
			query.BeginGroup(SISQuery.QueryOperator.Or, SISQuery.QueryType.PureFuzzy, false);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "bar", SISQuery.QueryOperator.And);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "baz", SISQuery.QueryOperator.And);
			query.EndGroup(false);
			Assert.Contains("WHERE (  Contains (DocTitle,'foo') OR (FreeText(DocTitle,' bar baz') ) ) ORDER", Build(query));
		}

		[Fact]
		public void BuildQueryRefusesAnIncompleteQuery() {
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			// An empty term and a return column of All are refused at once, and building with no
			// terms throws as well.
			Assert.Throws<Exception>(() => query.AddTerm(SISQuery.ColumnType.DocTitle, "", SISQuery.QueryOperator.And));
			Assert.Throws<Exception>(() => query.AddReturnColumn(SISQuery.ColumnType.All));
			Assert.Throws<Exception>(() => query.BuildQuery());
			query.BeginGroup(SISQuery.QueryOperator.And, false);
			query.AddTerm(SISQuery.ColumnType.DocTitle, "foo", SISQuery.QueryOperator.And);
			// A group left open makes BuildQuery throw.
			Assert.Throws<Exception>(() => query.BuildQuery());
		}
	}
}
