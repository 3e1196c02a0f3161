using System;
using Microsoft.Research.ASI.Adapt.Projects.SISCom;

namespace Example {
	/// <summary>
	/// Searches the index for the words on the command line and prints each result
	/// </summary>
	class Program {
		static void Main(string[] args) {
			SISQuery query = new SISQuery(SISQuery.QueryType.Exact);
			try {
				foreach (string strWord in args) {
					query.AddTerm(SISQuery.ColumnType.All, strWord, SISQuery.QueryOperator.Or);
				}
				query.BuildQuery();
			}
			catch (Exception e) {
				Console.WriteLine(e.Message);
				return;
			}
			foreach (SISResult result in query.DoQuery()) {
				Console.WriteLine("{0}\t{1}\t{2}", result.Name, result.SISType, result.Path);
			}
		}
	}
}
