/*
 * Builds the main window entirely in code and hands each menu, tool bar and list event to the
 * static adapters. The window keeps four pieces of shared state: the repository behind the item
 * list, the calendar view on the right, the plug-in panel shown and the event repository last
 * loaded. Showing a folder and showing a calendar both go through ShowView, which unmerges any
 * panel's menus and empties the right side before the new view is put in. After each calendar
 * command LoadCalendar refills the shown calendar from a fresh event repository. Reloads asked for
 * from elsewhere are posted to the window's thread with BeginInvoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MyOE.Adapter;
using MyOE.Data;
using MyOE.Data.Archiving;
using MyOE.Data.Events;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using MyOE.Data.RSS;
using MyOE.UI.Controls;
using MyOE.UI.Progress;

namespace MyOE.UI
{
    /// <summary>
    /// The main window. Left: the folder tree, the calendars and a month picker. Right: the items
    /// of the selected folder over the preview, a panel (contacts) or a calendar view. Menus and
    /// tool bar hand each command to the adapters.
    /// </summary>
    public class MainWindow : Form
    {
        /// <summary>
        /// Set by the constructor, so it refers to the window constructed last.
        /// </summary>
        public static MainWindow Instance;
        /// <summary>
        /// Lives in the status strip and starts hidden.
        /// </summary>
        public ToolStripProgressBar ToolStripSynchronize = new ToolStripProgressBar();

        MenuStrip _menu = new MenuStrip();
        ToolStrip _toolBar = new ToolStrip();
        ToolStripTextBox _search = new ToolStripTextBox();
        SplitContainer _split = new SplitContainer();
        SplitContainer _mail = new SplitContainer();
        ListCtrl _folders = new ListCtrl();
        ListCtrl _calendars = new ListCtrl();
        CalendarControl.CalendarControl _picker = new CalendarControl.CalendarControl();
        ListCtrl _items = new ListCtrl();
        MessagePreviewControl _preview = new MessagePreviewControl();
        Calendar.ScheduleControl _schedule = new Calendar.ScheduleControl();
        Calendar.MonthCalendarControl _month = new Calendar.MonthCalendarControl();
        /// <summary>
        /// The calendar view on the right, or null while the item list or a panel is shown;
        /// OnDelete and LoadCalendar test it to tell which side they act on.
        /// </summary>
        Calendar.ICalendarView _calendar;
        /// <summary>
        /// Offered each folder before the item list is; the first panel whose SupportFolderItem
        /// accepts the folder takes it.
        /// </summary>
        IMyOEPanel[] _panels;
        /// <summary>
        /// The panel now shown, whose menu and tool bar are merged into the window's; null when
        /// none is.
        /// </summary>
        IMyOEPanel _panel;
        /// <summary>
        /// The repository behind the item list; disposed and replaced each time a folder is shown
        /// in the list.
        /// </summary>
        Repository _repository;
        /// <summary>
        /// The event repository LoadCalendar filled last, so the mouse-up commit stores changes to
        /// the very items the calendar shows.
        /// </summary>
        EventRepository _events;

        public MainWindow()
        {
            Instance = this;
            Text = Global.ApplicationTitle;
            Size = new Size(1100, 750);
            // With KeyPreview the form's OnKeyDown sees keys before the focused child does, which
            // lets a shown panel handle its shortcuts.
            KeyPreview = true;
            _panels = new IMyOEPanel[] { new ContactPanel() };

            _split.Dock = _mail.Dock = DockStyle.Fill;
            _folders.Dock = _items.Dock = _preview.Dock = _schedule.Dock = _month.Dock = DockStyle.Fill;
            _calendars.Dock = _picker.Dock = DockStyle.Bottom;
            _calendars.Height = 80;
            _picker.Height = 150;
            _mail.Orientation = Orientation.Horizontal;
            _items.NDrawColumn = 6;
            // Docking is laid out from the last control in the collection back to the first, so
            // _picker takes the very bottom, _calendars sits above it and _folders fills the rest.
            _split.Panel1.Controls.AddRange(new Control[] { _folders, _calendars, _picker });
            _mail.Panel1.Controls.Add(_items);
            _mail.Panel2.Controls.Add(_preview);
            _split.Panel2.Controls.Add(_mail);
            StatusStrip status = new StatusStrip();
            status.Items.Add(ToolStripSynchronize);
            ToolStripSynchronize.Visible = false;
            // Same docking rule: _menu is placed at the top first, the tool bar below it, the
            // status strip at the bottom, and _split fills what is left.
            Controls.AddRange(new Control[] { _split, status, _toolBar, _menu });
            MainMenuStrip = _menu;

            // Menu adds each top-level menu to the strip in call order, so File, Edit, View,
            // Message, Tools and Help appear left to right.
            Menu("File", Command("New mail", OnNewMailMessage, Keys.Control | Keys.N), Command("New event...", OnNewEvent, Keys.None),
                Command("Quick event...", OnQuickEvent, Keys.None), Command("New folder...", OnNewFolder, Keys.None),
                Command("Subscribe to a feed...", OnNewFeed, Keys.None), Command("New calendar source...", delegate { CalendarAdapter.CreateNewEventSourceItem(false); }, Keys.None),
                new ToolStripSeparator(), Command("Import OPML...", OnImportOpml, Keys.None), Command("Import message (.eml)...", OnImportMessage, Keys.None),
                Command("Archive now", delegate { ArchiveHelper.PerformArchiving(GlobalRepositories.Folders.GetFlatList()); }, Keys.None),
                new ToolStripSeparator(), Command("Exit", OnFileExit, Keys.None));
            Menu("Edit", Command("Delete", OnDelete, Keys.None), Command("Folder properties...", delegate { ShowFolderProperties(false); }, Keys.None),
                Command("Unsubscribe feed", OnUnsubscribe, Keys.None));
            ToolStripMenuItem view = Menu("View", Command("Messages", delegate { SelectFolderItem(SelectedFolder); }, Keys.None),
                Command("Calendar: days", delegate { ShowCalendar(_schedule); }, Keys.None), Command("Calendar: month", delegate { ShowCalendar(_month); }, Keys.None),
                Command("Sort ascending/descending", OnSortOrder, Keys.None), new ToolStripSeparator());
            foreach (GroupingType g in new GroupingType[] { GroupingType.None, GroupingType.Threaded, GroupingType.Date, GroupingType.From, GroupingType.Subject })
            {
                // The copy gives each delegate its own value; under C# language versions before 5
                // every delegate would otherwise see the loop's last value, Subject.
                GroupingType grouping = g;
                // The enum name becomes the text, e.g. "Group by Threaded".
                view.DropDownItems.Add(Command("Group by " + g, delegate { OnGrouping(grouping); }, Keys.None));
            }
            // MessageCommands builds new items on each call, so this menu and the list's context
            // menu never share an item.
            Menu("Message", MessageCommands());
            Menu("Tools", Command("Synchronize", OnSynchronize, Keys.F5), Command("Accounts...", delegate { ServerAdapter.ConfigureServerDialog(this); }, Keys.None),
                Command("Identities...", delegate { new MyOE.Data.Identities.Dialog.IdentityListDialog().ShowDialog(this); }, Keys.None),
                Command("Categories...", delegate { GuiInterface.FireCategoryListEdit(new ItemList()); }, Keys.None),
                Command("New filter...", delegate { MessageAdapter.CreateNewFilterGui(SelectedMessages, null); }, Keys.None),
                Command("Apply filters to this folder", delegate { if (_repository is MessageRepository) MessageAdapter.FilterRepositoryAsync((MessageRepository)_repository); }, Keys.None),
                Command("Preferences...", delegate { new MyOE.UI.Dialog.ConfigurationDialog().ShowDialog(this); }, Keys.None));
            // Added with no items.
            Menu("Help");

            _toolBar.Items.Add("New mail", null, OnNewMailMessage);
            _toolBar.Items.Add("Reply", null, OnReply);
            _toolBar.Items.Add("Reply all", null, OnReplyAll);
            _toolBar.Items.Add("Forward", null, OnForward);
            _toolBar.Items.Add("Delete", null, OnDelete);
            _toolBar.Items.Add("Synchronize", null, OnSynchronize);
            _toolBar.Items.Add("New event", null, OnNewEvent);
            _toolBar.Items.Add(new ToolStripSeparator());
            _toolBar.Items.Add(_search);
            _search.ToolTipText = "Search (Enter)";
            _search.Control.MinimumSize = new Size(150, 0); // Mono lays an empty tool strip text box out 0 wide
            _search.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter && _search.Text != "")
                {
                    // A search yields a folder: it is shown like any other folder and then added
                    // to the folder tree as a search folder.
                    FolderItem result = IndexingService.Instance.SearchItem(_search.Text);
                    SelectFolderItem(result);
                    GlobalRepositories.Folders.AddSearchFolder(result);
                }
            };

            GlobalRepositories.Folders.AddView(_folders);
            // Every change of folder selection redraws the right side through SelectFolderItem.
            _folders.SelectionChanged += delegate { SelectFolderItem(SelectedFolder); };
            GlobalRepositories.EventsSource.AddView(_calendars);
            // Clicking a calendar source keeps the calendar view already shown, else opens the day
            // view.
            _calendars.ItemLeftClick += delegate { ShowCalendar(_calendar ?? _schedule); };
            _calendars.ItemDoubleLeftClick += delegate(object sender, ListCtrlEventArgs e) { CalendarAdapter.EditEventSourceItem(e.Selection[0] as EventsSourceItem); };
            _picker.SelectionBegin = DateTime.Today;
            // Changing the picked dates reshows the calendar with a range rebuilt from the new
            // selection.
            _picker.SelectionChange += delegate { ShowCalendar(_calendar ?? _schedule); };

            _items.SelectionChanged += delegate
            {
                // The list leaves out the body (a feed item's content): the preview loads it.
                RepositoryItem item = _items.Selection.Count == 1 ? _items.Selection[0] as RepositoryItem : null;
                // With no item or several items selected, or a full item that is not an
                // IPreviewItem, the preview is cleared.
                _preview.Message = item == null ? null : item.GetFullItem() as IPreviewItem;
                // A previewed feed item counts as read.
                if (item is RSSItem && !((RSSItem)item).Read) { ((RSSItem)item).Read = true; item.Commit(); item.Invalidate(); }
            };
            _items.ItemDoubleLeftClick += delegate { GuiInterface.FireViewMessage(_items.Selection.Clone()); };
            _items.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Delete) OnDelete(sender, e); };
            ContextMenuStrip itemMenu = new ContextMenuStrip();
            // Rebuilt on every opening so the commands and the category menu match the repository
            // shown at that moment.
            itemMenu.Opening += delegate(object sender, System.ComponentModel.CancelEventArgs e)
            {
                itemMenu.Items.Clear();
                itemMenu.Items.AddRange(MessageCommands());
                if (_repository is MessageRepository)
                    itemMenu.Items.Add(((MessageRepository)_repository).GetCategoryMessageMenu());
                // The strip is empty when opening starts, and WinForms then sets Cancel to true;
                // clearing it lets the menu filled above appear.
                e.Cancel = false;
            };
            _items.ContextMenuStrip = itemMenu;

            ContextMenuStrip create = new ContextMenuStrip();
            create.Items.Add("New event...", null, OnNewEventAt);
            ContextMenuStrip edit = new ContextMenuStrip();
            edit.Items.Add("Open...", null, OnOpenEvent);
            edit.Items.Add("Delete", null, OnDelete);
            edit.Items.Add("Print...", null, delegate { CalendarAdapter.PrintCalendar(_calendar, false); });
            edit.Items.Add("Print preview...", null, delegate { CalendarAdapter.PrintCalendar(_calendar, true); });
            // Both calendar views share one create menu and one edit menu, whose commands act on
            // whichever of them is in _calendar.
            _schedule.CreateContextMenu = _month.CreateContextMenu = create;
            _schedule.EditContextMenu = _month.EditContextMenu = edit;
            _schedule.DoubleClick += OnOpenEvent;
            _month.DoubleClick += OnOpenEvent;
            // A move or resize marks the event dirty in the shown repository: store it when the mouse is let go.
            MouseEventHandler commit = delegate { if (_events != null) _events.Commit(); };
            _schedule.MouseUp += commit;
            _month.MouseUp += commit;

            // Message changes reach the plug-ins.
            GuiInterface.OnItemMarkedAsReadChange += Global.EventHost.FireMessageItemMarkedAsReadChange;
            GuiInterface.OnItemMarkedAsSpamChange += Global.EventHost.FireMessageItemMarkedAsSpamChange;
            GuiInterface.OnItemCategoryChange += Global.EventHost.FireMessageItemCategoryChange;
            GuiInterface.OnItemFolderChange += Global.EventHost.FireMessageItemFolderChange;

            ProgressManager.Init();
            // The list shown takes the messages (and feed items) a sync stored into it (or a filter moved into it); the calendar shown, a source's events.
            Global.EventHost.EndSynchronizationEvent += delegate { ReloadList(); return true; };
            // The Inbox is shown, and selected in the tree, so Edit > Folder properties and the archiving reminder's link find it.
            _folders.Selection.Add(GlobalRepositories.Folders.GetInbox());
            // The Inbox is read back from the selection, so a null Inbox shows nothing.
            SelectFolderItem(SelectedFolder);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The splash screen is closed only once the window is on screen, and PostInit runs
            // after that.
            SplashScreen.SplashScreen.CloseForm();
            Global.PostInit();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            Global.EventHost.FireMainWindowActivatedEvent();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Fired before the base call, so these handlers run ahead of FormClosed subscribers.
            Global.EventHost.FireMainWindowCloseEvent();
            base.OnFormClosed(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // The panel sees the key only after the base call has raised KeyDown, and only while a
            // panel is shown.
            if (_panel != null)
                _panel.ProcessShortCut(this, e);
        }

        /// <summary>
        /// Reloads the list shown and the calendar shown from the database, on the window's thread.
        /// </summary>
        public void ReloadList()
        {
            // Safe to call from a synchronization thread: it returns at once, and _repository is
            // checked when the delegate runs, not when it is posted.
            BeginInvoke((MethodInvoker)delegate { if (_repository != null) _repository.CreateListFromDB(); LoadCalendar(); });
        }

        /// <summary>
        /// Runs the call on the window's thread without waiting for it.
        /// </summary>
        public void DistantInvoke(Delegate method, object[] args)
        {
            BeginInvoke(method, args);
        }

        /// <summary>
        /// The menu is returned so View can be given more items after creation.
        /// </summary>
        ToolStripMenuItem Menu(string text, params ToolStripItem[] items)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            menu.DropDownItems.AddRange(items);
            _menu.Items.Add(menu);
            return menu;
        }

        /// <summary>
        /// Keys.None leaves the item without a shortcut.
        /// </summary>
        static ToolStripMenuItem Command(string text, EventHandler click, Keys keys)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
            item.ShortcutKeys = keys;
            return item;
        }

        /// <summary>
        /// Fresh items on each call because a ToolStripItem can belong to only one strip; adding it
        /// to another would remove it from the first.
        /// </summary>
        ToolStripItem[] MessageCommands()
        {
            return new ToolStripItem[] { Command("Open", delegate { GuiInterface.FireViewMessage(_items.Selection.Clone()); }, Keys.None),
                Command("Reply", OnReply, Keys.Control | Keys.R), Command("Reply all", OnReplyAll, Keys.Control | Keys.Shift | Keys.R),
                Command("Forward", OnForward, Keys.Control | Keys.F), Command("Print...", delegate { if (SelectedMessage != null) MessageAdapter.PrintMessage(SelectedMessage, false, true); }, Keys.None),
                Command("Print preview...", delegate { if (SelectedMessage != null) MessageAdapter.PrintMessage(SelectedMessage, true, true); }, Keys.None),
                Command("Save attachments...", delegate { if (SelectedMessage != null) MessageAdapter.SaveAllAttachment(SelectedMessage); }, Keys.None),
                Command("Create filter...", delegate { MessageAdapter.CreateNewFilterGui(SelectedMessages, null); }, Keys.None),
                Command("Delete", OnDelete, Keys.None) };
        }

        FolderItem SelectedFolder
        {
            // The first selected entry, or null when nothing is selected or it is not a
            // FolderItem.
            get { return _folders.Selection.Count > 0 ? _folders.Selection[0] as FolderItem : null; }
        }

        MessageItem SelectedMessage
        {
            get { return _items.Selection.Count > 0 ? _items.Selection[0] as MessageItem : null; }
        }

        ItemList SelectedMessages
        {
            // Keeps only MessageItems, so feed items are dropped; the list is empty when none are
            // selected.
            get
            {
                ItemList list = new ItemList();
                foreach (IItem item in _items.Selection)
                    if (item is MessageItem)
                        list.Add(item);
                return list;
            }
        }

        /// <summary>
        /// Shows the folder: in the panel that takes it, else its repository in the item list.
        /// </summary>
        public void SelectFolderItem(FolderItem folder)
        {
            if (folder == null)
                return;
            // The first panel to accept the folder is set up and its menus merged, and the method
            // returns before any repository is made.
            foreach (IMyOEPanel panel in _panels)
                if (panel.SupportFolderItem(folder))
                {
                    // ShowView comes first because it reverts the previous panel's merge and
                    // clears _panel; the new panel is stored only afterwards.
                    ShowView(panel.Control);
                    _panel = panel;
                    panel.Control.Dock = DockStyle.Fill;
                    panel.LeftPanel.Dock = DockStyle.Bottom;
                    // The panel's left part is docked under the tree at a third of the left pane's
                    // height.
                    panel.LeftPanel.Height = _split.Panel1.Height / 3;
                    _split.Panel1.Controls.Add(panel.LeftPanel);
                    panel.LeftPanel.Visible = true;
                    foreach (ToolStripItem t in panel.ToolBar.Items)
                        if (t is ToolStripTextBox)
                            ((ToolStripTextBox)t).Control.MinimumSize = new Size(150, 0); // as _search
                    // The panel's menu and tool bar items stay merged in until ShowView reverts
                    // them.
                    ToolStripManager.Merge(panel.MainMenu, _menu);
                    ToolStripManager.Merge(panel.ToolBar, _toolBar);
                    panel.SetCurrentFolder(folder);
                    return;
                }
            // List path: ShowView(null) puts the item list and preview back on the right.
            ShowView(null);
            // The old repository is disposed before the new one is made and attached to the list.
            if (_repository != null)
                _repository.Dispose();
            _repository = folder.CreateRepository();
            _repository.CurrentListCtrl = _items;
            _repository.AddView(_items);
            // The new list starts with nothing selected, so the preview is emptied.
            _preview.Message = null;
        }

        /// <summary>
        /// Puts the view (null: item list and preview) on the right, leaving the current panel.
        /// </summary>
        void ShowView(Control view)
        {
            if (_panel != null)
            {
                ToolStripManager.RevertMerge(_menu);
                ToolStripManager.RevertMerge(_toolBar);
                _panel.LeftPanel.Visible = false;
                _panel = null;
            }
            // The cast gives null for the list or a panel control, so _calendar is set only while
            // a calendar is shown.
            _calendar = view as Calendar.ICalendarView;
            _items.DeselectAllItems();
            // The right pane always holds exactly one view.
            _split.Panel2.Controls.Clear();
            _split.Panel2.Controls.Add(view ?? _mail);
        }

        void ShowCalendar(Calendar.ICalendarView view)
        {
            ShowView((Control)view);
            view.StartDate = _picker.SelectionBegin;
            // The range runs from the picker's first date to its last plus 27 days in month view,
            // 7 otherwise: with SelectionEnd on 1 March the month view ends 28 March and the day
            // view 8 March.
            view.EndDate = _picker.SelectionEnd.AddDays(view == _month ? 27 : 7);
            LoadCalendar();
        }

        void LoadCalendar()
        {
            // In list or panel view there is nothing to reload, so calendar commands may call this
            // at any time.
            if (_calendar == null)
                return;
            _calendar.Clear();
            // A new repository on each load, also kept in _events, so later commits reach the
            // events now shown.
            EventRepository events = _events = new EventRepository();
            // Only events within the view's dates are read.
            events.BeginDate = _calendar.StartDate;
            events.EndDate = _calendar.EndDate;
            events.CreateListFromDB();
            // Items that are not IAppointment are skipped.
            foreach (IItem item in events.Items)
                if (item is Calendar.IAppointment)
                    _calendar.Add((Calendar.IAppointment)item);
            ((Control)_calendar).Invalidate();
        }

        static string Ask(string question)
        {
            Form form = new Form();
            form.Text = question;
            form.Size = new Size(420, 100);
            TextBox text = new TextBox();
            text.Dock = DockStyle.Top;
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            form.Controls.AddRange(new Control[] { text, ok });
            form.AcceptButton = ok;
            // Null when the window is closed without OK or the text is empty; Enter presses OK
            // through AcceptButton.
            return form.ShowDialog() == DialogResult.OK && text.Text != "" ? text.Text : null;
        }

        public void OnNewMailMessage(object sender, EventArgs e)
        {
            MessageAdapter.ComposeNewMail(null);
        }

        public void OnNewEvent(object sender, EventArgs e)
        {
            CalendarAdapter.CreateNewEventGui();
            // The calendar is reloaded after the dialog closes; in list view this does nothing.
            LoadCalendar();
        }

        public void OnSynchronize(object sender, EventArgs e)
        {
            ProgressManager.AddAllAccount();
        }

        public void OnFileExit(object sender, EventArgs e)
        {
            Close();
        }

        void OnQuickEvent(object sender, EventArgs e)
        {
            // The typed sentence goes to CalendarAdapter as it stands; a cancelled question adds
            // nothing.
            string text = Ask("Quick event (e.g. \"lunch with Ann tomorrow at 12\")");
            if (text != null)
                CalendarAdapter.AddQuickEvent(text);
            LoadCalendar();
        }

        void OnNewEventAt(object sender, EventArgs e)
        {
            // The new event takes the time span of the calendar's first selected slot before the
            // editor opens.
            EventItem item = new EventItem(new EventRepository());
            item.BeginDate = _calendar.Selection[0].StartTime;
            item.EndDate = _calendar.Selection[0].EndTime;
            CalendarAdapter.EditEvent(item);
            LoadCalendar();
        }

        void OnOpenEvent(object sender, EventArgs e)
        {
            // Only a selection whose event is an EventItem is opened.
            if (_calendar.Selection.Count > 0 && _calendar.Selection[0].OriginalEvent is EventItem)
                CalendarAdapter.EditEvent((EventItem)_calendar.Selection[0].OriginalEvent);
            LoadCalendar();
        }

        void OnReply(object sender, EventArgs e)
        {
            if (SelectedMessage != null)
                MessageAdapter.ComposeNewReply(SelectedMessage, true);
        }

        void OnReplyAll(object sender, EventArgs e)
        {
            if (SelectedMessage != null)
                MessageAdapter.ComposeNewReply(SelectedMessage, SelectedMessage.AllRecipients, true);
        }

        void OnForward(object sender, EventArgs e)
        {
            if (SelectedMessage != null)
                MessageAdapter.ComposeNewForward(SelectedMessage, true, null);
        }

        void OnDelete(object sender, EventArgs e)
        {
            // While a calendar is shown, Delete removes the selected events and leaves the item
            // list alone.
            if (_calendar != null)
            {
                CalendarAdapter.DeleteEvents(_calendar.Selection);
                LoadCalendar();
                return;
            }
            // Iterating a clone keeps the loop off the live selection, which the deletions and the
            // deselect below may change.
            foreach (IItem item in _items.Selection.Clone())
                if (item is MessageItem)
                    MessageAdapter.DeleteMessage((MessageItem)item);
                else
                    _repository.DeleteItemFromDB(item);
            _items.DeselectAllItems();
            _repository.Invalidate();
        }

        void OnNewFolder(object sender, EventArgs e)
        {
            string name = Ask("Name of the new folder");
            if (name == null)
                return;
            // A mail folder's data is the number its messages carry in message.folder (MailMessageFolder
            // parses it; filters move to it): the new folder's own id, as an IMAP folder's group is.
            FolderItem f = (FolderItem)GlobalRepositories.Folders.CreateNewChildFolderItem(SelectedFolder, typeof(MailMessageFolder).FullName, name, "");
            // The ID exists only once the folder is created, so Data is set afterwards and stored
            // with a second Commit.
            f.Data = f.ID;
            f.Commit();
        }

        /// <summary>
        /// Edit > Folder properties for the selected folder; archiving: opened on its Archiving page.
        /// </summary>
        public void ShowFolderProperties(bool archiving)
        {
            if (SelectedFolder == null)
                return;
            MyOE.Data.Folders.Dialog.FolderPropertyDlg dlg = new MyOE.Data.Folders.Dialog.FolderPropertyDlg();
            dlg.CurrentFolder = SelectedFolder;
            // With archiving set, the dialog opens on its Archiving page instead of the first.
            if (archiving)
                dlg.SetCurrentPage(dlg.tabArchiving);
            dlg.ShowDialog(this);
        }

        void OnNewFeed(object sender, EventArgs e)
        {
            // The selected folder becomes the feed's parent only when its test repository is an
            // RSS folder; otherwise null is passed.
            RssAdapter.AddRssFeedGui(SelectedFolder != null && SelectedFolder.CreateTestRepository() is RSSFolderRepository ? SelectedFolder : null, Ask("Address of the feed"));
        }

        void OnUnsubscribe(object sender, EventArgs e)
        {
            // Only a folder whose test repository is an RSSRepository is unsubscribed.
            if (SelectedFolder != null && SelectedFolder.CreateTestRepository() is RSSRepository)
                RssAdapter.DeleteRssFeed(SelectedFolder);
        }

        void OnImportOpml(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "OPML (*.opml;*.xml)|*.opml;*.xml|All files|*.*";
            if (dlg.ShowDialog(this) == DialogResult.OK)
                RssAdapter.ImportOpml(dlg.FileName);
        }

        void OnImportMessage(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Messages (*.eml)|*.eml|All files|*.*";
            dlg.Multiselect = true;
            if (dlg.ShowDialog(this) == DialogResult.OK)
                foreach (string file in dlg.FileNames)
                    MessageAdapter.ImportMessage(file);
            // The folder shown is reloaded so imported messages appear, even when the dialog was
            // cancelled.
            SelectFolderItem(SelectedFolder);
        }

        void OnSortOrder(object sender, EventArgs e)
        {
            if (_repository == null)
                return;
            // Toggles the order; any value other than Ascending becomes Ascending.
            _repository.ItemsSortOrder = _repository.ItemsSortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            _repository.ResortList();
        }

        void OnGrouping(GroupingType grouping)
        {
            // A grouping the repository does not support is ignored, and the list keeps its
            // current grouping.
            if (_repository != null && _repository.SupportGroupingMode(grouping))
            {
                _repository.ItemsGroupingType = grouping;
                _repository.ResortList();
            }
        }
    }
}
