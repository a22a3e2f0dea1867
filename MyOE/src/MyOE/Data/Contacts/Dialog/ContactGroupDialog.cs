using System.Collections.Generic;
using System.Windows.Forms;

namespace MyOE.Data.Contacts.Dialog
{
	/// <summary>
	/// Shows and edits a contact group: its label and which contacts belong to it (ticked in the
	/// list of all contacts). OK copies them into the group and, with CommitOnClose, commits it.
	/// </summary>
	public class ContactGroupDialog : Form
	{
		public bool CommitOnClose;
		ContactGroupItem _group;
		TextBox label = new TextBox();
		CheckedListBox members = new CheckedListBox { CheckOnClick = true, Height = 220, DisplayMember = "DisplayName" };

		public ContactGroupDialog()
		{
			DialogLayout.Setup(this, "Contact group", 360, 300);
			int y = 10;
			DialogLayout.Row(this, "Label", label, ref y);
			DialogLayout.Row(this, "Members", members, ref y);
			DialogLayout.OkCancel(this, Save);
		}

		public ContactGroupItem ContactGroup
		{
			get { return _group; }
			set
			{
				_group = value;
				label.Text = value.Label;
				members.Items.Clear();
				foreach (ContactItem c in GlobalRepositories.Contacts.GetFlatList())
					members.Items.Add(c, value.Contacts.Contains(c));
			}
		}

		void Save()
		{
			_group.Label = label.Text;
			List<ContactItem> list = new List<ContactItem>();
			foreach (ContactItem c in members.CheckedItems)
				list.Add(c);
			_group.Contacts = list;
			if (CommitOnClose)
			{
				_group.Commit();
				_group.Invalidate();
			}
		}
	}
}
