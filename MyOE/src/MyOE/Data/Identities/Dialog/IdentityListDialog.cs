/*
 * Edits the poster identities of GlobalRepositories.Identities: picking one in the list copies its
 * fields into the panel, Save writes them back and Remove deletes it. An identity whose ID is "-1"
 * is treated as not yet stored, so Save adds it to the repository instead of committing it, and
 * Remove only drops it from the list.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MyOE.Data.Servers;

namespace MyOE.Data.Identities.Dialog
{
	/// <summary>
	/// The poster identities in a list, the selected one's caption, name, address, SMTP server and
	/// signature beside it, and whether it is the default identity. Save stores the fields (adding
	/// a new identity), Remove deletes it.
	/// </summary>
	public class IdentityListDialog : Form
	{
		IdentityRepository _identities = GlobalRepositories.Identities;
		PosterIdentityItem _current;
		ListBox list = new ListBox { Dock = DockStyle.Left, Width = 170, DisplayMember = "Caption", IntegralHeight = false };
		Panel fields = new Panel { Dock = DockStyle.Fill };
		TextBox caption = new TextBox(), name = new TextBox(), mail = new TextBox(), signature = DialogLayout.Text(true);
		ComboBox smtp = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		CheckBox isDefault = new CheckBox { Text = "Default identity" };

		public IdentityListDialog()
		{
			DialogLayout.Setup(this, "Identities", 540, 290);
			// The Fill-docked panel is added before the Left-docked list so that it docks last and
			// takes the space the list leaves.
			Controls.Add(fields);
			Controls.Add(list);
			fields.Size = new System.Drawing.Size(370, 250);
			int y = 10;
			DialogLayout.Row(fields, "Caption", caption, ref y);
			DialogLayout.Row(fields, "Name", name, ref y);
			DialogLayout.Row(fields, "Address", mail, ref y);
			DialogLayout.Row(fields, "SMTP server", smtp, ref y);
			DialogLayout.Row(fields, "Signature", signature, ref y);
			DialogLayout.Row(fields, "", isDefault, ref y);
			foreach (ServerItem s in GlobalRepositories.Servers.Items)
				if (s.ServerType == "smtp")
					smtp.Items.Add(s);
			FlowLayoutPanel foot = DialogLayout.Foot(this);
			CancelButton = DialogLayout.Button(foot, "Close", delegate { Close(); });
			DialogLayout.Button(foot, "Remove", OnRemove);
			DialogLayout.Button(foot, "Save", OnSave);
			// Add puts an unsaved identity in the list and selects it, which fills the fields
			// through SelectedIndexChanged; it reaches the repository only on Save.
			DialogLayout.Button(foot, "Add", delegate { list.SelectedIndex = list.Items.Add(new PosterIdentityItem(new Hashtable(), _identities) { Caption = "New identity" }); });
			list.SelectedIndexChanged += delegate { Fill(list.SelectedItem as PosterIdentityItem); };
			foreach (PosterIdentityItem i in _identities.Items)
				list.Items.Add(i);
			// With nothing selected the fields are disabled and _current is null, so Save and
			// Remove do nothing.
			Fill(null);
		}

		void Fill(PosterIdentityItem i)
		{
			_current = i;
			fields.Enabled = i != null;
			if (i == null)
				return;
			caption.Text = i.Caption;
			name.Text = i.Name;
			mail.Text = i.Mail;
			smtp.SelectedItem = i.SMTPServer;
			signature.Text = i.Signature;
			// The default identity is the one whose ID equals the "defaultidentity" parameter.
			isDefault.Checked = i.ID == GlobalRepositories.Parameter["defaultidentity"];
		}

		void OnSave(object sender, EventArgs e)
		{
			if (_current == null)
				return;
			_current.Caption = caption.Text;
			_current.Name = name.Text;
			_current.Mail = mail.Text;
			_current.SMTPServer = smtp.SelectedItem as ServerItem;
			_current.Signature = signature.Text;
			if (_current.ID == "-1")
			{
				_identities.Add(_current);
				_identities.AddChild(_current);
			}
			else
				_current.Commit();
			if (isDefault.Checked)
				_identities.DefaultIdentity = _current;
			// Setting the same item back into its slot makes the list redraw its caption.
			list.Items[list.SelectedIndex] = _current;
		}

		void OnRemove(object sender, EventArgs e)
		{
			if (_current == null)
				return;
			if (_current.ID != "-1")
				_identities.DeleteItemFromDB(_current);
			list.Items.Remove(_current);
		}
	}
}
