namespace MyOE.UI.Controls
{
    partial class ContactPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactPanel));
            this.contactContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendMailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.categoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editCategoriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mergeContactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeFromThisGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.viewMessagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fromThisContactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sentToThisContactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainToolbar = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.searchStripTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.quickAddToolstripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.delteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.goToTodayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.weekviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.monthviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.leftPanel = new System.Windows.Forms.Panel();
            this.contactGroups = new MyOE.UI.Controls.ListCtrl();
            this.groupContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createNewGroupMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ContactList = new MyOE.UI.Controls.ContactListControl();
            this.contactContextMenuStrip.SuspendLayout();
            this.mainToolbar.SuspendLayout();
            this.mainMenu.SuspendLayout();
            this.leftPanel.SuspendLayout();
            this.groupContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contactContextMenuStrip
            // 
            this.contactContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.sendMailToolStripMenuItem,
            this.toolStripSeparator1,
            this.categoryToolStripMenuItem,
            this.mergeContactToolStripMenuItem,
            this.removeFromThisGroupToolStripMenuItem,
            this.createGroupToolStripMenuItem,
            this.toolStripSeparator3,
            this.viewMessagesToolStripMenuItem,
            this.toolStripSeparator2,
            this.deleteToolStripMenuItem});
            this.contactContextMenuStrip.Name = "contextMenuStrip1";
            this.contactContextMenuStrip.Size = new System.Drawing.Size(204, 198);
            this.contactContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip1Opening);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.OpenToolStripMenuItemClick);
            // 
            // sendMailToolStripMenuItem
            // 
            this.sendMailToolStripMenuItem.Name = "sendMailToolStripMenuItem";
            this.sendMailToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.sendMailToolStripMenuItem.Text = "Send mail";
            this.sendMailToolStripMenuItem.Click += new System.EventHandler(this.SendMailToolStripMenuItemClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(200, 6);
            // 
            // categoryToolStripMenuItem
            // 
            this.categoryToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editCategoriesToolStripMenuItem});
            this.categoryToolStripMenuItem.Name = "categoryToolStripMenuItem";
            this.categoryToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.categoryToolStripMenuItem.Text = "Category";
            // 
            // editCategoriesToolStripMenuItem
            // 
            this.editCategoriesToolStripMenuItem.Name = "editCategoriesToolStripMenuItem";
            this.editCategoriesToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.editCategoriesToolStripMenuItem.Text = "Edit categories...";
            this.editCategoriesToolStripMenuItem.Click += new System.EventHandler(this.EditCategoriesToolStripMenuItemClick);
            // 
            // mergeContactToolStripMenuItem
            // 
            this.mergeContactToolStripMenuItem.Name = "mergeContactToolStripMenuItem";
            this.mergeContactToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.mergeContactToolStripMenuItem.Text = "Merge contact";
            this.mergeContactToolStripMenuItem.Click += new System.EventHandler(this.MergeContactToolStripMenuItemClick);
            // 
            // removeFromThisGroupToolStripMenuItem
            // 
            this.removeFromThisGroupToolStripMenuItem.Name = "removeFromThisGroupToolStripMenuItem";
            this.removeFromThisGroupToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.removeFromThisGroupToolStripMenuItem.Text = "Remove from this group";
            this.removeFromThisGroupToolStripMenuItem.Click += new System.EventHandler(this.removeFromThisGroupToolStripMenuItem_Click);
            // 
            // createGroupToolStripMenuItem
            // 
            this.createGroupToolStripMenuItem.Name = "createGroupToolStripMenuItem";
            this.createGroupToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.createGroupToolStripMenuItem.Text = "Create Group";
            this.createGroupToolStripMenuItem.Click += new System.EventHandler(this.createGroupToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(200, 6);
            // 
            // viewMessagesToolStripMenuItem
            // 
            this.viewMessagesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fromThisContactToolStripMenuItem,
            this.sentToThisContactToolStripMenuItem});
            this.viewMessagesToolStripMenuItem.Name = "viewMessagesToolStripMenuItem";
            this.viewMessagesToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.viewMessagesToolStripMenuItem.Text = "View messages";
            // 
            // fromThisContactToolStripMenuItem
            // 
            this.fromThisContactToolStripMenuItem.Name = "fromThisContactToolStripMenuItem";
            this.fromThisContactToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.fromThisContactToolStripMenuItem.Text = "From this contact";
            this.fromThisContactToolStripMenuItem.Click += new System.EventHandler(this.fromThisContactToolStripMenuItem_Click);
            // 
            // sentToThisContactToolStripMenuItem
            // 
            this.sentToThisContactToolStripMenuItem.Name = "sentToThisContactToolStripMenuItem";
            this.sentToThisContactToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.sentToThisContactToolStripMenuItem.Text = "Sent to this contact";
            this.sentToThisContactToolStripMenuItem.Click += new System.EventHandler(this.sentToThisContactToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(200, 6);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItemClick);
            // 
            // mainToolbar
            // 
            this.mainToolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator10,
            this.searchStripTextBox,
            this.quickAddToolstripButton,
            this.toolStripSeparator16,
            this.deleteToolStripButton});
            this.mainToolbar.Location = new System.Drawing.Point(0, 0);
            this.mainToolbar.Name = "mainToolbar";
            this.mainToolbar.Size = new System.Drawing.Size(556, 25);
            this.mainToolbar.TabIndex = 7;
            this.mainToolbar.Text = "toolStrip1";
            this.mainToolbar.Visible = false;
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.toolStripSeparator10.MergeIndex = 1;
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(6, 25);
            // 
            // searchStripTextBox
            // 
            this.searchStripTextBox.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.searchStripTextBox.MergeIndex = 2;
            this.searchStripTextBox.Name = "searchStripTextBox";
            this.searchStripTextBox.Size = new System.Drawing.Size(200, 25);
            this.searchStripTextBox.TextChanged += new System.EventHandler(this.SearchStripTextBoxTextChanged);
            // 
            // quickAddToolstripButton
            // 
            this.quickAddToolstripButton.Image = ((System.Drawing.Image)(resources.GetObject("quickAddToolstripButton.Image")));
            this.quickAddToolstripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.quickAddToolstripButton.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.quickAddToolstripButton.MergeIndex = 3;
            this.quickAddToolstripButton.Name = "quickAddToolstripButton";
            this.quickAddToolstripButton.Size = new System.Drawing.Size(83, 22);
            this.quickAddToolstripButton.Text = "Quick Add";
            this.quickAddToolstripButton.Click += new System.EventHandler(this.QuickAddToolstripButtonClick);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.toolStripSeparator16.MergeIndex = 4;
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            this.toolStripSeparator16.Size = new System.Drawing.Size(6, 25);
            // 
            // deleteToolStripButton
            // 
            this.deleteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.deleteToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("deleteToolStripButton.Image")));
            this.deleteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.deleteToolStripButton.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.deleteToolStripButton.MergeIndex = 5;
            this.deleteToolStripButton.Name = "deleteToolStripButton";
            this.deleteToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.deleteToolStripButton.Text = "Delete Item";
            this.deleteToolStripButton.Click += new System.EventHandler(this.DeleteToolStripMenuItemClick);
            // 
            // mainMenu
            // 
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolStripMenuItem1,
            this.viewToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.debugToolStripMenuItem});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(556, 24);
            this.mainMenu.TabIndex = 8;
            this.mainMenu.Text = "mainMenu";
            this.mainMenu.Visible = false;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripSeparator8,
            this.delteToolStripMenuItem});
            this.toolStripMenuItem1.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(39, 20);
            this.toolStripMenuItem1.Text = "Edit";
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("cutToolStripMenuItem.Image")));
            this.cutToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.cutToolStripMenuItem.Text = "Cut";
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripMenuItem.Image")));
            this.copyToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("pasteToolStripMenuItem.Image")));
            this.pasteToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(104, 6);
            // 
            // delteToolStripMenuItem
            // 
            this.delteToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.delteToolStripMenuItem.Name = "delteToolStripMenuItem";
            this.delteToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.delteToolStripMenuItem.Text = "Delete";
            this.delteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItemClick);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.goToTodayToolStripMenuItem,
            this.toolStripSeparator9,
            this.weekviewToolStripMenuItem,
            this.monthviewToolStripMenuItem});
            this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // goToTodayToolStripMenuItem
            // 
            this.goToTodayToolStripMenuItem.Name = "goToTodayToolStripMenuItem";
            this.goToTodayToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.goToTodayToolStripMenuItem.Text = "Go to today";
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(134, 6);
            // 
            // weekviewToolStripMenuItem
            // 
            this.weekviewToolStripMenuItem.Name = "weekviewToolStripMenuItem";
            this.weekviewToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.weekviewToolStripMenuItem.Text = "Week view";
            // 
            // monthviewToolStripMenuItem
            // 
            this.monthviewToolStripMenuItem.Name = "monthviewToolStripMenuItem";
            this.monthviewToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.monthviewToolStripMenuItem.Text = "Month view";
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // debugToolStripMenuItem
            // 
            this.debugToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.debugToolStripMenuItem.Name = "debugToolStripMenuItem";
            this.debugToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.debugToolStripMenuItem.Text = "Debug";
            this.debugToolStripMenuItem.Visible = false;
            // 
            // leftPanel
            // 
            this.leftPanel.BackColor = System.Drawing.SystemColors.Window;
            this.leftPanel.Controls.Add(this.contactGroups);
            this.leftPanel.Location = new System.Drawing.Point(3, 46);
            this.leftPanel.Name = "leftPanel";
            this.leftPanel.Size = new System.Drawing.Size(263, 349);
            this.leftPanel.TabIndex = 9;
            // 
            // contactGroups
            // 
            this.contactGroups.AllowDrop = true;
            this.contactGroups.CausesValidation = false;
            this.contactGroups.ContextMenuStrip = this.groupContextMenuStrip;
            this.contactGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contactGroups.HighlightedItem = null;
            this.contactGroups.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.contactGroups.Location = new System.Drawing.Point(0, 0);
            this.contactGroups.MovableItem = true;
            this.contactGroups.Name = "contactGroups";
            this.contactGroups.NDrawColumn = ((uint)(1u));
            this.contactGroups.Size = new System.Drawing.Size(263, 349);
            this.contactGroups.TabIndex = 0;
            this.contactGroups.ItemLeftClick += new MyOE.UI.Controls.ItemHandler(this.OnContactCategoriesClick);
            this.contactGroups.ItemDoubleLeftClick += new MyOE.UI.Controls.ItemHandler(this.OnContactGroupDoubleClick);
            // 
            // groupContextMenuStrip
            // 
            this.groupContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createNewGroupMenuItem,
            this.toolStripSeparator4,
            this.editToolStripMenuItem,
            this.removeToolStripMenuItem});
            this.groupContextMenuStrip.Name = "contextMenuStrip2";
            this.groupContextMenuStrip.Size = new System.Drawing.Size(153, 98);
            this.groupContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnContactGroupContextMenuOpening);
            // 
            // createNewGroupMenuItem
            // 
            this.createNewGroupMenuItem.Name = "createNewGroupMenuItem";
            this.createNewGroupMenuItem.Size = new System.Drawing.Size(152, 22);
            this.createNewGroupMenuItem.Text = "Create group...";
            this.createNewGroupMenuItem.Click += new System.EventHandler(this.createGroupToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(149, 6);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.editToolStripMenuItem.Text = "Edit";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.OnEditContactGroup);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.OnRemoveContactGroup);
            // 
            // ContactList
            // 
            this.ContactList.AllowDrop = true;
            this.ContactList.CausesValidation = false;
            this.ContactList.ContextMenuStrip = this.contactContextMenuStrip;
            this.ContactList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ContactList.HighlightedItem = null;
            this.ContactList.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ContactList.Location = new System.Drawing.Point(0, 0);
            this.ContactList.MovableItem = true;
            this.ContactList.Name = "ContactList";
            this.ContactList.NDrawColumn = ((uint)(1u));
            this.ContactList.Size = new System.Drawing.Size(556, 451);
            this.ContactList.TabIndex = 1;
            this.ContactList.QueryVisible += new MyOE.UI.Controls.QueryVisibleHandler(this.OnQueryContactVisible);
            this.ContactList.DoubleClick += new System.EventHandler(this.ContactListDoubleClick);
            // 
            // ContactPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.leftPanel);
            this.Controls.Add(this.mainToolbar);
            this.Controls.Add(this.mainMenu);
            this.Controls.Add(this.ContactList);
            this.Name = "ContactPanel";
            this.Size = new System.Drawing.Size(556, 451);
            this.contactContextMenuStrip.ResumeLayout(false);
            this.mainToolbar.ResumeLayout(false);
            this.mainToolbar.PerformLayout();
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.leftPanel.ResumeLayout(false);
            this.groupContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStripMenuItem editCategoriesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mergeContactToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem categoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem sendMailToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contactContextMenuStrip;
        public ContactListControl ContactList;
        private System.Windows.Forms.ToolStripMenuItem viewMessagesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fromThisContactToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sentToThisContactToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem createGroupToolStripMenuItem;
        private System.Windows.Forms.ToolStrip mainToolbar;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripTextBox searchStripTextBox;
        private System.Windows.Forms.ToolStripButton quickAddToolstripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripButton deleteToolStripButton;
        private System.Windows.Forms.MenuStrip mainMenu;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem delteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem goToTodayToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem weekviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem monthviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem debugToolStripMenuItem;
        private System.Windows.Forms.Panel leftPanel;
        private ListCtrl contactGroups;
        private System.Windows.Forms.ToolStripMenuItem removeFromThisGroupToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip groupContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createNewGroupMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    }
}
