/*
 * Defines what plugins build on to hook into the mail application: base classes for spam filters,
 * message-matching filters, filter actions, event listeners and configuration panes. Their virtual
 * members have do-nothing or default bodies, so a subclass overrides only what it needs.
 * PluginHelper is a static facade; every member other than Init forwards to one host object that
 * Init stores, so Init must run first. ParameterAttribute uses that facade to copy values by
 * reflection between marked form controls and the application parameters. EventPluginHost is one
 * shared instance through which notifications reach subscribed plugins, with handler exceptions
 * caught before they reach the caller.
 */
using System;
using System.Collections.Generic;
using MyOE.Data.Messages;
using System.Windows.Forms;
using MyOE.UI.Controls;
using MyOE.Data.Events;
using System.Reflection;
using MyOE.Utils;



namespace MyOE.Plugins
{
    /// <summary>
    /// Plugin information class
    /// </summary>
    public class PluginInfo
    {
        private string _copyright;
        private string _pluginName;
        private Version _pluginVersion;

        public PluginInfo(string name, Version version, string copyright)
        {
            PluginName = name;
            _pluginVersion = version;
            _copyright = copyright;
        }

        public string Copyright
        {
            get { return _copyright; }
        }
        public string PluginName
        {
            get { return _pluginName; }
            set { _pluginName = value; }
        }
        public Version PluginVersion
        {
            get { return _pluginVersion; }
        }

        public override string ToString()
        {
            return PluginName + " " + PluginVersion.ToString(2);
        }
    }

    /* This is the base class for SpamFilter plugins */
    public abstract class SpamFilter: IPlugin
    {
        /// <summary>
        /// These are plain floats with distinct values, so they can be compared by equality or
        /// numerically, where Dunno is the lowest of the three and Always the highest.
        /// </summary>
        public const float Never = -1.0F;  /* The attemps ensures it won't be spam */
        public const float Always = 2.0F;  /* The attemps ensures it will be spam */
        public const float Dunno = -2.0F;  /* The filters don't know if the message is spam or not */

        /* Can it be spam */
        public abstract float IsSpam(IMessageItem msg, float currentscore);

        /* Get the plugin information */
        public abstract PluginInfo PluginInfo { get; }

        /* Init the plugin */
        public virtual void Init() { }

        /* This method is called when a message is being added to the application and is called for all filters in the same time */
        public virtual void InitializeMessageTo(IMessageItem msg, float proba) { }

        /* This method is called when proba is too high and the message is going to be marked as SPAM */
        public virtual void ChangeToSpam(IMessageItem msg) { }

        /* This method is called when proba is too low and the message is going to be marked as Normal */
        public virtual void ChangeToNormal(IMessageItem msg) { }

        /* This methid is called before the application exits so that the filter can save its informations */
        public virtual void SaveFilterInformations() { }
    }

    /* Filter Match class */
    public class MatchFilter
    {
        /// <summary>
        /// Backing store for Parameter; stays null until Parameter is first read or assigned.
        /// </summary>
        private IParameter _param;

        /// <summary>
        /// The base implementation matches nothing, so a filter that doesn't override this never
        /// selects a message.
        /// </summary>
        public virtual bool Match(IMessageItem item) { return false; }
        public virtual string Description
        {
            get
            {
                return "No description available";
            }
        }
        public virtual string Title
        {
            get
            {
                return "No Title available";
            }
        }

        /// <summary>
        /// Defaults to false, paired with Configure, whose base version only shows a notice that no
        /// dialog exists.
        /// </summary>
        public virtual bool HasConfiguration()
        {
            return false;
        }
        public virtual void Configure()
        {
            MessageBox.Show("No configuration dialog!");
        }

        /// <summary>
        /// Display code that calls ToString, such as WinForms list controls, shows the Description.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
        /// <summary>
        /// Created lazily: the first read with nothing assigned makes a new XMLParam and keeps it,
        /// so later reads return that same object until the setter replaces it. Assigning null
        /// makes the next read create a fresh one.
        /// </summary>
        public IParameter Parameter
        {
            get
            {
                if (_param == null)
                    _param = new XMLParam();
                return _param;
            }
            set
            {
                _param = value;
            }
        }
    }

    /* Filter action class */
    public class FilterAction
    {
        /// <summary>
        /// Backing store for the lazily created Parameter, handled the same way as in MatchFilter.
        /// </summary>
        private IParameter _param;

        /// <summary>
        /// The base action reports success without changing the message.
        /// </summary>
        public virtual bool Apply(IMessageItem msg)
        {
            return true;
        }
        
        /// <summary>
        /// Delegates to GetDescription, so overriding that one method changes what display code
        /// shows.
        /// </summary>
        public override string ToString()
        {
            return GetDescription();
        }

        public virtual string GetDescription()
        {
            return "No description available!";
        }

        /// <summary>
        /// FromIItem and ApplyToItem both report false in the base class, so an action that works
        /// on generic items must override them.
        /// </summary>
        public virtual bool FromIItem(IItem item)
        {
            return false;
        }
        public virtual bool ApplyToItem(IItem item)
        {
            return false;
        }

        public IParameter Parameter
        {
            get
            {
                if (_param == null)
                    _param = new XMLParam();
                return _param;
            }
            set
            {
                _param = value;
            }
        }
    }

    /* Class with useful methods for the plugins */
    public class PluginHelper
    {
        /// <summary>
        /// The single host shared by all plugins; it is set only through Init and read by every
        /// other member here, so each of them throws a NullReferenceException if Init hasn't run.
        /// </summary>
        private static IMyOEHost _host;

        //Paramètres de l'application
        public static IParameter ApplicationParameter
        {
            get
            {
                // Each access asks the host again; nothing is cached on this side.
                return _host.GetApplicationParameter();
            }
        }

        //Affiche un message dans le balloon
        public static void ShowMessageBalloon(string htmltext)
        {
            _host.ShowMessageBalloon(htmltext);
        }

        //Répertoire de l'application
        public static string ApplicationFolder
        {
            get { return _host.ApplicationFolder; }
        }

        public static IMyOESynchronization SynchronizationManager
        {
            get { return _host.SynchronizationManager; }
        }

        //Donne accès à la fenêtre principale de l'application
        public static Form MainWindow
        {
            get { return _host.GetMainWindow(); }
        }

        //Show view message from the main messages list
        public static void ShowViewMessageDialog(IMessageItem item)
        {
            _host.ShowViewMessageDialog(item);
        }

        /* Repository */

        public static MyOE.Data.Folders.IFolderRepository Folders
        {
            get { return _host.Folders; }
        }
        public static MyOE.Data.Messages.Categories.ICategoryRepository Categories
        {
            get { return _host.Categories; }
        }
        public static MyOE.Data.Events.IEventRepository Events
        {
            get { return _host.Events; }
        }
        public static MyOE.Data.Contacts.IContactRepository Contacts
        {
            get { return _host.Contacts; }
        }
        public static MyOE.Data.Messages.Categories.ICategoryRepository ContactCategories
        {
            get { return _host.ContactsCategories; }
        }

        /* Task methods */
        public static void NewMailMessage(object sender, EventArgs args)
        {
            // The task methods take the sender and EventArgs pair of an event handler, so they can
            // be wired directly to Click events of menus or buttons.
            _host.NewMailMessage(sender, args);
        }

        public static void NewEvent(object sender, EventArgs args)
        {
            _host.NewEvent(sender, args);
        }

        public static void SynchronizeAll(object sender, EventArgs args)
        {
            _host.SynchronizeAll(sender, args);
        }

        //Sortir de l'application
        public static void ExitApplication(object sender, EventArgs args)
        {
            _host.ExitApplication(sender, args);
        }

        /* DO NOT USE */
        public static void Init(IMyOEHost host)
        {
            // Replaces any earlier host; every later call through PluginHelper goes to the new
            // one.
            _host = host;
        }


        //Créer une nouvelle tache
        public static IProgressNotification CreateNewTask(string taskname, bool bShowBalloon)
        {
            // Returns whatever progress notification the host creates for the named task;
            // bShowBalloon is passed through unchanged.
            return _host.CreateNewTask(taskname, bShowBalloon);
        }
    }


    /* Class for grouping together all what happened in this synchronization */
    public class SynchronizationResult
    {
        /* To add/delete */
        private ItemList _toRemoveRemotelyEvents;
        /// <summary>
        /// All six lists start null; code building a result assigns only the ones it fills, so
        /// readers must allow for null lists.
        /// </summary>
        private ItemList _toAddRemotelyEvents;
        private ItemList _toUpdateRemotelyEvents;

        /* What happened remotely */
        private ItemList _addedLocallyEvents;
        private ItemList _updatedLocallyEvents;
        private ItemList _removedLocallyEvents;

        /// <summary>
        /// Reads and writes _toRemoveRemotelyEvents.
        /// </summary>
        public ItemList ToRemoveRemotelyAndLocallyEvents
        {
            get { return _toRemoveRemotelyEvents; }
            set { _toRemoveRemotelyEvents = value; }
        }
        public ItemList ToAddRemotelyEvents
        {
            get { return _toAddRemotelyEvents; }
            set { _toAddRemotelyEvents = value; }
        }
        public ItemList ToUpdateRemotelyEvents
        {
            get { return _toUpdateRemotelyEvents; }
            set { _toUpdateRemotelyEvents = value; }
        }


        public ItemList AddedLocallyEvents
        {
            get { return _addedLocallyEvents; }
            set { _addedLocallyEvents = value; }
        }
        public ItemList UpdatedLocallyEvents
        {
            get { return _updatedLocallyEvents; }
            set { _updatedLocallyEvents = value; }
        }
        public ItemList RemovedLocallyEvents
        {
            get { return _removedLocallyEvents; }
            set { _removedLocallyEvents = value; }
        }
    }



    //Attribut associé au paramètre
    public class ParameterAttribute : Attribute
    {
        /// <summary>
        /// Key into the application parameter store, used by both GetValue and SetValue.
        /// </summary>
        private string _paramname;

        public ParameterAttribute(string paramname)
        {
            _paramname = paramname;
        }

        //Sauver la valeur
        public void SetValue(string value)
        {
            // Writes straight into the application parameters through PluginHelper, so
            // PluginHelper.Init must already have run.
            PluginHelper.ApplicationParameter[_paramname] = value;
        }

        //Donner la valeur
        public string GetValue()
        {
            return PluginHelper.ApplicationParameter[_paramname];
        }

      

        //Mettre les valeurs à jour sur l'objet
        public static void GetAllValues(object o)
        {
            Type type = o.GetType();

            // Only non-public instance fields are inspected, so a control held in a public field
            // is skipped even if it carries the attribute.
            foreach (FieldInfo fi in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                Attribute[] attributes = Attribute.GetCustomAttributes(fi);
                foreach (Attribute attr in attributes)
                {
                    if (attr is ParameterAttribute)
                    {
                        ParameterAttribute param = (ParameterAttribute)attr;
                        // A marked field that isn't a TextBox is treated as a CheckBox. A stored
                        // "1" checks it and any other value unchecks it, so loading after
                        // SetAllValues round-trips: checked is saved as "1" and loads back as
                        // checked.
                        TextBox pbox = fi.GetValue(o) as TextBox;
                        if (pbox != null)
                            pbox.Text = param.GetValue();
                        else
                        {
                            CheckBox cbox = fi.GetValue(o) as CheckBox;
                            cbox.Checked = (param.GetValue() == "1");
                        }
                    }
                }
            }

        }

        //Mettre les valeurs à jour dans le système
        public static void SetAllValues(object o)
        {
            // Mirror of GetAllValues: walks the same fields the same way but copies control state
            // into the parameters instead of out of them.
            Type type = o.GetType();

            foreach (FieldInfo fi in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                Attribute[] attributes = Attribute.GetCustomAttributes(fi);
                foreach (Attribute attr in attributes)
                {
                    if (attr is ParameterAttribute)
                    {
                        ParameterAttribute param = (ParameterAttribute)attr;
                        TextBox pbox = fi.GetValue(o) as TextBox;
                        if (pbox != null)
                            param.SetValue(pbox.Text);
                        else
                        {
                            CheckBox cbox = fi.GetValue(o) as CheckBox;
                            // Checkbox state is stored as "1" or "0"; GetAllValues tests only for
                            // "1" when reading it back.
                            param.SetValue(cbox.Checked ? "1" : "0");
                        }
                    }
                }
            }
        }

    }

    /* This is the base class for Event plugins */
    public abstract class EventPlugin : IPlugin
    {
        /* Get the plugin information */
        public abstract PluginInfo PluginInfo { get; }

        /* Init the plugin */
        public virtual void Init(EventPluginHost host)
        {
        }
    }

    /* This is the base class for Configuration plugins */
    public abstract class ConfigurationPlugin : IPaneGUIProvider
    {
        /// <summary>
        /// Subclasses must supply Folder, Caption and the UserControl for Pane; the base class adds
        /// only an empty Init.
        /// </summary>
        public abstract string Folder { get; }
        public abstract string Caption { get; }
        public abstract UserControl Pane { get; }

        public event EventHandler PaneChange;

        /* Get the plugin information */
        public abstract PluginInfo PluginInfo { get; }

        /* Init the plugin */
        public virtual void Init()
        {
        }
    }

    /* Class that describe event host for Event plugins */
    public class EventPluginHost
    {
        /* Defines the callbacks prototypes */
        public event MessageItemEventHandler AddNewMessageItemEvent;
        /// <summary>
        /// Plugins subscribe to these on the shared Instance; each event has a matching Fire method
        /// below that raises it.
        /// </summary>
        public event ItemEventHandler AddNewRssItemEvent;
        public event EventItemEventHandler AddNewEventItemEvent;
        public event SynchronizationEvent EndSynchronizationEvent;
        public event MethodInvoker BeginSynchronizationEvent;
        public event MessageItemPropertyChange MessageItemMarkedAsReadChange;
        public event MessageItemPropertyChange MessageItemMarkedAsSpamChange;
        public event MessageItemPropertyChange MessageItemCategoryChange;
        public event MessageItemPropertyChange MessageItemFolderChange;
        public event MethodInvoker MainWindowActivatedEvent;
        public event MethodInvoker MainWindowCloseEvent;


        /* Fire methods */
        public void FireMainWindowCloseEvent()
        {
            // The null check skips the call when nobody has subscribed. An exception from a
            // handler is swallowed, and it also stops any handlers later in the invocation list
            // from running.
            if (MainWindowCloseEvent != null)
                try { MainWindowCloseEvent(); } catch { }
        }
        public void FireBeginSynchronizationEvent()
        {
            if (BeginSynchronizationEvent != null)
                try { BeginSynchronizationEvent(); }
                catch { }
        }
        public void FireMainWindowActivatedEvent()
        {
            if (MainWindowActivatedEvent != null)
                try { MainWindowActivatedEvent(); }
                catch { }
        }

        public void FireMessageItemMarkedAsReadChange(IMessageItem item)
        {
            if (MessageItemMarkedAsReadChange != null)
                try { MessageItemMarkedAsReadChange(item); }
                catch { }
        }
        public void FireMessageItemMarkedAsSpamChange(IMessageItem item)
        {
            if (MessageItemMarkedAsSpamChange != null)
                try { MessageItemMarkedAsSpamChange(item); }
                catch { }
        }
        public void FireMessageItemCategoryChange(IMessageItem item)
        {
            if (MessageItemCategoryChange != null)
                try { MessageItemCategoryChange(item); }
                catch { }
        }
        public void FireMessageItemFolderChange(IMessageItem item)
        {
            if (MessageItemFolderChange != null)
                try { MessageItemFolderChange(item); }
                catch { }
        }

        /// <summary>
        /// With several subscribers the result is the return value of the last handler invoked, as
        /// for any multicast delegate. With no subscribers, or when a handler throws, the method
        /// returns true.
        /// </summary>
        public bool FireAddNewMessageItemEvent(IMessageItem item)
        {
            if (AddNewMessageItemEvent != null)
                try { return AddNewMessageItemEvent(item); }
                catch { }

            return true;
        }
        /// <summary>
        /// Follows the same rules as FireAddNewMessageItemEvent: last handler's result, otherwise
        /// true.
        /// </summary>
        public bool FireAddNewRssItemEvent(IItem item)
        {
            if (AddNewRssItemEvent != null)
                try { return AddNewRssItemEvent(item); }
                catch { }

            return true;
        }
        /// <summary>
        /// Unlike the other Fire methods, a handler exception here is shown to the user in a
        /// message box before the method falls through to return true.
        /// </summary>
        public bool FireAddNewEventItemEvent(IEventItem item)
        {
            if (AddNewEventItemEvent != null)
                try { return AddNewEventItemEvent(item); }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }

            return true;
        }

        /// <summary>
        /// Passes the three counts to subscribers in the order mail, post, spam.
        /// </summary>
        public void FireEndSynchronizationEvent(int nMailMessage, int nPostMessage, int nSpamMessage)
        {
            if (EndSynchronizationEvent != null)
                try { EndSynchronizationEvent(nMailMessage, nPostMessage, nSpamMessage); }
                catch { }
        }


        /* For singleton */
        private EventPluginHost() { }

        /// <summary>
        /// Created once when the class is first used; the private constructor leaves this field as
        /// the only way to reach an instance.
        /// </summary>
        public static EventPluginHost Instance = new EventPluginHost();
    }
}

namespace MyOE.UI.Controls
{
    public class ItemList : List<MyOE.UI.Controls.IItem>
    {
        /// <summary>
        /// Shallow copy: the new list holds the same item references in the same order. Adding or
        /// removing in the clone leaves the original unchanged, but a change made to an item shows
        /// through both lists.
        /// </summary>
        public ItemList Clone()
        {
            ItemList clone = new ItemList();
            
            foreach (IItem item in this)
            {
                clone.Add(item);
            }

            return clone;
        }
    }
}
