using System.Collections;
using MyOE.Data.Messages.Categories;
using MyOE.Utils;

namespace MyOE.Data.Contacts.Dialog
{
	/// <summary>
	/// The contact dialog filled from mail addresses: a new contact of the global contacts whose
	/// name comes from the first address's display name (the last word as name, the rest as first
	/// name) and whose addresses are all of them; OK adds it.
	/// </summary>
	public class AddContactGUI : ContactViewDialog
	{
		public AddContactGUI()
		{
			CommitOnClose = true;
		}

		public MailAddress[] CurrentAddress
		{
			set
			{
				ContactItem c = new ContactItem(new Hashtable(), GlobalRepositories.Contacts);
				string n = value[0].Name.Trim();
				int i = n.LastIndexOf(' ');
				c.Firstname = i > 0 ? n.Substring(0, i) : "";
				c.Name = n.Substring(i + 1);
				string[] mails = new string[value.Length];
				for (int k = 0; k < mails.Length; k++)
					mails[k] = value[k].Mail;
				c.Email = mails;
				Contact = c;
			}
		}

		public void SetContactCategory(CategoryItem category)
		{
			Contact.Category = category;
			Contact = Contact;
		}
	}
}
