/*
 * Acts as the static entry point for database work. A backend chosen by configuration builds
 * connections and adapters, and the query helpers open connections, run SQL and convert the
 * results. A counting semaphore with five slots limits concurrent queries; WaitMutex and
 * ReleaseMutex take and return a slot and must be paired. Rows are turned into hashtables for
 * building items, and scalar results are parsed as integers, giving -1 for a null database value
 * or, in ExecuteNonQuery, for any failure.
 */
using System;
using System.Data;
using System.Collections;
using System.Threading;
using System.Data.OleDb;
using System.Diagnostics;


using MyOE.Data;
using MyOE.Utils;

namespace MyOE.Data
{
	public sealed class DatabaseHelper {
        /// <summary>
        /// The type name comes from the "database" app setting and defaults to the Access backend.
        /// Type.GetType is told to throw, so a wrong name makes the first use of this class fail
        /// with TypeInitializationException.
        /// </summary>
        private static IDataBase _currentDatabase = (IDataBase)Activator.CreateInstance(Type.GetType(System.Configuration.ConfigurationManager.AppSettings["database"] ?? "MyOE.Data.AccessDatabase", true));
        /// <summary>
        /// Created with no free slots and a maximum of five; the static constructor releases all
        /// five, so up to five callers can hold a slot at once. Releasing more slots than were
        /// taken throws SemaphoreFullException.
        /// </summary>
        private static Semaphore DBLocker = new Semaphore(0,5);

        static DatabaseHelper()
        {
            DBLocker.Release(5);
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal: O'Brien
        /// becomes O''Brien. A null argument throws.
        /// </summary>
        public static String SQLize(String str) {
            //since access doesn't have a single quote datatype, 
            //we need to escape single quotes in strings
            return str.Replace("'","''");
        }

        public static IDbConnection CreateDBConnection()
        {
            return _currentDatabase.CreateDBConnection();
        }

        public static void CompactDatabase()
        {
            _currentDatabase.CompactDatabase();              
        }

        public static int DatabaseSize
        {
            get
            {
                return _currentDatabase.DatabaseSize;
            }
        }
        public static IDbDataAdapter CreateDataAdapter(string selectCommandText, IDbConnection con)
        {
            return _currentDatabase.CreateDataAdapter(selectCommandText, con);
        }

        public static void SetParameter(string datasource, string user, string passwd, IParameter param)
        {
            _currentDatabase.SetParameter(datasource, user, passwd, param);
        }

        public  static void ReleaseMutex()
        {
            DBLocker.Release(1);
        }

        public static void WaitMutex()
        {
           DBLocker.WaitOne();
        }

        /// <summary>
        /// Converts the current row into a hashtable: DBNull becomes null, strings are trimmed,
        /// ints become strings, and dates, byte arrays and any other value are stored as they are.
        /// </summary>
        public static Hashtable CreateHashFromReader(IDataReader reader) {
            Hashtable result = new Hashtable ();

            // A null reader gives an empty table, without the marker key that is added below.
            if (reader == null)
                return result;
            object[] values = new object[reader.FieldCount];
            reader.GetValues(values);

            for (int i = 0; i < values.Length; i++)
            {
                // Hashtable.Add throws ArgumentException if two columns share a name or a column
                // is named isimporterfromdb.
                string key = reader.GetName(i);
                if (values[i] is System.DBNull ) {
                    result.Add(key, null);
                }
                else if (values[i] is string ) {
                    result.Add(key, ((string)values[i]).Trim());
                }
                else if (values[i] is int ) {
                    result.Add(key, ((int)values[i]).ToString());
                }
                else 
                    result.Add(key, values[i]);
               
            }
            result.Add("isimporterfromdb", "1");

            return result;
        }



		/// <summary>
		/// Returns the affected row count, or -1 on any exception, including connection failures.
		/// The slot is released and the connection closed in every case.
		/// </summary>
		public static int ExecuteNonQuery(String query) 
		{
            IDbCommand cmd = null;
            IDbConnection connection = null;
			try {
				DatabaseHelper.WaitMutex();
				connection = DatabaseHelper.CreateDBConnection();
				connection.Open();
				cmd = connection.CreateCommand();
				cmd.CommandText = query;
				return cmd.ExecuteNonQuery();
			}
			catch(Exception){
				return -1;
			} 
			finally {
				DatabaseHelper.ReleaseMutex();
                if (cmd != null)
                    cmd.Dispose();
                if (connection != null)
				    connection.Close();
			}
		}

        public static int ExecuteScalarQuery(String query)
        {
            try
            {
                // Takes one slot here; the unlocked helper takes none, so each call holds one of
                // the five slots at once.
                DatabaseHelper.WaitMutex();
                using (IDbConnection connection = DatabaseHelper.CreateDBConnection())
                {
                    connection.Open();
                    int res = DatabaseHelper.ExecuteScalarUnlocked(connection, query);
                    connection.Close();
                    return res;
                }
            }
            finally
            {
                DatabaseHelper.ReleaseMutex();
            }
        }

        /// <summary>
        /// The caller handles the semaphore, and the connection must already be open. The result is
        /// parsed from its text, so a count of 7 returns 7 and non-integer text throws
        /// FormatException; a DBNull result returns -1.
        /// </summary>
        private static int ExecuteScalarUnlocked(IDbConnection conn, String query)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = query;
                object result = cmd.ExecuteScalar();
                if (result != System.DBNull.Value)
                    return int.Parse(result.ToString());
            }
            return -1;
        }

        /// <summary>
        /// Uses the caller's open connection and holds one slot while the query runs; unlike
        /// ExecuteNonQuery, exceptions propagate.
        /// </summary>
        public static int ExecuteScalarQuery(IDbConnection conn, String query)
        {
            try
            {
                DatabaseHelper.WaitMutex();
                return ExecuteScalarUnlocked(conn, query);
            }
            finally
            {
                DatabaseHelper.ReleaseMutex();
            }
        }

        /// <summary>
        /// Takes no semaphore slot, unlike the other query helpers.
        /// </summary>
        public static object[] ExecuteSingleResultQuery(String query) 
        {
            using (IDbConnection connection = DatabaseHelper.CreateDBConnection() ) 
            {
                connection.Open();
                object[] result = DatabaseHelper.ExecuteSingleResultQuery(connection, query);
                connection.Close();
                return result;
            }
        }

        /// <summary>
        /// Returns the values of the first row only, or null when the query yields no rows; the
        /// connection must be open and is left open.
        /// </summary>
        public static object[] ExecuteSingleResultQuery(IDbConnection conn, String query) 
		{
			IDbCommand cmd = conn.CreateCommand();
			cmd.CommandText = query;
			IDataReader reader = cmd.ExecuteReader();
			if (reader.Read()) 
			{
                object[] row = new object[reader.FieldCount];
				reader.GetValues(row);
				reader.Close();
                cmd.Dispose();
				return row;
			}
            
			reader.Close();
            cmd.Dispose();
			return null;
		}
	



	}

}
