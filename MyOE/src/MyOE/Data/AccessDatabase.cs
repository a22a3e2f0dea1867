/*
 * Supplies the Jet OLE DB backend behind the IDataBase interface. SetParameter points both the
 * connection string and the size lookup at one database file, and connections and updatable data
 * adapters are then built from that string. ValidateDatabase runs its repair statements through
 * DatabaseHelper, which in turn gets its connections back from this class.
 */
using System.Data;
using System.Data.OleDb;
using MyOE.Data;
using MyOE.Utils;

namespace MyOE.Data
{
    public class AccessDatabase : IDataBase
    {
        
        public string _connectionString = "PROVIDER=Microsoft.Jet.OLEDB.4.0;Data Source=my.account.mdb;";
        private string _datasource = "";


        /// <summary>
        /// Only datasource is used; user, password and param are ignored. A path such as "mail.mdb"
        /// gives "PROVIDER=Microsoft.Jet.OLEDB.4.0;Data Source=mail.mdb;".
        /// </summary>
        public void SetParameter(string datasource, string user, string password, IParameter param)
        {
            _datasource = datasource;
            _connectionString = "PROVIDER=Microsoft.Jet.OLEDB.4.0;Data Source=" + datasource + ";";
        }

        public  int DatabaseSize
        {
            get
            {
                System.IO.FileInfo f = new System.IO.FileInfo(_datasource);
                return (int)f.Length;
            }
        }

        public IDbConnection CreateDBConnection()
        {
            IDbConnection con = new OleDbConnection(_connectionString);
            return con;
        }

        /// <summary>
        /// Order matters: newsgroups whose server is gone are deleted before the last statement, so
        /// their messages in folder -1 are removed with them. Failures are swallowed, because
        /// ExecuteNonQuery returns -1 instead of throwing.
        /// </summary>
        public void ValidateDatabase()
        {
            //simple rule everitem without defined folder go to folderinbox id(0)
            DatabaseHelper.ExecuteNonQuery("update message set folder=0 where folder not in (SELECT Val(Left(data,6))  FROM folder)");
            DatabaseHelper.ExecuteNonQuery("delete from newsgroup where newsserver not in (SELECT ID  FROM servers)");
            DatabaseHelper.ExecuteNonQuery("delete from message where folder=-1 AND itemgroup not in (select ID from newsgroup where subscribed=1)");
        }
        public  void CompactDatabase()
        {
            
        }

        public IDbDataAdapter CreateDataAdapter(string selectCommandText, IDbConnection con)
        {
            IDbDataAdapter da = new OleDbDataAdapter(selectCommandText, (OleDbConnection)con);	
            // The builder registers itself with the adapter, so insert, update and delete commands
            // are generated from the select text; the local variable is not used afterwards.
            OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(da as OleDbDataAdapter);
            return da;
        }

    }
}
