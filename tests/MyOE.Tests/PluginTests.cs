/*
 * Tests the plug-in layer: the Wildcard matcher, a filter generated from a message and then
 * applied to new mail, the contact-category filter generator, the mark-as-spam plug-in, and the
 * notification, tray-icon and popup UI plug-ins. Most tests start from DatabaseTests.NewDatabase,
 * and they raise events through the same entry points the application uses, such as
 * FilterManager.AddEvent and Global.EventHost. UI state that has no public accessor is read
 * through reflection on private fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Filters;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using MyOE.Plugins;
using MyOE.UI;
using Xunit;

namespace MyOE.Tests
{
    /// <summary>The plug-in DLLs beside MyOE.exe, loaded before any main window exists, as Global.Main and PostInit load them.</summary>
    public class PluginsLoaded
    {
        /// <summary>
        /// Creates the host by looking up the MyOEHost type by name in the data assembly, then
        /// initialises PluginHelper and PluginManager and runs the GUI plug-ins' initialisation, in
        /// that order.
        /// </summary>
        public PluginsLoaded()
        {
            IMyOEHost host = (IMyOEHost)Activator.CreateInstance(typeof(GlobalRepositories).Assembly.GetType("MyOEHost"));
            PluginHelper.Init(host);
            PluginManager.Init(host);
            PluginManager.GUIInitPlugins();
        }
    }

    /// <summary>
    /// Sharing the "Database" collection keeps these tests from running in parallel with others
    /// that reset the global database.
    /// </summary>
    [Collection("Database")]
    public class PluginTests
    {
        [Fact]
        public void WildcardMatchesItsPatterns()
        {
            // Matching ignores case unless the third argument is true. * spans any run and ?
            // exactly one character, and the whole text must be used, so "a*c" fails on "abcd" and
            // "a?c" fails on "abbc".
            Assert.True(Common.Wildcard.Match("*@example.org", "Ann@Example.org"));
            Assert.True(Common.Wildcard.Match("re: ?ello*", "Re: Hello Bob"));
            Assert.True(Common.Wildcard.Match("a*c", "abbc"));
            Assert.True(Common.Wildcard.Match("a*b*", "aXbY"));
            Assert.False(Common.Wildcard.Match("a*c", "abcd"));
            Assert.False(Common.Wildcard.Match("a?c", "abbc"));
            Assert.False(Common.Wildcard.Match("abc", "abd"));
            Assert.False(Common.Wildcard.Match("ABC", "abc", true));
        }

        /// <summary>
        /// Builds a minimal mail from raw header text, marks it not spam, gives it the default
        /// category and stores it in the given folder, so filters and plug-ins see a saved message.
        /// </summary>
        static MessageItem NewMail(MailMessageFolder inbox, string subject)
        {
            MessageItem msg = inbox.CreateFromString("From: a@b.org\r\nTo: c@d.org\r\nSubject: " + subject + "\r\n\r\nbody\r\n");
            msg.IsSpam = false;
            msg.Category = GlobalRepositories.Categories.DefaultCategory;
            inbox.Add(msg);
            return msg;
        }

        [Fact]
        public void GeneratedFilterMovesMatchingMailOnly()
        {
            DatabaseTests.NewDatabase();
            // As Global.Main starts the plug-ins: the host, then what PluginManager.Init records of 004.
            PluginHelper.Init((IMyOEHost)System.Activator.CreateInstance(typeof(GlobalRepositories).Assembly.GetType("MyOEHost")));
            // Registers only the subject-match and folder-move types that the filter below uses.
            PluginManager.FilterMatchType.Add(typeof(SubjectMatchFilter.SubjectMatch));
            PluginManager.FilterActionType.Add(typeof(FilterEffects.FolderFilterEffect));
            IFolderItem reports = GlobalRepositories.Folders.CreateNewChildFolderItem(null, typeof(MailMessageFolder).FullName, "Reports", "5");
            MailMessageFolder inbox = (MailMessageFolder)GlobalRepositories.Folders.GetInbox().CreateRepository();
            MessageItem hit = NewMail(inbox, "Weekly report");
            // The second subject starts with the first, so it checks that the generated match is
            // not a prefix match.
            MessageItem miss = NewMail(inbox, "Weekly report 2");

            // As MessageAdapter.CreateNewFilterGui stores the wizard's choice.
            PluginMessageFilter filter = new PluginMessageFilter();
            // Given the one message, the generator's first match filter carries that message's
            // subject, and its Title is reused as the filter's name.
            filter.Match = new SubjectMatchFilter.SubjectMatchGenerator().GenerateMatchFilters(new IMessageItem[] { hit })[0];
            FilterEffects.FolderFilterEffect move = new FilterEffects.FolderFilterEffect();
            // FromIItem must accept the folder item as the move target.
            Assert.True(move.FromIItem(reports));
            filter.Action = move;
            filter.FilterName = filter.Match.Title;
            // The new filter is ordered after the last existing one, and the list is reloaded from
            // the database so FilterManager sees it.
            filter.Order = GlobalRepositories.Filters.GetLastOrdering() + 1;
            GlobalRepositories.Filters.Add(filter);
            GlobalRepositories.Filters.CreateListFromDB();

            // New mail, as ProgressManager hands each loaded message to the filters.
            FilterManager.AddEvent(inbox, hit);
            FilterManager.AddEvent(inbox, miss);

            // Both folders are reloaded from the database, so the assertions check the stored
            // result rather than in-memory lists.
            inbox.CreateListFromDB();
            Repository moved = ((IFolderItem)reports).CreateRepository();
            moved.CreateListFromDB();
            Assert.Equal(new[] { hit.ID }, moved.GetFlatList().ConvertAll(i => i.ID).ToArray());
            Assert.Equal(new[] { miss.ID }, inbox.GetFlatList().ConvertAll(i => i.ID).ToArray());
        }

        [Fact]
        public void ContactCategoryFilterMadeWithNoMessagesNamesAContactCategory()
        {
            DatabaseTests.NewDatabase();
            // As the message categories' edit dialog adds one, then removes "None".
            MyOE.Data.Messages.Categories.CategoryItem work = new MyOE.Data.Messages.Categories.CategoryItem(new System.Collections.Hashtable(), GlobalRepositories.Categories) { Name = "Work" };
            GlobalRepositories.Categories.Add(work);
            GlobalRepositories.Categories.DeleteItemFromDB(GlobalRepositories.Categories.DefaultCategory);
            GlobalRepositories.Categories.CreateListFromDB();

            // Even with an empty message array the generator yields exactly one filter.
            MatchFilter filter = Assert.Single(new ContactFilter.ContactCategoryFilterGenerator().GenerateMatchFilters(new IMessageItem[0]));
            Assert.Equal("Message from contact of category : None", filter.Description);
        }

        [Fact]
        public void MessageMarkedAsSpamBecomesRead()
        {
            DatabaseTests.NewDatabase();
            MessageItem msg = NewMail((MailMessageFolder)GlobalRepositories.Folders.GetInbox().CreateRepository(), "hi");
            new MarkMessageAsSpam.MarkSpamAsReadPlugin().Init(EventPluginHost.Instance);
            // The main window hands the data layer's notices on to the plug-ins.
            MessageItemEvent bridge = EventPluginHost.Instance.FireMessageItemMarkedAsSpamChange;
            // The handler is unhooked in finally so a failed assertion does not leave it attached
            // for later tests.
            GuiInterface.OnItemMarkedAsSpamChange += bridge;
            try
            {
                // Setting false first shows the message stays unread; only the change to true
                // makes the plug-in mark it read.
                msg.IsSpam = false;
                Assert.Equal(ItemMessageState.UnRead, msg.MessageState);
                msg.IsSpam = true;
                Assert.Equal(ItemMessageState.Read, msg.MessageState);
            }
            finally
            {
                GuiInterface.OnItemMarkedAsSpamChange -= bridge;
            }
        }

        [Fact]
        public void NotificationPluginShowsAPopupForNewMail()
        {
            DatabaseTests.NewDatabase();
            // Turns on popups for new mail before the main window is created.
            GlobalRepositories.Parameter["notification.formail"] = "1";
            using (MainWindow window = new MainWindow())
            {
                // Reading Handle forces the native window to be created without showing it.
                IntPtr handle = window.Handle;
                MessageItem msg = NewMail((MailMessageFolder)GlobalRepositories.Folders.GetInbox().CreateRepository(), "Lunch on Friday");
                // As ProgressManager tells the plug-ins of each message a sync stores.
                Global.EventHost.FireAddNewMessageItemEvent(msg);
                // Exactly one popup form must be open; since its type is found only by name, its
                // HTML is read through the HtmlControl field by reflection, and the form is closed
                // before the assertion.
                Form popup = Assert.Single(Application.OpenForms.Cast<Form>(), f => f.GetType().FullName == "MyOE.UI.Popup.PopupMessageForm");
                string html = ((QuickHtml.QuickHtmlControl)popup.GetType().GetField("HtmlControl").GetValue(popup)).HtmlSource;
                popup.Close();
                Assert.Contains("Lunch on Friday", html);
            }
        }

        [Fact]
        public void TrayIconPluginShowsTheSyncTotalsInItsTooltip()
        {
            DatabaseTests.NewDatabase();
            using (MainWindow window = new MainWindow())
            {
                IntPtr handle = window.Handle;
                // The tray plug-in is picked by type name out of PluginManager's private list of
                // GUI plug-ins, and its NotifyIcon comes from a private field.
                object tray = ((List<IGUIInitilization>)typeof(PluginManager).GetField("_guiPlugins", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
                    .Single(p => p.GetType().FullName == "MyOE.UI.TrayIcon.TrayIconPlugin");
                NotifyIcon icon = (NotifyIcon)tray.GetType().GetField("_notifyIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tray);
                // As ProgressManager ends a sync round.
                Global.EventHost.FireEndSynchronizationEvent(3, 0, 1);
                Assert.Equal("Last synchronization: 3 mails (1 spams), 0 post", icon.Text);
            }
        }

        [Fact]
        public void ClosedPopupGivesBackItsPlace()
        {
            // currentheight is a static counter shared by the popups; showing one changes it, and
            // closing it must restore the earlier value.
            FieldInfo height = typeof(MyOE.UI.Popup.PopupMessage).GetField("currentheight", BindingFlags.Static | BindingFlags.NonPublic);
            int before = (int)height.GetValue(null);
            using (Form parent = new Form())
            {
                MyOE.UI.Popup.PopupMessage.ShowPopupMessage(parent, "Lunch on Friday", null, null, System.Drawing.Color.SteelBlue);
                // The newest popup form is closed and the parent disposed before the counter is
                // compared with its earlier value.
                Application.OpenForms.Cast<Form>().Last(f => f.GetType().FullName == "MyOE.UI.Popup.PopupMessageForm").Close();
            }
            Assert.Equal(before, (int)height.GetValue(null));
        }
    }
}
