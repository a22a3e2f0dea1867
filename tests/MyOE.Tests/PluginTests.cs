using MyOE.Data;
using MyOE.Data.Filters;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using MyOE.Plugins;
using Xunit;

namespace MyOE.Tests
{
    [Collection("Database")]
    public class PluginTests
    {
        [Fact]
        public void WildcardMatchesItsPatterns()
        {
            Assert.True(Common.Wildcard.Match("*@example.org", "Ann@Example.org"));
            Assert.True(Common.Wildcard.Match("re: ?ello*", "Re: Hello Bob"));
            Assert.True(Common.Wildcard.Match("a*c", "abbc"));
            Assert.True(Common.Wildcard.Match("a*b*", "aXbY"));
            Assert.False(Common.Wildcard.Match("a*c", "abcd"));
            Assert.False(Common.Wildcard.Match("a?c", "abbc"));
            Assert.False(Common.Wildcard.Match("abc", "abd"));
            Assert.False(Common.Wildcard.Match("ABC", "abc", true));
        }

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
            PluginManager.FilterMatchType.Add(typeof(SubjectMatchFilter.SubjectMatch));
            PluginManager.FilterActionType.Add(typeof(FilterEffects.FolderFilterEffect));
            IFolderItem reports = GlobalRepositories.Folders.CreateNewChildFolderItem(null, typeof(MailMessageFolder).FullName, "Reports", "5");
            MailMessageFolder inbox = (MailMessageFolder)GlobalRepositories.Folders.GetInbox().CreateRepository();
            MessageItem hit = NewMail(inbox, "Weekly report");
            MessageItem miss = NewMail(inbox, "Weekly report 2");

            // As MessageAdapter.CreateNewFilterGui stores the wizard's choice.
            PluginMessageFilter filter = new PluginMessageFilter();
            filter.Match = new SubjectMatchFilter.SubjectMatchGenerator().GenerateMatchFilters(new IMessageItem[] { hit })[0];
            FilterEffects.FolderFilterEffect move = new FilterEffects.FolderFilterEffect();
            Assert.True(move.FromIItem(reports));
            filter.Action = move;
            filter.FilterName = filter.Match.Title;
            filter.Order = GlobalRepositories.Filters.GetLastOrdering() + 1;
            GlobalRepositories.Filters.Add(filter);
            GlobalRepositories.Filters.CreateListFromDB();

            // New mail, as ProgressManager hands each loaded message to the filters.
            FilterManager.AddEvent(inbox, hit);
            FilterManager.AddEvent(inbox, miss);

            inbox.CreateListFromDB();
            Repository moved = ((IFolderItem)reports).CreateRepository();
            moved.CreateListFromDB();
            Assert.Equal(new[] { hit.ID }, moved.GetFlatList().ConvertAll(i => i.ID).ToArray());
            Assert.Equal(new[] { miss.ID }, inbox.GetFlatList().ConvertAll(i => i.ID).ToArray());
        }

        [Fact]
        public void MessageMarkedAsSpamBecomesRead()
        {
            DatabaseTests.NewDatabase();
            MessageItem msg = NewMail((MailMessageFolder)GlobalRepositories.Folders.GetInbox().CreateRepository(), "hi");
            new MarkMessageAsSpam.MarkSpamAsReadPlugin().Init(EventPluginHost.Instance);
            // The main window hands the data layer's notices on to the plug-ins.
            MessageItemEvent bridge = EventPluginHost.Instance.FireMessageItemMarkedAsSpamChange;
            GuiInterface.OnItemMarkedAsSpamChange += bridge;
            try
            {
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
    }
}
