/*
 * Keeps the rows of the parameter table as name/value pairs in an in-memory cache and writes
 * changes back to the table. LoadParams must run first, because reads come only from the cache and
 * each save decides between update and insert by checking the cache.
 */
using System;
using System.Data;
using System.Collections;

using MyOE.Data;

namespace MyOE.Utils
{

	public class Parameter : MyOE.Utils.IParameter
	{
		private Hashtable _hash = new Hashtable();

		public Parameter()
		{		
		}

		public void LoadParams()
		{
			using (IDbConnection conn = DatabaseHelper.CreateDBConnection())
			{
				conn.Open();
				IDbCommand cmd = conn.CreateCommand();
				cmd.CommandText = "select * from parameter";
				IDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					// Columns are read by position, name first and then value; a repeated name
					// overwrites the earlier entry.
					string pname = reader.GetString(0);
					string pvalue = reader.GetString(1);
					_hash[pname] = pvalue;
				}
				conn.Close();
			}
		}

		private void SaveParams(string name, string value)
		{
			using (IDbConnection conn = DatabaseHelper.CreateDBConnection())
			{
				conn.Open();
				IDbDataAdapter dataAdapter = null;
				try
				{
					string safeName = (name ?? "").Replace("'", "''");
					dataAdapter = DatabaseHelper.CreateDataAdapter("SELECT * FROM parameter  WHERE paramname='"+safeName+"'",conn);
					DataSet dataSet = new DataSet();
					dataAdapter.Fill(dataSet);
					DataRow row;

					// Update or insert is chosen from the cache rather than from the fetched rows,
					// so an existing name that was never loaded leads to an insert.
					if (_hash[name]!=null)
					{
						row = dataSet.Tables[0].Rows[0];
						row["paramvalue"] = value;
					} 
					else
					{
						row = dataSet.Tables[0].NewRow();
						row["paramname"] = name;
						row["paramvalue"] = value;
						dataSet.Tables[0].Rows.Add(row);
					}

					dataAdapter.Update(dataSet);
					// The cache changes only after Update succeeds; on any exception it keeps its
					// old value.
					_hash[name] = value;
				}
				catch (Exception)
				{	
					// ignore
				}
				finally
				{
					if (dataAdapter is IDisposable)
						(dataAdapter as IDisposable).Dispose();
					conn.Close();
				}
			}
		}

		#region IParameter Members

		public string this[string name]
		{
			get
			{
				// Gives null for a name that was never loaded or saved.
				return (string)_hash[name];
			}
			set
			{
				SaveParams(name, value);
			}
		}

		#endregion
	}
}
