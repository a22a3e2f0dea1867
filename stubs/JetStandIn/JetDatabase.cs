// Stands in for the Jet OLE DB provider behind AccessDatabase (the Access .mdb engine, Windows only):
// an IDataBase over Mono.Data.Sqlite that takes the Access SQL as the program writes it and gives
// back Jet's value types (int for integers and @@IDENTITY, DateTime, byte[], string).
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using MyOE.Data;
using MyOE.Utils;

namespace JetStandIn
{
    public class JetDatabase : IDataBase
    {
        string _path;

        /// <summary>
        /// A data source that holds the template's Jet DDL text instead of a database is made into one.
        /// </summary>
        public void SetParameter(string datasource, string user, string password, IParameter param)
        {
            _path = datasource.Replace('\\', Path.DirectorySeparatorChar);
            byte[] head = new byte[15];
            using (Stream s = File.OpenRead(_path))
                s.Read(head, 0, 15);
            if (Encoding.ASCII.GetString(head) == "SQLite format 3")
                return;
            string text = File.ReadAllText(_path);
            File.Delete(_path);
            using (IDbConnection con = CreateDBConnection())
            {
                con.Open();
                foreach (string sql in Regex.Split(text, @";\s*\n"))
                    if (sql.Trim().Length > 0)
                        using (IDbCommand cmd = con.CreateCommand())
                        {
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                        }
            }
        }

        public IDbConnection CreateDBConnection()
        {
            return (IDbConnection)Wrap(new SqliteConnection("Data Source=" + _path), typeof(IDbConnection));
        }

        public void CompactDatabase()
        {
            DatabaseHelper.ExecuteNonQuery("VACUUM");
        }

        public void ValidateDatabase()
        {
            new AccessDatabase().ValidateDatabase();
        }

        public IDbDataAdapter CreateDataAdapter(string selectCommandText, IDbConnection con)
        {
            SqliteDataAdapter da = new SqliteDataAdapter(Access(selectCommandText), (SqliteConnection)((Jet)RemotingServices.GetRealProxy(con))._inner);
            new SqliteCommandBuilder(da).ConflictOption = ConflictOption.OverwriteChanges;
            return da;
        }

        public int DatabaseSize
        {
            get { return (int)new FileInfo(_path).Length; }
        }

        /// <summary>
        /// Rewrites Access SQL (and the Jet DDL of BDUpdater and the template) for SQLite.
        /// </summary>
        public static string Access(string sql)
        {
            // Only a TOP at the very start of the statement becomes LIMIT. Jet's TOP n also
            // returns rows that tie with the last one on the ORDER BY, while SQLite's LIMIT n
            // stops at exactly n rows.
            sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            sql = Regex.Replace(sql, @"^\s*delete\s+\*", "delete", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^\s*select\s+@@identity", "select last_insert_rowid()", RegexOptions.IgnoreCase);
            // Only #mm/dd/yyyy# literals with a two-digit month and day, and no time, become ISO
            // date strings. The other date literal forms that Jet accepts pass through unchanged.
            sql = Regex.Replace(sql, @"#(\d\d)/(\d\d)/(\d{4})#", "'$3-$1-$2'");
            sql = Regex.Replace(sql, @"\bVal\(", "(0+", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bLeft\(([\w.]+),", "substr($1,1,", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bDateValue\(", "date(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bNow\(\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
            if (!Regex.IsMatch(sql, @"^\s*(create|alter)\s", RegexOptions.IgnoreCase))
                return sql;
            // ALTER TABLE … ALTER COLUMN becomes the query "select 0" and changes nothing, so the
            // column keeps its old type. Jet would change the column's type.
            sql = Regex.Replace(sql, @"^\s*alter\s+table\s+\w+\s+alter\s.*", "select 0", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bAutoIncrement\b", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @",\s*PRIMARY\s+KEY\s*\(\w+\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bMEMO\b", "TEXT", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bOLEOBJECT\b", "BLOB", RegexOptions.IgnoreCase);
        }

        static object Wrap(object inner, Type type)
        {
            return new Jet(inner, type).GetTransparentProxy();
        }

        /// <summary>
        /// The connection, its commands and their readers: SQL goes in through Access(), integers come out as int.
        /// </summary>
        class Jet : RealProxy
        {
            internal object _inner;

            public Jet(object inner, Type type) : base(type)
            {
                _inner = inner;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                if (call.MethodName == "set_CommandText")
                    args[0] = Access((string)args[0]);
                object result;
                try
                {
                    result = call.MethodBase.Invoke(_inner, args);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
                if (result is long && ((MethodInfo)call.MethodBase).ReturnType == typeof(object))
                    result = (int)(long)result;
                else if (result is IDbCommand || result is IDataReader)
                    result = Wrap(result, result is IDbCommand ? typeof(IDbCommand) : typeof(IDataReader));
                if (call.MethodName == "GetValues")
                    for (int i = 0; i < ((object[])args[0]).Length; i++)
                        if (((object[])args[0])[i] is long)
                            ((object[])args[0])[i] = (int)(long)((object[])args[0])[i];
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }
    }
}
