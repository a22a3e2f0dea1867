using System.Collections.Generic;
using Lucene.Net.Analysis.Fr;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using MyOE.Data.RSS;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages
{
	/// <summary>
	/// The messages and feed items the full-text index finds for an expression.
	/// </summary>
	public class ResultMailMessageFolder : MailMessageRepository
	{
		string _expression;
		HashSet<string> _found = new HashSet<string>();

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
				RSSRepository feeds = new RSSRepository();
				try
				{
					Hits hits = searcher.Search(QueryParser.Parse(_expression, "content", new FrenchAnalyzer()));
					for (int i = 0; i < hits.Length(); i++)
					{
						string id = hits.Doc(i).Get("id");
						IItem msg = id.StartsWith("rss") ? feeds.CreateItemFromField("id", id.Substring(3)) : CreateItemFromField("id", id);
						if (msg != null)
						{
							list.Add(msg);
							_found.Add(id);
						}
					}
				}
				finally
				{
					searcher.Close();
				}
			}
			Items = new ItemList();
			SortList(PurifyItems(list, typeof(IPreviewItem)));
			Invalidate();
		}

		/// <summary>
		/// The messages found (a message is drawn only while its list's repository contains it).
		/// </summary>
		public override bool Contains(IItem item)
		{
			return item is MessageItem && _found.Contains(item.ID);
		}
	}
}
