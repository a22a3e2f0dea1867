using Lucene.Net.Analysis.Standard;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages
{
	/// <summary>
	/// The messages the full-text index finds for an expression.
	/// </summary>
	public class ResultMailMessageFolder : MailMessageRepository
	{
		string _expression;

		public ResultMailMessageFolder(string expression) : base("")
		{
			_expression = expression;
		}

		public override void CreateListFromDB()
		{
			ItemList list = new ItemList();
			if (_expression.Length > 0)
			{
				Searcher searcher = IndexingService.Instance.CreateSearcher();
				try
				{
					Hits hits = searcher.Search(QueryParser.Parse(_expression, "content", new StandardAnalyzer()));
					for (int i = 0; i < hits.Length(); i++)
					{
						IItem msg = CreateItemFromField("id", hits.Doc(i).Get("id"));
						if (msg != null)
							list.Add(msg);
					}
				}
				finally
				{
					searcher.Close();
				}
			}
			Items = new ItemList();
			SortList(PurifyItems(list, typeof(MessageItem)));
			Invalidate();
		}
	}
}
