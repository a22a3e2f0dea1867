/*
 * Holds the contacts of the contact table, optionally narrowed to one group by the constructor
 * argument, and shows them in a single indented master column. SortList rebuilds the items and
 * orders them with ContactComparer. Contacts can be looked up by id or by mail address. In the
 * list control, hit-testing checks this node before its children.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;

using MyOE.Data.Folders;
using MyOE.UI.Controls;
using MyOE.Data;
using MyOE.Utils;
using MyOE.Data.Messages;
using MyOE.Data.Events;


namespace MyOE.Data.Contacts
{
	public class ContactRepository : Repository, IContactRepository
	{
		/// <summary>
		/// Parent id used to filter rows; null, empty or a single space means no group filter.
		/// </summary>
		string currentGroup = "";
		public ContactRepository(string param):base()
		{
			TableName = "contact";
            currentGroup = param;
		}

        public override Bitmap GetFolderIcon(FolderItem item)
        {
            return MyOEData.Properties.Resources.contact;
        }
		public IContactItem FromID(string id)
		{
			return FindFirstChildMatchingValue("id", id) as ContactItem;
		}
        public override List<Column> GetColumns(MyOE.UI.Controls.ListCtrl ctrl)
        {
			List<Column> cols = new List<Column>();
            FullColumn c = new FullColumn("name", "Name", "Contact Name", 250);
            c.Indent = 1;
            c.IsMaster = true;
            cols.Add(c);
			return cols;
        }
        public override Item CreateItemFromReader(IDataReader reader)
        {
            return new ContactItem(DatabaseHelper.CreateHashFromReader(reader), this);
        }	
		public override string QueryString
		{
			get
			{
				if (currentGroup == null ||currentGroup.Length==0 || currentGroup==" ")
                {
                    return base.QueryString;
                }
                else 
                {
                    // With group "12" this gives " WHERE ItemGroup=", then the Group value, then "
                    // AND idparent=12"; the text is inserted as it stands.
                    return " WHERE ItemGroup=" + Group + " AND idparent=" + currentGroup;
                }
			}
		}
        /// <summary>
        /// Keeps only items of the given type, detaching their sub-items, reparenting them here and
        /// making them visible. Anything added to DirtyItemList during the loop goes to a temporary
        /// list, which is dropped when the old list is restored.
        /// </summary>
        public override ItemList PurifyItems(ItemList toclean, Type type)
        {
            ItemList oldlist = DirtyItemList;
            DirtyItemList = new ItemList();
            ItemList purified = new ItemList();
            foreach (Item i in toclean)
            {
				if ( type.IsInstanceOfType(i) )
				{
					i.SubItem = null;
                    i.SetParent(this);
                    i.Visible = true;
                    purified.Add(i);
                }
            }

            DirtyItemList = oldlist;
            return purified;
        }
		public override void SortList(ItemList list)
		{
			// Items is replaced entirely; each element must be a ContactItem, or the foreach cast
			// throws InvalidCastException.
			Items = new ItemList ();
			foreach( ContactItem contact in list )
			{
				AddChild(contact);
			}
			
			SortChild(new ContactComparer());
		}

        /// <summary>
        /// Returns the first contact, in current Items order, whose Match accepts the address; a
        /// null address or no match gives null.
        /// </summary>
        public ContactItem FindContact(MailAddress ma)
        {
            if (ma == null) {
                return null;
            }
            foreach (ContactItem con in Items) {
                if (con.Match(ma)) {
                    return con;
                }
            }
            return null;
        }





        /// <summary>
        /// Checks the plus box (only when it has a width) and then the item rectangle, each only if
        /// the item is visible to itself and to the control; children are searched only when the
        /// node is expanded.
        /// </summary>
        public override IItem HitTest(MyOE.UI.Controls.ListCtrl ctrl, int x, int y)
        {
            if (_PlusBox.Width > 0)
            {
                if (_PlusBox.Contains(new Point(x, y)) && Visible && ctrl.QueryItemVisible(this))
                {
                    return this;
                }
            }
            if (ItemRectangle.Contains(x, y) && Visible && ctrl.QueryItemVisible(this))
            {
                return this;
            }
            if (this.SubItem != null && SubItem.Count > 0 && (!Collapsed))
            {
                // A child holding mouse capture wins regardless of position, scanning from the
                // last child back; otherwise the first child whose own HitTest hits is returned.
                for (int i = this.SubItem.Count - 1; i >= 0; i--)
                {
                    IItem item = (IItem)SubItem[i];
                    if (item.MouseCapture)
                    {
                        return item;
                    }
                }
                for (int i = 0; i < this.SubItem.Count; i++)
                {
                    Item item = (Item)SubItem[i];
                    IItem result = item.HitTest(ctrl, x, y);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }
    }
}
