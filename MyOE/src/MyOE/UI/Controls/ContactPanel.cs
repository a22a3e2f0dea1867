/*
 * Shows contacts in ContactList next to a left list that merges the contact categories and contact
 * groups, and routes every menu, toolbar and shortcut action to ContactAdapter. Afterwards it
 * repaints or refreshes the affected list. Filtering happens per item in OnQueryContactVisible,
 * which reads the left list's selection and the search box, so any change to either only needs an
 * Invalidate. ContactList is attached to the contacts repository only in SetCurrentFolder, not in
 * the constructor. The contact context menu's category submenu is rebuilt each time the menu
 * opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using MyOE.Properties;

using MyOE.Adapter;

using MyOE.Data;
using MyOE.Data.Composite;
using MyOE.Data.Contacts;
using MyOE.Utils;
using MyOE.Data.Messages;
using MyOE.UI;
using MyOE.Data.Messages.Categories;
using MyOE.Data.Folders;
using MyOE.UI.Contacts;

namespace MyOE.UI.Controls
{
    public partial class ContactPanel : UserControl, IMyOEPanel
    {
        public ContactPanel()
        {
            // Must come first: contactGroups and the menu items used below are created here.
            InitializeComponent();

            // The left list's top-level items come from this array in order, so Items[0] is the
            // categories node and Items[1] the groups node.
            CompositeRepository compo = new CompositeRepository(new Repository[]{GlobalRepositories.ContactCategories, GlobalRepositories.ContactGroups});
            compo.AddView(this.contactGroups);
            ((ItemsGroupItem)compo.Items[0]).LinkCaption = "Edit...";
            ((ItemsGroupItem)compo.Items[0]).OnLinkClick += new EventHandler(this.EditCategoriesToolStripMenuItemClick);
            ((ItemsGroupItem)compo.Items[1]).LinkCaption = "Add...";
            ((ItemsGroupItem)compo.Items[1]).OnLinkClick += new EventHandler(this.createGroupToolStripMenuItem_Click);

            // Inserted only after the link setup above; inserting first would shift the indexes so
            // Items[0] became "All".
            MemoryContactGroupItem all = new MemoryContactGroupItem(new Hashtable(), compo);
            all.Label = "All";
            compo.Items.Insert(0, all);
        }

        void OnChangeCategoryFromContact(object sender, EventArgs e)
        {
            // The Tag holds the CategoryItem that ContextMenuStrip1Opening attached to this
            // submenu entry.
            ToolStripMenuItem subMenu = sender as ToolStripMenuItem;
            foreach (IItem i in this.ContactList.Selection)
            {
                Item item = (Item)i;
                // Selected items that are not contacts are skipped; each changed contact is
                // committed on its own.
                if (item is ContactItem)
                {
                    ((ContactItem)item).Category = subMenu.Tag as CategoryItem;
                    item.Commit();
                }
            }
        }

        void MergeContactToolStripMenuItemClick(object sender, EventArgs e)
        {
            // The list is refreshed afterwards so merged contacts redraw.
            ContactAdapter.MergeContacts(this.ContactList.Selection);
            ContactList.Refresh();
        }

        void DeleteToolStripMenuItemClick(object sender, EventArgs e)
        {
            ContactAdapter.DeleteContacts(this.ContactList.Selection);
            ContactList.Refresh();
        }

        void ContactListDoubleClick(object sender, EventArgs e)
        {
            OpenToolStripMenuItemClick(sender, e);
        }

        void ContextMenuStrip1Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With nothing selected the menu is cancelled and not shown.
            if (this.ContactList.Selection.Count == 0)
            {
                e.Cancel = true;
                return;
            }

            ContactItem ci = ContactList.Selection[0] as ContactItem;
            // "Remove from this group" is offered only while a contact group is selected on the
            // left; otherwise "Create Group" takes its place.
            if ((this.contactGroups.Selection.Count > 0) && (this.contactGroups.Selection[0] is ContactGroupItem))
            {
                this.removeFromThisGroupToolStripMenuItem.Visible = true;
                this.createGroupToolStripMenuItem.Visible = false;
            }
            else
            {
                this.removeFromThisGroupToolStripMenuItem.Visible = false;
                this.createGroupToolStripMenuItem.Visible = true;
            }

            // If the first selected item is not a contact, the method stops here, so the category
            // submenu and the merge/create enabling keep their last state.
            if (ci == null)
                return;

            // Clear also removes the "Edit categories..." entry, which is added back at the end.
            this.categoryToolStripMenuItem.DropDownItems.Clear();

            foreach (CategoryItem category in GlobalRepositories.ContactCategories)
            {
                ToolStripMenuItem subMenu = new ToolStripMenuItem(category.Name);
                Image image = category.Image;
                if (category.ColorVisible)
                    subMenu.Image = image;
                subMenu.Tag = category;
                subMenu.Click += new EventHandler(OnChangeCategoryFromContact);
                // The entry matching the contact's category by ID is checked; a contact without a
                // category gets no check.
                if (ci.Category != null)
                {
                    if (ci.Category.ID == category.ID)
                        subMenu.Checked = true;
                }
                this.categoryToolStripMenuItem.DropDownItems.Add(subMenu);
            }
            // Merging and grouping need at least two selected contacts.
            if (this.ContactList.Selection.Count > 1)
            {
                this.mergeContactToolStripMenuItem.Enabled = true;
                this.createGroupToolStripMenuItem.Enabled = true;
            }
            else
            {
                this.mergeContactToolStripMenuItem.Enabled = false;
                this.createGroupToolStripMenuItem.Enabled = false;
            }

            
            // With three categories the submenu ends up with five entries: three categories, a
            // separator and the edit entry; with none, only the edit entry.
            if (this.categoryToolStripMenuItem.DropDownItems.Count > 0)
                this.categoryToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
            this.categoryToolStripMenuItem.DropDownItems.Add(editCategoriesToolStripMenuItem);
        }

        void EditCategoriesToolStripMenuItemClick(object sender, EventArgs e)
        {
            ContactAdapter.EditContactCategories(this.ParentForm);
        }
        #region Toolbar
        void SearchStripTextBoxTextChanged(object sender, EventArgs e)
        {
            // Repainting reruns OnQueryContactVisible with the new text, which changes how many
            // rows show, hence the scrollbar update.
            ContactList.Invalidate();
            ContactList.AdjustScrollBar();
        }
        void QuickAddToolstripButtonClick(object sender, EventArgs e)
        {
            // The current search text is passed along to prefill the new contact.
            ContactAdapter.CreateQuickContactDialog(this.ParentForm, this.searchStripTextBox.Text);
        }
        #endregion
        void OpenToolStripMenuItemClick(object sender, EventArgs e)
        {
            ContactAdapter.ViewContact(this.ParentForm, ContactList.Selection);
        }

        void SendMailToolStripMenuItemClick(object sender, EventArgs e)
        {
            List<MailAddress> addrs = new List<MailAddress>();
            // Each selected item is cast to ContactItem; contacts with no address are skipped and
            // only the first address of the others is used.
            foreach (ContactItem contact in ContactList.Selection)
            {
                if (contact.MailAddress.Length > 0)
                {
                    addrs.Add(contact.MailAddress[0]);
                }
            }
            MessageAdapter.ComposeNewMail(addrs.ToArray());
        }

        private void fromThisContactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.ContactList.Selection.Count > 0)
            {
                ContactItem ci = ContactList.Selection[0] as ContactItem;
                // Only the first selected item is used; true asks for messages from the contact,
                // false for messages sent to it.
                ContactAdapter.DisplayMessageRelatedToContact(ci, true);
            }
        }

        private void sentToThisContactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.ContactList.Selection.Count > 0)
            {
                ContactItem ci = ContactList.Selection[0] as ContactItem;
                ContactAdapter.DisplayMessageRelatedToContact(ci, false);
            }
        }

        private void createGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ContactAdapter.CreateContactGroup(this.ContactList.Selection);
            this.contactGroups.Invalidate();
        }

        #region IMyOEPanel Members

        public MenuStrip MainMenu
        {
            get
            {
                return this.mainMenu;
            }
        }

        public ToolStrip ToolBar
        {
            get
            {
                return this.mainToolbar;
            }
        }

        public Control Control
        {
            get
            {
                return this;
            }
        }

        public bool SupportFolderItem(FolderItem folder)
        {
            // Matched by the folder's class name against the full type name of ContactRepository.
            return (folder.ClassName == typeof(ContactRepository).FullName);
        }

        public void SetCurrentFolder(FolderItem folder)
        {
            // Registers ContactList as a view of the global contacts repository.
            GlobalRepositories.Contacts.AddView(this.ContactList);
        }

        #endregion

        public Control LeftPanel
        {
            get
            {
                return this.leftPanel;
            }
        }

        #region IPanel Members

        public Image Image
        {
            get
            {
                return Resources.contact;
            }
        }

        public string Label
        {
            get
            {
                return "Contacts";
            }
        }

        public string Key
        {
            get
            {
                return "Contacts";
            }
        }

        public void ProcessShortCut(object sender, KeyEventArgs e)
        {
            // Ctrl+N builds a new contact on an empty Hashtable and opens it in the contact view.
            if ((e.KeyCode == Keys.N) && (e.Control))
            {
                ContactItem ci = new ContactItem(new Hashtable(), GlobalRepositories.Contacts);
                ContactAdapter.ViewContact(MainWindow.Instance, ci);
            }
            if (e.KeyCode == Keys.Delete)
            {
                // When a group is selected on the left, Delete removes the selected contacts from
                // that group; the return keeps them from also being deleted.
                if ((this.contactGroups.Selection.Count > 0) && (this.contactGroups.Selection[0] is ContactGroupItem))
                {
                    ContactAdapter.RemoveContactFromGroup(this.contactGroups.Selection[0] as ContactGroupItem, ContactList.Selection);
                    this.contactGroups.Invalidate();
                    this.ContactList.Invalidate();
                    return;
                }
                ContactAdapter.DeleteContacts(this.ContactList.Selection);
                this.ContactList.Invalidate();
            }
        }
        #endregion

        void OnQueryContactVisible(Item item, ref bool display)
        {
            // Each selected left item overwrites display, so with several selected the last one
            // decides.
            ContactItem current = item as ContactItem;
            foreach (IItem i in contactGroups.Selection)
            {
                Item column = (Item)i;
                if (column is ContactGroupItem)
                {
                    // For a group, the contact shows only if that group's Contacts collection
                    // contains it.
                    display = ((MemoryContactGroupItem)(column as ContactGroupItem)).Contacts.Contains(current);
                }
                if (column is CategoryItem)
                {
                    // For a category, the contact shows only if its category has the same ID;
                    // contacts without a category are hidden.
                    display = (current.Category != null) && ((column as CategoryItem).ID == current.Category.ID);
                }
            }
            // A non-empty search overrides the group or category result: the contact shows if its
            // name, first name or any mail address starts with the text, compared in lower case.
            // For example, "Jo" matches a first name "John".
            if (!string.IsNullOrEmpty(this.searchStripTextBox.Text))
            {
                display = false;
                string search = this.searchStripTextBox.Text.ToLower();

                if ((current.Name != null) && (current.Name.ToLower().StartsWith(search)))
                    display = true;

                if ((current.Firstname != null) && (current.Firstname.ToLower().StartsWith(search)))
                    display = true;

                foreach (MailAddress ma in current.MailAddress)
                {
                    if (!string.IsNullOrEmpty(ma.Mail) && ma.Mail.ToLower().StartsWith(search))
                        display = true;
                }
            }
        }

        void OnContactCategoriesClick(object sender, ListCtrlEventArgs e)
        {
            // Clearing the text also raises SearchStripTextBoxTextChanged; the contact selection
            // is dropped because the visible set changes.
            this.searchStripTextBox.Text = "";
            this.ContactList.DeselectAllItems();
            this.ContactList.Invalidate();
            this.ContactList.AdjustScrollBar();
        }

        void OnContactGroupDoubleClick(object sender, ListCtrlEventArgs e)
        {
            // The same dialog opens from a double click and from the Edit menu entry.
            ContactAdapter.ViewContactGroup(MainWindow.Instance, this.contactGroups.Selection);
        }

        void OnEditContactGroup(object sender, EventArgs e)
        {
            ContactAdapter.ViewContactGroup(MainWindow.Instance, this.contactGroups.Selection);
        }

        void OnRemoveContactGroup(object sender, EventArgs e)
        {
            // Does nothing when no group is selected.
            if (this.contactGroups.Selection.Count > 0)
            {
                ContactAdapter.RemoveContactGroup(this.contactGroups.Selection);
                this.contactGroups.Invalidate();
            }
        }

        void OnCreateGroup(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Creates a group from an empty contact list.
            ContactAdapter.CreateContactGroup(new ItemList());
        }

        private void removeFromThisGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Takes the first left-hand selection as the group; the menu opening logic shows this
            // entry only when that item is a ContactGroupItem.
            ContactAdapter.RemoveContactFromGroup(contactGroups.Selection[0] as ContactGroupItem, this.ContactList.Selection);
            this.contactGroups.Invalidate();
            this.ContactList.Invalidate();
        }

        void OnContactGroupContextMenuOpening(object sender, CancelEventArgs e)
        {
            // The group menu opens only when every selected left item is a contact group, so an
            // empty selection, a category or "All" cancels it.
            if (this.contactGroups.Selection.Count == 0)
            {
                e.Cancel = true;
            }
            foreach (IItem i in this.contactGroups.Selection)
            {
                Item cgi = (Item)i;
                if (!(cgi is ContactGroupItem))
                {
                    e.Cancel = true;
                }
            }
        }

        #region IPanel Members

        public IFolderItem DefaultFolder
        {
            // The default folder is the contact folder that the global folders repository returns.
            get { return GlobalRepositories.Folders.GetContactFolder(); }
        }

        public bool Highlighted
        {
            get { return false; }
        }
        #endregion
    }
}
