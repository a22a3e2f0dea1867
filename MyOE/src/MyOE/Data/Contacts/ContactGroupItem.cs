using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using MyOE.UI.Controls;

namespace MyOE.Data.Contacts
{
	/// <summary>
	/// A labelled list of contacts held in memory only (the panel's "All" entry).
	/// </summary>
	public class MemoryContactGroupItem : RepositoryItem
	{
		List<ContactItem> _contacts = new List<ContactItem>();

		public MemoryContactGroupItem(Hashtable table, Repository parent) : base(table, parent)
		{
		}

		public string Label
		{
			get { return Properties["label"] as string; }
			set { Properties["label"] = value; }
		}

		public virtual List<ContactItem> Contacts
		{
			get { return _contacts; }
			set { _contacts = value; }
		}

		public void RemoveContact(ContactItem contact)
		{
			List<ContactItem> list = Contacts;
			list.Remove(contact);
			Contacts = list;
		}

		/// <summary>
		/// Shows the label whatever the column.
		/// </summary>
		public override int DrawItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox)
		{
			g.DrawString(Label, _normalFont, normalTextBrush,
				new Rectangle(posx + indent + _IndentValue * column.Indent, posy, column.getWidth(ctrl), Height));
			return 1;
		}
	}

	/// <summary>
	/// A contact group row of "contactgroup": its contacts are stored as comma-joined contact ids.
	/// </summary>
	public class ContactGroupItem : MemoryContactGroupItem
	{
		public ContactGroupItem(Hashtable table, Repository parent) : base(table, parent)
		{
		}

		/// <summary>
		/// The stored ids resolved in GlobalRepositories.Contacts; ids of deleted contacts are dropped.
		/// </summary>
		public override List<ContactItem> Contacts
		{
			get
			{
				List<ContactItem> list = new List<ContactItem>();
				foreach (string id in ((Properties["contacts"] as string) ?? "").Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					ContactItem c = GlobalRepositories.Contacts[id] as ContactItem;
					if (c != null)
						list.Add(c);
				}
				return list;
			}
			set
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (ContactItem c in value)
					sb.Append(c.ID).Append(",");
				Properties["contacts"] = sb.ToString();
			}
		}
	}
}
