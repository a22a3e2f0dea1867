// Stands in for the Lucene.Net 1.4 API that MyOE's IndexingService calls (Field.Text/Keyword,
// IndexWriter(path, analyzer, create), IndexSearcher(path), static QueryParser.Parse, Hits);
// the work is handed on to Lucene.Net 4.8 from NuGet.
extern alias LuceneReal;
using System;
using R = LuceneReal::Lucene.Net;
using RD = LuceneReal::Lucene.Net.Documents;
using RS = LuceneReal::Lucene.Net.Search;
using RI = LuceneReal::Lucene.Net.Index;

namespace Lucene.Net.Analysis
{
	public abstract class Analyzer
	{
		internal LuceneReal::Lucene.Net.Analysis.Analyzer Real;
	}
}

namespace Lucene.Net.Analysis.Standard
{
	public class StandardAnalyzer : Analyzer
	{
		public StandardAnalyzer() { Real = new LuceneReal::Lucene.Net.Analysis.Standard.StandardAnalyzer(R.Util.LuceneVersion.LUCENE_48); }
	}
}

namespace Lucene.Net.Analysis.Fr
{
	public class FrenchAnalyzer : Analyzer
	{
		public FrenchAnalyzer() { Real = new LuceneReal::Lucene.Net.Analysis.Fr.FrenchAnalyzer(R.Util.LuceneVersion.LUCENE_48); }
	}
}

namespace Lucene.Net.Documents
{
	public class Field
	{
		internal RD.Field Real;

		/// <summary>Stored, indexed and tokenized.</summary>
		public static Field Text(string name, string value)
		{
			return new Field { Real = new RD.TextField(name, value, RD.Field.Store.YES) };
		}

		/// <summary>Stored and indexed as one term.</summary>
		public static Field Keyword(string name, string value)
		{
			return new Field { Real = new RD.StringField(name, value, RD.Field.Store.YES) };
		}

		/// <summary>
		/// Lucene 1.4 stored a date keyword through DateField, as a base-36 string of milliseconds.
		/// Here DateTools writes a yyyyMMddHHmmss string with milliseconds, so the stored and
		/// searched text reads differently.
		/// </summary>
		public static Field Keyword(string name, DateTime value)
		{
			return Keyword(name, RD.DateTools.DateToString(value, RD.DateResolution.MILLISECOND));
		}
	}

	public class Document
	{
		internal RD.Document Real = new RD.Document();

		public void Add(Field field) { Real.Add(field.Real); }

		public string Get(string name) { return Real.Get(name); }
	}
}

namespace Lucene.Net.Index
{
	using Lucene.Net.Analysis;
	using Lucene.Net.Documents;

	public class IndexWriter
	{
		RI.IndexWriter real;

		/// <summary>create replaces any index in the folder; otherwise the index must exist and is added to.</summary>
		public IndexWriter(string path, Analyzer a, bool create)
		{
			RI.IndexWriterConfig c = new RI.IndexWriterConfig(R.Util.LuceneVersion.LUCENE_48, a.Real);
			c.OpenMode = create ? RI.OpenMode.CREATE : RI.OpenMode.APPEND;
			real = new RI.IndexWriter(R.Store.FSDirectory.Open(path), c);
		}

		public void AddDocument(Document doc) { real.AddDocument(doc.Real); }

		public void Close() { real.Dispose(); }
	}
}

namespace Lucene.Net.Search
{
	using Lucene.Net.Documents;

	public class Query
	{
		internal RS.Query Real;
	}

	public abstract class Searcher
	{
		public abstract Hits Search(Query query);
		public abstract void Close();
	}

	public class IndexSearcher : Searcher
	{
		RI.DirectoryReader reader;
		RS.IndexSearcher real;

		public IndexSearcher(string path)
		{
			reader = RI.DirectoryReader.Open(R.Store.FSDirectory.Open(path));
			real = new RS.IndexSearcher(reader);
		}

		/// <summary>All matching documents, best first.</summary>
		public override Hits Search(Query query)
		{
			return new Hits(real, real.Search(query.Real, Math.Max(1, reader.MaxDoc)).ScoreDocs);
		}

		public override void Close() { reader.Dispose(); }
	}

	public class Hits
	{
		RS.IndexSearcher searcher;
		RS.ScoreDoc[] docs;

		internal Hits(RS.IndexSearcher searcher, RS.ScoreDoc[] docs)
		{
			this.searcher = searcher;
			this.docs = docs;
		}

		public int Length() { return docs.Length; }

		public Document Doc(int n) { return new Document { Real = searcher.Doc(docs[n].Doc) }; }
	}
}

namespace Lucene.Net.QueryParsers
{
	using Lucene.Net.Analysis;
	using Lucene.Net.Search;

	public class QueryParser
	{
		public static Query Parse(string query, string field, Analyzer analyzer)
		{
			return new Query { Real = new LuceneReal::Lucene.Net.QueryParsers.Classic.QueryParser(R.Util.LuceneVersion.LUCENE_48, field, analyzer.Real).Parse(query) };
		}
	}
}
