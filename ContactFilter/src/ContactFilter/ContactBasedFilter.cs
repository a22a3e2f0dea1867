/*
 * Defines a message filter tied to one address-book contact. The contact's ID and the header field
 * to test are kept in the Parameter store, and the contact object is looked up lazily from that
 * ID. Match succeeds when any of the contact's addresses matches the chosen field of a mail
 * message. Description and Title build readable text from the same contact and field, and Pane
 * offers a picker over every contact that writes the choice back through Contact.
 */
using System;
using System.Collections.Generic;
using MyOE.Plugins;
using MyOE.Data.Messages;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Contacts;
using Common;
using MyOE.UI.Controls;

namespace ContactFilter
{
	public class ContactBasedFilter : MatchFilter, IPaneGUIProvider
	{
		/// <summary>
		/// Cache for the resolved contact; null means the next Contact read looks it up again from
		/// the stored ID.
		/// </summary>
		public IContactItem _contact = null;

		public IContactItem Contact
		{
			get
			{
				if (_contact == null)
				{
					_contact = PluginHelper.Contacts.FromID(Parameter["contactfilter.contactid"]);
				}

				return _contact;
			}
			set
			{
				// Assigning null only clears the cache: the stored ID stays, so the next read
				// resolves that ID again.
				_contact = value;
				if (value != null)
					Parameter["contactfilter.contactid"] = value.ID;
			}
		}

		public override string Description
		{
			get {
				if (Contact == null)
					return "Invalid contact!";
				string desc = "Message " + Util.GetMatchFieldDescription(MatchField) + " " + Contact.Firstname + " " + Contact.Name + " (";
				if (Contact.Email != null)
					desc += string.Join(", ", Contact.Email);
				// add emails from sub items
				if (Contact.SubItem != null)
				{
					// Sub-contacts' addresses are appended only to this text; Match itself tests
					// Contact.Email alone.
					foreach (IContactItem item in Contact.GetFlatList())
					{
						if (item.Email != null && item.Email.Length > 0)
						{
							desc += ", " + string.Join(", ", item.Email);
						}
					}
				}
				desc += ")";

				return desc;
			}
		}

		public Common.Util.MatchField MatchField
		{
			get
			{
				try
				{
					return (Common.Util.MatchField)int.Parse(Parameter["mail.matchfield"]);
				}
				catch (Exception)
				{
					// An unparsable stored value is overwritten with "0" so later reads parse
					// cleanly, and From is reported.
					Parameter["mail.matchfield"] = "0";
					return Common.Util.MatchField.From;
				}
			}
			set
			{
				Parameter["mail.matchfield"] = ((int)value).ToString();
			}
		}

		public override bool Match(IMessageItem item)
		{
			if (Contact == null)
				return false;

			if (!item.IsMail) return false;

			// Returns on the first address that matches, so a contact with several addresses needs
			// only one hit.
			foreach (string email in Contact.Email)
			{
				if (Common.Util.Match(item, MatchField, email))
					return true;
			}

			return false;
		}

		public override string Title
		{
			get {
				if (Contact == null)
					return "Invalid contact!";
				return "Message " + Util.GetMatchFieldDescription(MatchField) + " " + Contact.Firstname + " " + Contact.Name;
			}
		}

#region IPaneGUIProvider Members

		public event EventHandler PaneChange;
		public UserControl Pane
		{
			get
			{
				// create object list of contacts
				List<MyOE.UI.Controls.IItem> itemlist = new List<MyOE.UI.Controls.IItem>();
				foreach (IContactItem item in GlobalRepositories.Contacts.GetFlatList())
				{
					itemlist.Add(item);
				}

				// Each read of Pane builds a fresh control; picking an item sets Contact, which
				// also stores its ID.
				FilterEffects.ItemChooseControl ctl = new FilterEffects.ItemChooseControl(itemlist);
				ctl.CurrentItem = Contact;
				ctl.Label = "Message " + Util.GetMatchFieldDescription(MatchField) + " this contact:";
				ctl.SelectedIndexChanged += delegate
				{
					Contact = ctl.CurrentItem as IContactItem;
				};
				ctl.cmbFolders.GotFocus += delegate(object sender, EventArgs e)
				{
					if (PaneChange != null)
						PaneChange(this, EventArgs.Empty);
				};
				return ctl;
			}
		}

#endregion
	}
}
