/*
 * Builds the contact form in code with DialogLayout, loads a ContactItem into its fields through
 * Contact, and lets Save write the fields back on OK. Contact has to be set before OK, as Save
 * writes straight into the held contact. The category list is filled once, when the dialog is
 * constructed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MyOE.Data.Messages.Categories;

namespace MyOE.Data.Contacts.Dialog
{
	/// <summary>
	/// Shows and edits one contact: first name, name, addresses (one a line), category, comment and
	/// picture. OK copies the fields into the contact; with CommitOnClose it is also stored, a new
	/// contact (ID "-1") being added to its repository.
	/// </summary>
	public class ContactViewDialog : Form
	{
		public bool CommitOnClose;
		ContactItem _contact;
		TextBox firstname = new TextBox(), name = new TextBox(), mails = DialogLayout.Text(true), comment = DialogLayout.Text(true);
		ComboBox category = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" };
		PictureBox picture = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle, Height = 96 };

		public ContactViewDialog()
		{
			DialogLayout.Setup(this, "Contact", 420, 390);
			int y = 10;
			DialogLayout.Row(this, "First name", firstname, ref y);
			DialogLayout.Row(this, "Name", name, ref y);
			DialogLayout.Row(this, "Addresses", mails, ref y);
			DialogLayout.Row(this, "Category", category, ref y);
			DialogLayout.Row(this, "Comment", comment, ref y);
			DialogLayout.Row(this, "Picture", picture, ref y);
			picture.Width = 96;
			picture.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			picture.Click += OnPicture;
			// The No picture button sits at the left, 24 pixels below the top of the picture row,
			// and only empties the picture box.
			Button clear = new Button { Text = "No picture", Left = 8, Top = picture.Top + 24, AutoSize = true };
			clear.Click += delegate { picture.Image = null; };
			Controls.Add(clear);
			foreach (CategoryItem c in GlobalRepositories.ContactCategories)
				category.Items.Add(c);
			DialogLayout.OkCancel(this, Save);
		}

		public ContactItem Contact
		{
			get { return _contact; }
			set
			{
				_contact = value;
				Text = value.DisplayName;
				firstname.Text = value.Firstname;
				name.Text = value.Name;
				// One address per line of the multiline box.
				mails.Lines = value.Email;
				category.SelectedItem = value.Category;
				comment.Text = value.Comment;
				picture.Image = value.ContactImage;
			}
		}

		/// <summary>
		/// Clicking the picture picks an image file.
		/// </summary>
		void OnPicture(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Images|*.bmp;*.gif;*.jpg;*.jpeg;*.png" })
				if (dlg.ShowDialog(this) == DialogResult.OK)
					picture.Image = Image.FromFile(dlg.FileName);
		}

		void Save()
		{
			_contact.Firstname = firstname.Text;
			_contact.Name = name.Text;
			// Each line is trimmed, but blank lines stay as empty strings, so the array keeps one
			// entry per line.
			_contact.Email = Array.ConvertAll(mails.Lines, delegate(string s) { return s.Trim(); });
			_contact.Category = category.SelectedItem as CategoryItem;
			_contact.Comment = comment.Text;
			_contact.ContactImage = picture.Image;
			// Without CommitOnClose the contact object holds the edits but nothing is stored.
			if (!CommitOnClose)
				return;
			// ID "-1" marks a contact not yet stored; it is handed to its owner through Add and
			// AddChild instead of being committed.
			if (_contact.ID == "-1")
			{
				_contact.Owner.Add(_contact);
				_contact.Owner.AddChild(_contact);
			}
			else
				_contact.Commit();
			// The owner is invalidated after either path.
			_contact.Owner.Invalidate();
		}
	}
}
