using System;
using System.Windows.Forms;
using MyOE.Data.Messages;
using MyOE.Data.Events;
using MyOE.UI.Controls;
using MyOE.Utils;

namespace MyOE.Plugins
{
    public delegate bool MessageItemEventHandler(IMessageItem item);
    public delegate bool ItemEventHandler(IItem item);
    public delegate bool EventItemEventHandler(IEventItem item);
    public delegate bool SynchronizationEvent(int nMailMessage, int nPostMessage, int nSpamMessage);
    public delegate void MessageItemPropertyChange(IMessageItem item);

    public interface IPlugin
    {
        PluginInfo PluginInfo { get; }
    }

    /// <summary>
    /// A plug-in that builds its user interface once the main window exists.
    /// </summary>
    public interface IGUIInitilization
    {
        void GUIInit();
    }

    /// <summary>
    /// Something with a settings pane; PaneChange tells that the pane's content changed.
    /// </summary>
    public interface IPaneGUIProvider
    {
        UserControl Pane { get; }
        event EventHandler PaneChange;
    }

    /// <summary>
    /// Proposes match filters fitting the given messages.
    /// </summary>
    public interface IMatchFilterGenerator
    {
        MatchFilter[] GenerateMatchFilters(IMessageItem[] items);
    }

    public interface IMyOESynchronization
    {
        SynchronizationResult SynchronizeEvent(ItemList remote_eventlist, DateTime start, DateTime end);
    }

    /// <summary>
    /// What the program gives its plug-ins.
    /// </summary>
    public interface IMyOEHost
    {
        IMyOESynchronization SynchronizationManager { get; }
        string ApplicationFolder { get; }
        MyOE.Data.Folders.IFolderRepository Folders { get; }
        IEventRepository Events { get; }
        MyOE.Data.Contacts.IContactRepository Contacts { get; }
        MyOE.Data.Messages.Categories.ICategoryRepository Categories { get; }
        MyOE.Data.Messages.Categories.ICategoryRepository ContactsCategories { get; }
        Form GetMainWindow();
        void ShowMessageBalloon(string htmltext);
        IParameter GetApplicationParameter();
        void ShowViewMessageDialog(IMessageItem item);
        IProgressNotification CreateNewTask(string taskname, bool bShowBalloon);
        void NewMailMessage(object sender, EventArgs arg);
        void NewEvent(object sender, EventArgs arg);
        void SynchronizeAll(object sender, EventArgs arg);
        void ExitApplication(object sender, EventArgs args);
    }
}
