/*
 * Lists contact groups from the contactgroup table in one "Contact Groups" column and turns each
 * database row into a ContactGroupItem bound to this repository.
 */
using System.Data;
using System.Collections.Generic;
using MyOE.Data.Folders;
using MyOE.UI.Controls;
using MyOE.Data;
using MyOE.Utils;


namespace MyOE.Data.Contacts
{
	public class ContactGroupRepository : Repository
	{
		/// <summary>
		/// The argument is ignored.
		/// </summary>
		public ContactGroupRepository(string param):base()
		{
			TableName = "contactgroup";
		}
		public override string QueryString
		{
			get
			{
				return " " ;
			}
		}
        public override void CreateListFromDB()
        {
            base.CreateListFromDB();
        }

        public override List<Column> GetColumns(MyOE.UI.Controls.ListCtrl ctrl)
		{
			List<Column> cols = new List<Column>();
			cols.Add(new FullColumn("label", "Contact Groups", "label", 100));
			return cols;

		}
        public override Item CreateItemFromReader(IDataReader reader)
        {
            // Each row is first flattened by DatabaseHelper.CreateHashFromReader, so string
            // columns arrive trimmed and int columns arrive as strings.
            return new ContactGroupItem(DatabaseHelper.CreateHashFromReader(reader), this);
        }
    }
}
