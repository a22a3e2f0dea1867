using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using MyOE.UI;
using MyOE.UI.Controls;
using System.Windows.Forms;
using MyOE.Plugins;
using MyOE.Net.IMAP;
using MyOE.Data.Messages;


namespace MyOE.Data.Filters {
	/// <summary>
	/// Filter repository class.
	/// </summary>
	public class FilterRepository : Repository {
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="param">Parameters.</param>
		public FilterRepository(string param) {
			TableName = "Filters";
		}
		/// <summary>
		/// Gets last item's order.
		/// </summary>
		/// <returns>Order.</returns>
		public int GetLastOrdering() {
			// Returns -1 when there are no filters, so adding one more gives the first filter
			// order 0.
			int ret = -1;
			foreach (MessageFilter f in Items)
				ret = Math.Max(ret, f.Order);
			return ret;
		}

		/// <summary>
		/// Count.
		/// </summary>
		public override int Count { get { return Items.Count; } }

		/// <summary>
		/// Create item from DB reader.
		/// </summary>
		/// <param name="reader">DB reader.</param>
		/// <returns>Item object.</returns>
		public override Item CreateItemFromReader(IDataReader reader) {
			// The item's type comes from the filtertype column; any failure to resolve or
			// construct it returns null.
			Item it = null;
            try {
                Hashtable hash = DatabaseHelper.CreateHashFromReader(reader);
                string type = (string)hash["filtertype"];
                // Type.GetType with a name that has no assembly qualifier only searches the
                // calling assembly and mscorlib.
                Type t = Type.GetType(type);
                it = (Item)t.Assembly.CreateInstance(type, false,
                    System.Reflection.BindingFlags.CreateInstance,
                    null, new object[] { hash, this }, null, null);
            }
            catch (Exception)
            {
            }
			return it;
		}

		/// <summary>
		/// Get repository columns.
		/// </summary>
		/// <param name="ctrl">List ctrl.</param>
		/// <returns>Columns.</returns>
		public override List<Column> GetColumns(ListCtrl ctrl) {
			return new List<Column>(new Column[] { 
				new FullColumn("filtername", "Name", "Filter Name", 250)});
		}

		/// <summary>
		/// Query string for listing elements.
		/// </summary>
		public override string QueryString {
			get {
				return " order by ordering asc";
			}
		}
	}
}
