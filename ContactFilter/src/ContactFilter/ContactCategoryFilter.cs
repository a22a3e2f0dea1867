/*
 * Filters messages by the address-book category of their sender. The category ID is kept as a
 * string in the Parameter store, and Match resolves the sender's address to a contact and compares
 * that contact's category ID with it. Pane lets the user pick from all contact categories.
 */
using System;
using System.Collections.Generic;
using MyOE.Plugins;
using MyOE.Data.Messages;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Contacts;
using MyOE.Data.Messages.Categories;
using MyOE.UI.Controls;

namespace ContactFilter
{
	public class ContactCategoryFilter : MatchFilter, IPaneGUIProvider
	{
	#region IPaneGUIProvider Members

		public event EventHandler PaneChange;
		public UserControl Pane
		{
			get
			{
				List<IItem> itemlist = new List<IItem>();
				foreach (ICategoryItem item in GlobalRepositories.ContactCategories.GetFlatList())
				{
					itemlist.Add(item);
				}

				FilterEffects.ItemChooseControl ctl = new FilterEffects.ItemChooseControl(itemlist);
				ctl.CurrentItem = GlobalRepositories.ContactCategories.FindFirstChildMatchingValue("id", CategoryID);
				ctl.Label = "Message from contacts of this category:";
				ctl.SelectedIndexChanged += delegate
				{
					// A selection stores the new ID, returns focus to the control and notifies
					// listeners so the host can refresh.
					CategoryID = ctl.CurrentItem.ID;
					ctl.Focus();
					if (PaneChange != null)
						PaneChange(this, EventArgs.Empty);
				};
				ctl.cmbFolders.GotFocus += delegate(object sender, EventArgs e)
				{
					if (PaneChange != null)
						PaneChange(this, EventArgs.Empty);
				};

				return ctl;
			}
		}

		public override bool Match(IMessageItem item)
		{
			// Only the From address is consulted; a sender with no matching contact never matches.
			ContactItem cnt = ContactItem.FromMail(item.From.Mail);

			if (cnt == null)
			{
				return false;
			}

			if (cnt.Category.ID == CategoryID)
			{
				return true;
			}
			return false;
		}

		public override string Description
		{
			get
			{
				// The category is looked up by ID on every read, so a removed category shows the
				// invalid text instead of failing.
				CategoryItem cat = GlobalRepositories.ContactCategories.FindFirstChildMatchingValue("id", CategoryID) as CategoryItem;
				if (cat == null) 
					return "Invalid contact category! removed?";
						
				return "Message from contact of category : " + cat.Name;
			}
		}

		public override string Title
		{
			get { return Description; }
		}

		public string CategoryID
		{
			get
			{
				return Parameter["categoryid"];
			}
			set
			{
				Parameter["categoryid"] = value;
			}
		}
		#endregion
	}
}
