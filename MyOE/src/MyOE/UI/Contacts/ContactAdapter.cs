using System;
using System.Collections.Generic;
using MyOE.Utils;
using MyOE.Data.Contacts;
using MyOE.Data.Contacts.Dialog;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using MyOE.UI.Controls;
using System.Windows.Forms;
using MyOE.Data;
using System.ComponentModel;


namespace MyOE.UI.Contacts
{
	class ContactAdapter
	{
        /// <summary>
        /// Show a contact dialog from a contact item.
        /// </summary>
        /// <param name="item">the contact item to info view.</param>
        internal static void ViewContact(Form parentForm, ContactItem item)
        {
            ItemList list = new ItemList();
            list.Add(item);
            ViewContact(parentForm, list);
        }

        /// <summary>
        /// Show a contact group dialog for every contact group in an ItemList.
        /// </summary>
        /// <param name="itemList">the ItemList from which to extract contact groups.</param>
        internal static void ViewContactGroup(Form ParentForm, ItemList itemList)
        {
            // Items that are not ContactGroupItem are skipped, so a mixed selection opens dialogs
            // only for the groups.
            foreach (MyOE.UI.Controls.IItem it in itemList)
            {
                Item item = (Item)it;
                if (item is ContactGroupItem)
                {
                    ContactGroupDialog groupDlg = new ContactGroupDialog();
                    groupDlg.ContactGroup = item as ContactGroupItem;
                    ParentForm.AddOwnedForm(groupDlg);
                    // Edits are committed when the dialog closes; dialogs are modeless and owned
                    // so they close with the parent.
                    groupDlg.CommitOnClose = true;
                    groupDlg.Show();
                }
            }
        }

        /// <summary>
        /// Show a contact dialog for every contact item in an ItemList.
        /// </summary>
        /// <param name="itemList">the ItemList from which to extract contact items.</param>
        internal static void ViewContact(Form ParentForm, ItemList itemList)
        {
            // The cast in foreach throws InvalidCastException if the list holds anything other
            // than ContactItem, such as a group.
            foreach (ContactItem item in itemList)
            {
                ContactViewDialog contactdlg = new ContactViewDialog();
                contactdlg.Contact = item;
                contactdlg.CommitOnClose = true;
                ParentForm.AddOwnedForm(contactdlg);
                contactdlg.Show();
            }
        }

        /// <summary>
        /// Delete contacts from an ItemList.
        /// </summary>
        /// <param name="itemList">the ItemList from which to extract contact items.</param>
        internal static void DeleteContacts(ItemList itemList)
        {
            // Each item is removed from the database first, then from its owner and the global
            // contact repository, so it disappears from every view.
            Action<IItem> Delete = delegate(IItem item)
            {
                ContactItem contact = item as ContactItem;
                contact.Owner.DeleteItemFromDB(contact);
                contact.Owner.RemoveItem(contact);
                GlobalRepositories.Contacts.RemoveItem(contact);
            };
            itemList.ForEach(Delete);
            // The list is emptied afterwards because every entry now refers to a deleted contact.
            itemList.Clear();
        }

        internal static void MergeContacts(ItemList itemList)
        {
            if (itemList.Count == 0)
                return;
            // The first item is the one kept; every other contact is folded into it and then
            // removed.
            ContactItem ogContact = itemList[0] as ContactItem;
            ItemList deleteArray = new ItemList();
            // Iterates over a copy so the caller's list is not walked while contacts are removed
            // from their owners.
            deleteArray.AddRange(itemList);
            foreach (ContactItem contact in deleteArray)
            {
                if (ogContact == contact)
                    continue;
                foreach (string strAddress in contact.Email)
                {
                    ogContact.AddMail(strAddress);
                }
                // Name, first name and image are only filled in where the kept contact has none,
                // so its own values always win.
                if (string.IsNullOrEmpty(ogContact.Name))
                    ogContact.Name = contact.Name;
                if (string.IsNullOrEmpty(ogContact.Firstname))
                    ogContact.Firstname = contact.Firstname;
                if (ogContact.ContactImage == null && contact.ContactImage != null)
                    ogContact.ContactImage = contact.ContactImage;
                ogContact.Commit();
                // Merged contacts are deleted from the database, their owner and
                // GlobalRepositories.Contacts, like DeleteContacts.
                contact.Owner.DeleteItemFromDB(contact);
                contact.Owner.RemoveItem(contact);
                GlobalRepositories.Contacts.RemoveItem(contact);
            }
        }

        /// <summary>
        /// Display the MyOE contact category edit dialog.
        /// </summary>
        internal static void EditContactCategories(Form parentForm)
        {
            MyOE.Data.Messages.Categories.Dialog.CategoryEdit c = new MyOE.Data.Messages.Categories.Dialog.CategoryEdit(GlobalRepositories.ContactCategories);
            parentForm.AddOwnedForm(c);
            c.ShowDialog();
        }

        /// <summary>
        /// Create a contact item from a MailAddress with the default contact category.
        /// </summary>
        /// <param name="mas">the MailAddress from which to create the item.</param>
        internal static void AddContactFromMailAddress(Form parentForm, MailAddress[] mas)
        {
            AddContactFromMailAddress(parentForm, mas, GlobalRepositories.ContactCategories.DefaultCategory);
        }

        /// <summary>
        /// Create a contact item from a MailAddress with a contact category.
        /// </summary>
        /// <param name="mas">the MailAddress from which to create the item.</param>
        internal static void AddContactFromMailAddress(Form parentForm, MailAddress[] mas, MyOE.Data.Messages.Categories.CategoryItem category)
        {
            // A null category falls back to the default contact category, as the quick create path
            // relies on.
            if (category == null)
                category = GlobalRepositories.ContactCategories.DefaultCategory;
            MyOE.Data.Contacts.Dialog.AddContactGUI gui = new MyOE.Data.Contacts.Dialog.AddContactGUI();
            gui.CurrentAddress = mas;
            gui.SetContactCategory(category);
            gui.ShowDialog(parentForm);
        }

        /// <summary>
        /// Inits the contact dialog with a mail address text.
        /// </summary>
        /// <param name="ParentForm">the parent window.</param>
        /// <param name="contact_text">the prefilled contact text.</param>
        internal static void CreateQuickContactDialog(Form ParentForm, string contact_text)
        {
            // Without an address there is nothing to build a contact from, so the user is told to
            // type one in the search field.
            if (string.IsNullOrEmpty(contact_text))
            {
                MessageBox.Show("You must type a contact mail address in the search field in order to create a contact from it"
                    , "Quick create contact", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            MailAddress m = new MailAddress(contact_text);
            ContactAdapter.AddContactFromMailAddress(ParentForm, new MailAddress[]{m},null);
        }

        /// <summary>
        /// Perfom the creation of a contact from a mail address.
        /// </summary>
        /// <param name="sender">the MyOE.UI.Controls.MenuItemEx</param>
        /// <param name="e">no EventArgs</param>
        protected static void OnAddToContactList(object sender, EventArgs e)
        {
            MyOE.UI.Controls.MenuItemEx me = sender as MyOE.UI.Controls.MenuItemEx;
            object[] data = me.Tag as object[];
            // The tag holds the addresses and, when built by GetAddContactMenu, the chosen
            // category as a second element.
            if (data.Length > 1)
                AddContactFromMailAddress(me.Owner.FindForm(), (MailAddress[])data[0], (Data.Messages.Categories.CategoryItem)data[1]);
            else
                AddContactFromMailAddress(me.Owner.FindForm(), (MailAddress[])data[0]);
        }

        /// <summary>
        /// Create the standard "Add contact to contact list" menu from a mail address.
        /// The menu item "AddToContactList" have the contact mail address stored as its "Tag".
        /// </summary>
        /// <param name="addresses">the mail addresses.</param>
        /// <returns>the menu popup.</returns>
        public static ContextMenuStrip GetAddContactMenu(Form parent, MailAddress[] addresses)
        {
            // Context menus
            ContextMenuStrip menu = new ContextMenuStrip();

            // "Add to contact list" item
            MenuItemEx add = new MenuItemEx("Add to Contact List");
            // One submenu entry per contact category; each carries the addresses and that category
            // in its tag for OnAddToContactList.
            foreach (MyOE.Data.Messages.Categories.CategoryItem c in GlobalRepositories.ContactCategories)
            {
                MyOE.UI.Controls.MenuItemEx cat = new MyOE.UI.Controls.MenuItemEx(c.Name, new EventHandler(OnAddToContactList), null, new object[] { addresses, c });
                cat.Image = ((IImageComboBoxItem)c).Image;
                add.Add(cat);
            }
            add.Add(new ToolStripSeparator());
            MyOE.UI.Controls.MenuItemEx editcat = new MyOE.UI.Controls.MenuItemEx("Edit categories...");
            editcat.Click += delegate(object sender, EventArgs e)
            {
                MyOE.Data.Messages.Categories.Dialog.CategoryEdit c = new MyOE.Data.Messages.Categories.Dialog.CategoryEdit(GlobalRepositories.ContactCategories);
                parent.AddOwnedForm(c); c.ShowDialog();
            };
            add.Add(editcat);
            menu.Items.Add(add);
            return menu;
        }

        /// <summary>
        /// Return the standard context menus fon MailAddress with standard actions.
        /// Like "Add contact to contact list".
        /// </summary>
        /// <param name="parent">the parent window (MainWindow)</param>
        /// <param name="mas">the mailaddress on which to work with.</param>
        /// <returns>the generated context menu.</returns>
        public static ContextMenuStrip CreateMenuForMailAddresses(Form parent, MailAddress[] mas)
        {
            // Keeps only addresses not yet matched to a contact; these decide whether "add" or
            // "view" actions are offered.
            List<MailAddress> newcontactarray = new List<MailAddress>();
            foreach (MailAddress ma in mas)
            {
                if (GlobalRepositories.Contacts.FindContact(ma) == null)
                    newcontactarray.Add(ma);
            }

            ContextMenuStrip menu = new ContextMenuStrip();
            if (newcontactarray.Count > 0)
            {
                ContextMenuStrip x = ContactAdapter.GetAddContactMenu(parent, newcontactarray.ToArray());
                // Only the first item of the built menu is moved across, which is the "Add to
                // Contact List" entry.
                menu.Items.Add(x.Items[0]);
                // Adding to an existing contact is offered only for a single new address, listing
                // contacts whose name matches it.
                if (newcontactarray.Count == 1)
                {
                    MenuItemEx addtoexisting = new MenuItemEx("Add as mail address to ...");
                    foreach (ContactItem c in GlobalRepositories.Contacts)
                    {
                        if (c.NameMatch(newcontactarray[0]))
                        {
                            MenuItemEx item = new MenuItemEx(c.DisplayName);
                            item.Tag = c;
                            item.Click += delegate(object sender, EventArgs e)
                            {
                                // The closure reads the target from the tag and the address from
                                // the list captured when the menu was built.
                                ContactItem target = (ContactItem)item.Tag;
                                target.AddMail(newcontactarray[0].Mail);
                                target.Commit();
                            };
                            addtoexisting.DropDownItems.Add(item);
                        }
                    }
                    // The submenu is added only when at least one contact matched, so an empty
                    // entry is never shown.
                    if (addtoexisting.DropDownItems.Count > 0)
                        menu.Items.Add(addtoexisting);
                }
            }
            else if (mas.Length == 1)
            {
                MenuItemEx ctc = new MenuItemEx("View contact informations...");
                ctc.Click += delegate(object sender, EventArgs e)
                {
                    ViewContact(parent, GlobalRepositories.Contacts.FindContact(mas[0]));
                };
                ctc.Tag = mas[0];
                menu.Items.Add(ctc);
                MenuItemEx viewfrom = new MenuItemEx("View message from this contact...",
                    new EventHandler(OnViewMailFromThisContact), null, GlobalRepositories.Contacts.FindContact(mas[0]).ID);
                MenuItemEx viewto = new MenuItemEx("View message sent to this contact...",
                    new EventHandler(OnViewMailToThisContact), null, GlobalRepositories.Contacts.FindContact(mas[0]).ID);
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(viewfrom);
                menu.Items.Add(viewto);
            }
            // Copy to clipboard is always offered, with all addresses passed to the handler as the
            // tag.
            MyOE.UI.Controls.MenuItemEx copyclipboard = new MenuItemEx("Copy to clipboard", new EventHandler(OnCopyContactToClipboard), null, mas);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(copyclipboard);
            return menu;
        }

        /// <summary>
        /// Display the "View message from this contact" dialog.
        /// </summary>
        /// <param name="sender">the MenuItemEx</param>
        /// <param name="e">no event data</param>
        private static void OnViewMailFromThisContact(object sender, EventArgs e)
        {
            FolderItem f = new FolderItem(new System.Collections.Hashtable(), GlobalRepositories.Folders);
            MyOE.UI.Controls.MenuItemEx me = (sender as MyOE.UI.Controls.MenuItemEx);
            IContactItem c = GlobalRepositories.Contacts.FromID( (string)(me.Tag));
            DisplayMessageRelatedToContact(c, true );
        }

        /// <summary>
        /// Display the "View message to this contact" dialog.
        /// </summary>
        /// <param name="sender">the MenuItemEx</param>
        /// <param name="e">no event data</param>
        private static void OnViewMailToThisContact(object sender, EventArgs e)
        {
            FolderItem f = new FolderItem(new System.Collections.Hashtable(), GlobalRepositories.Folders);
            MyOE.UI.Controls.MenuItemEx me = (sender as MyOE.UI.Controls.MenuItemEx);
            IContactItem c = GlobalRepositories.Contacts.FromID((string)(me.Tag));
            DisplayMessageRelatedToContact(c, false );
        }

        /// <summary>
        /// Copy to clipboard mail address objects passed as Tag for the sender
        /// </summary>
        /// <param name="sender">the MenuItemEx.</param>
        /// <param name="e">no event data.</param>
        private static void OnCopyContactToClipboard(object sender, EventArgs e)
        {
            MyOE.UI.Controls.MenuItemEx me = sender as MyOE.UI.Controls.MenuItemEx;
            MailAddress[] mas = me.Tag as MailAddress[];
            // Passing true keeps the text on the clipboard after the application exits.
            System.Windows.Forms.Clipboard.SetDataObject(MailAddress.ArrayToStringDisplay(mas), true);
        }

        /// <summary>
        /// Display a dialog for messages from/to a specific contact item.
        /// </summary>
        /// <param name="cnt">the contact item.</param>
        /// <param name="from">should the messages be from a contact \ to a contact ?</param>
        public static void DisplayMessageRelatedToContact(IContactItem cnt, bool from)
        {
            // Builds a transient search folder whose repository class selects messages from or to
            // the contact whose ID is in Data.
            FolderItem f = new FolderItem(new System.Collections.Hashtable(),GlobalRepositories.Folders);
            f.Data = ((IItem)cnt).ID;
            if (from)
                f.ClassName = typeof(FromContactMessageRepository).FullName;
            else
                f.ClassName = typeof(ToContactMessageRepository).FullName;
            if (from)
                f.Caption = "from " + cnt.DisplayName;
            else
                f.Caption = "to " + cnt.DisplayName;
            f.DisplaySpam = false;
            f.Icon = "";
            f.ItemsDisplayMode = Data.DisplayMode.SimpleView;
            f.ItemsGroupingType = Data.GroupingType.WithoutGrouping;
            f.ItemsSortOrder = System.Windows.Forms.SortOrder.Ascending;
            // The folder is selected first, then registered as a search folder.
            MainWindow.Instance.SelectFolderItem(f);
            GlobalRepositories.Folders.AddSearchFolder( f );
        }

        /// <summary>
        /// Create a contact group from a list of IItem, filter out only contact.
        /// </summary>
        /// <param name="itemList">the items from which to cretae a contact group.</param>
        internal static void CreateContactGroup(ItemList itemList)
        {
            ContactGroupDialog dlg = new ContactGroupDialog();
            MainWindow.Instance.AddOwnedForm(dlg);
            // The group is added to the repository only when the dialog is confirmed with OK;
            // cancelling discards it.
            ContactGroupItem cgroup = new ContactGroupItem(new System.Collections.Hashtable(), GlobalRepositories.ContactGroups);
            List<ContactItem> contactlist = new List<ContactItem>();
            // Non-contact items in the selection are ignored.
            foreach (IItem item in itemList)
            {
                if (item is ContactItem)
                    contactlist.Add(item as ContactItem);
            }
            cgroup.Contacts = contactlist;
            dlg.ContactGroup = cgroup;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                GlobalRepositories.ContactGroups.Add(cgroup);
                GlobalRepositories.ContactGroups.AddChild(cgroup);
            }
        }

        public static void RemoveContactFromGroup(ContactGroupItem contactGroupItem, ItemList itemList)
        {
            foreach (ContactItem ci in itemList)
            {
                contactGroupItem.RemoveContact(ci);
                // The group is committed after each removal rather than once at the end.
                contactGroupItem.Commit();
            }
        }

        internal static void RemoveContactGroup(ItemList itemList)
        {
            // Mirrors DeleteContacts: database first, then the owner and the global group
            // repository.
            Action<IItem> Delete = delegate(IItem item)
            {
                ContactGroupItem group = item as ContactGroupItem;
                group.Owner.DeleteItemFromDB(group);
                group.Owner.RemoveItem(group);
                GlobalRepositories.ContactGroups.RemoveItem(group);
            };
            itemList.ForEach(Delete);
            itemList.Clear();
        }
    }
}
