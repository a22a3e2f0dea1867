/*
 * Starts the mail client as a single instance and provides application-wide services. Main sets up
 * tracing and the registry entries, then takes a named mutex. If another instance already holds
 * it, Main sends "bringtotop" and the joined command line over a loopback TCP socket on port 60000
 * and returns. The first instance runs EventServer on a background pool thread to take those
 * line-based events. It initializes plugins with a MyOEHost that passes plugin calls on to the
 * main window and the shared repositories, then prepares the database and parameters and runs the
 * main window. PostInit adds a 5-second timer that drives automatic server synchronization.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Data.SqlClient;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Net;
using System.Data;

using MyOE;
using MyOE.Utils.BugTracker;
using MyOE.Plugins;
using MyOE.Data;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using MyOE.Data.Messages.Categories;
using MyOE.Utils;
using MyOE.Data.Events;
using MyOE.Data.Contacts.Dialog;
using MyOE.Data.Archiving;
using MyOE.Data.Servers;
using MyOE.Adapter;
using MyOE.UI.Progress;
using MyOE.UI.Controls;
using MyOE.Data.Messages.Categories.Dialog;
using MyOE.Data.Contacts;


/// <summary>
/// Plugin host: each member passes the call to the main window singleton, GlobalRepositories or
/// ProgressManager. It holds no state of its own.
/// </summary>
class MyOEHost : MyOE.Plugins.IMyOEHost
{
    /// <summary>
    /// Subscribes to the GUI's category-edit, filter-from-message and view-message events, so the
    /// host must be built before the GUI raises them.
    /// </summary>
    public MyOEHost()
    {
        GuiInterface.OnCategoryListEdit += GuiInterface_OnCategoryListEdit;
        GuiInterface.OnCreateFilterFromMessage += GuiInterface_OnCreateFilterFromMessage;
        GuiInterface.OnViewMessage += OnViewMessage;
    }

    /// <summary>
    /// Opens a view dialog for each selected item that is a MessageItem; any other item in the list
    /// is skipped.
    /// </summary>
    private void OnViewMessage(ItemList items)
    {
        Item item;
        foreach (IItem i in items)
        {
            item = (Item)i;
            if (item is MyOE.Data.Messages.MessageItem)
            {
                MyOE.Adapter.MessageAdapter.ShowViewMessageDialog(item as MyOE.Data.Messages.MessageItem);
            }
        }
    }

    void GuiInterface_OnCreateFilterFromMessage(MyOE.UI.Controls.ItemList messageList, MyOE.UI.Controls.IItem target)
    {
        MyOE.Adapter.MessageAdapter.CreateNewFilterGui(messageList, target);
    }

    /// <summary>
    /// Opens the category editor as a modeless form owned by the main window, so it stays above
    /// that window.
    /// </summary>
    void GuiInterface_OnCategoryListEdit(MyOE.UI.Controls.ItemList item)
    {
        CategoryEdit dlg = new CategoryEdit((Repository)GlobalRepositories.Categories);
        MyOE.UI.MainWindow.Instance.AddOwnedForm(dlg);
        dlg.Show();
    }

    public Form GetMainWindow()
    {
        return MyOE.UI.MainWindow.Instance;
    }

    /// <summary>
    /// Returns a new synchronization object on every get, unlike the repository properties below,
    /// which return shared instances.
    /// </summary>
    public IMyOESynchronization SynchronizationManager
    {
        get { return new MyOESynchronization(); }
    }

    public void ShowMessageBalloon(string htmltext)
    {
        MyOE.UI.Progress.ProgressManager.ShowMessageBalloon(htmltext);
    }

    public string ApplicationFolder
    {
        get { return Global.ApplicationFolder; }
    }

    public IParameter GetApplicationParameter()
    {
        return Global.Parameter;
    }

    public void ShowViewMessageDialog(IMessageItem item)
    {
        MyOE.Adapter.MessageAdapter.ShowViewMessageDialog(item as MyOE.Data.Messages.MessageItem);
    }

    public IProgressNotification CreateNewTask(string taskname, bool bShowBalloon)
    {
        return MyOE.UI.Progress.ProgressManager.CreateNewTask(taskname, bShowBalloon);
    }

    public MyOE.Data.Folders.IFolderRepository Folders
    {
        get { return GlobalRepositories.Folders; }
    }

    /// <summary>
    /// Creates a new event repository on each access instead of returning a shared one.
    /// </summary>
    public MyOE.Data.Events.IEventRepository Events
    {
        get { return new MyOE.Data.Events.EventRepository(); }
    }

    public MyOE.Data.Contacts.IContactRepository Contacts
    {
        get { return GlobalRepositories.Contacts; }
    }

    public MyOE.Data.Messages.Categories.ICategoryRepository Categories
    {
        get { return GlobalRepositories.Categories; }
    }

    public MyOE.Data.Messages.Categories.ICategoryRepository ContactsCategories
    {
        get { return GlobalRepositories.ContactCategories; }
    }

    public void NewMailMessage(object sender, EventArgs arg)
    {
        MyOE.UI.MainWindow.Instance.OnNewMailMessage(sender, arg);
    }

    public void NewEvent(object sender, EventArgs arg)
    {
        MyOE.UI.MainWindow.Instance.OnNewEvent(sender, arg);
    }

    public void SynchronizeAll(object sender, EventArgs arg)
    {
        MyOE.UI.MainWindow.Instance.OnSynchronize(sender, arg);
    }

    public void ExitApplication(object sender, EventArgs args)
    {
        MyOE.UI.MainWindow.Instance.OnFileExit(sender, args);
    }
}

/// <summary>
/// Holds the entry point, the inter-process event channel, startup initialization, and cached
/// application paths and version strings.
/// </summary>
public class Global
{
    #region ref platform
    private const int SW_HIDE = 0;
    private const int SW_SHOWNORMAL = 1;
    private const int SW_SHOWMINIMIZED = 2;
    private const int SW_SHOWMAXIMIZED = 3;
    private const int SW_SHOWNOACTIVATE = 4;
    private const int SW_RESTORE = 9;
    private const int SW_SHOWDEFAULT = 10;

    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    public static extern bool IsIconic(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern uint RegisterWindowMessage([MarshalAs(UnmanagedType.LPTStr)] string lpString);
    #endregion

    public static MyOE.Plugins.EventPluginHost EventHost;
    public static string[] ProgramArgument;

    /// <summary>
    /// Runs before Main because Main belongs to this type, so the exception handler is in place
    /// before startup begins.
    /// </summary>
    static Global()
    {
        EventHost = MyOE.Plugins.EventPluginHost.Instance;
        _applicationFolder = null;
        InitializeUnhandledExceptionHandler();
    }

    public static MyOE.Utils.Parameter Parameter
    {
        get { return GlobalRepositories.Parameter; }
    }

    public static uint RegisteredIPCMessage;

    /// <summary>
    /// Runs forever on a pool thread. It accepts one loopback connection at a time and feeds each
    /// line to ParseEvent until a "." line arrives or ParseEvent returns false. After that it
    /// closes the connection and waits for the next one. Any exception from a connection is
    /// swallowed, so one bad client does not stop the loop.
    /// </summary>
    public static void EventServer()
    {
        TcpListener tcpl = new TcpListener(IPAddress.Loopback, 60000);
        tcpl.Start();
        while (true)
        {
            try
            {
                TcpClient tc = tcpl.AcceptTcpClient();
                NetworkStream ns = tc.GetStream();
                StreamReader sr = new StreamReader(ns);
                string msg;
                while ((msg = sr.ReadLine()) != ".")
                {
                    if (!ParseEvent(msg))
                        break;
                }
                sr.Close();
                ns.Close();
                tc.Close();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Handles one event line and returns false only for "quit", which ends reading on the current
    /// connection. The listener itself keeps accepting.
    /// </summary>
    public static bool ParseEvent(string Event)
    {
        if (Event == "bringtotop")
        {
            try
            {
                if (MyOE.UI.MainWindow.Instance != null)
                {
                    // The event arrives on the listener thread, so the window call is wrapped in a
                    // delegate and marshalled to the UI thread by Invoke.
                    MethodInvoker worker = delegate()
                        {
                            if (Type.GetType("Mono.Runtime") != null)
                                MyOE.UI.MainWindow.Instance.Activate();
                            else
                                Global.SetForegroundWindow(MyOE.UI.MainWindow.Instance.Handle);
                        };
                    MyOE.UI.MainWindow.Instance.Invoke(worker);
                }
            }
            catch
            {
            }
        }
        else if (Event.Length > 7 && Event.Substring(0, 6) == "mailto")
        {
            string add = Event.Substring(7, Event.Length - 7);
            MailAddress[] list = MailAddress.FromString(add);
            if (MyOE.UI.MainWindow.Instance != null)
            {
                MessageAdapter.ComposeNewMail(list);
            }
        }
        if (Event == "quit")
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writes the event and then the "." terminator that EventServer waits for. If no instance is
    /// listening, the connect error is ignored and nothing happens.
    /// </summary>
    public static void SendEvent(string Event)
    {
        try
        {
            TcpClient tc = new TcpClient("localhost", 60000);
            NetworkStream ns = tc.GetStream();
            StreamWriter sw = new StreamWriter(ns);
            sw.WriteLine(Event);
            sw.WriteLine(".");
            sw.Close();
            ns.Close();
            tc.Close();
        }
        catch (Exception)
        {
        }
    }

    [STAThread]
    static void Main(string[] args)
    {
        // Builds the trace log path in the user's documents folder and makes sure there is exactly
        // one separator before the file name.
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString();
        if (!path.EndsWith(@"\"))
        {
            path += @"\";
        }
        TraceListener listener = new System.Diagnostics.TextWriterTraceListener(path + "MyOE trace.log");
        Trace.Listeners.Add(listener);
        SplashScreen.SplashScreen.ShowSplashScreen();
        Trace.WriteLine("Starting MyOE", "init");
        InitRegistry();
        ProgramArgument = args;
        bool createdNew;
        Mutex m;
        try
        {
            // Takes the named mutex. createdNew is false when another process already owns it,
            // which marks this launch as a second instance.
            m = new Mutex(true, "MyOE.NET.mutex", out createdNew);
            // Mono's named mutex is not seen by other processes: a listening event server tells.
            if (createdNew && Type.GetType("Mono.Runtime") != null)
                try { new TcpClient("127.0.0.1", 60000).Close(); createdNew = false; } catch { }
            if (!createdNew)
            {
                SendEvent("bringtotop");
                // Joins every argument with single spaces, so the running instance receives the
                // command line as one event, for example a mailto link given as the first
                // argument.
                if (ProgramArgument.Length > 0)
                {
                    string param = ProgramArgument[0];
                    for (int i = 1; i < ProgramArgument.Length; i++)
                    {
                        param += " " + ProgramArgument[i];
                    }
                    SendEvent(param);
                }
                //only exit when mutex cannot be created
                return;
            }
        }
        catch //on any error just exit application
        {
            return;
        }
        // Starts the listener through the delegate's BeginInvoke so it runs on a pool thread and
        // does not block startup.
        MethodInvoker worker = EventServer;
        worker.BeginInvoke(null, null);
        SplashScreen.SplashScreen.SetStatus("Initializing plugins...");
        MyOEHost host = new MyOEHost();
        // Both plugin subsystems get the same host instance, so all plugins share its event
        // subscriptions.
        MyOE.Plugins.PluginHelper.Init(host);
        MyOE.Plugins.PluginManager.Init(host);

        Application.EnableVisualStyles();
        // The database file and parameters must be ready before UpdateDB and before the main
        // window is created.
        Init();
        MyOE.Utils.BDUpdater.UpdateDB();

        Application.ApplicationExit += OnDebugCleaningApplicationExit;
        Application.Run(new MyOE.UI.MainWindow());
        // Keeps the mutex object reachable until the main window closes, so the single-instance
        // lock stays held for the whole session.
        GC.KeepAlive(m);
    }

    /// <summary>
    /// Appends a timestamp and each repository still in the debug list to myoe-exit.log in the
    /// application folder. Each entry gets its type, dirty item count and creation stack trace.
    /// </summary>
    static void OnDebugCleaningApplicationExit(object sender, EventArgs e)
    {
        using (StreamWriter sw = new StreamWriter(ApplicationFolder + "myoe-exit.log", true))
        {
            sw.WriteLine(DateTime.Now.ToString());
            sw.WriteLine("Undisposed repository: " + MyOE.Data.Repository._debugRepositoryList.Count);
            foreach (Repository i in Repository._debugRepositoryList)
            {
                if (i.DirtyItemList.Count >= 0)
                {
                    sw.WriteLine("\t" + i.ToString() + " - " + i.GetType().FullName + " - dirtyItems:" + i.DirtyItemList.Count);
                    sw.WriteLine("\t" + i._debugCreationStackTrace);
                    sw.WriteLine();
                }
            }
        }
    }


    /// <summary>
    /// Registers the program for the current user as a mail client and as the mailto protocol
    /// handler. The protocol command passes the link as %1, so a clicked link starts a second
    /// instance, and Main forwards it to the running one. Failures are only traced.
    /// </summary>
    public static void InitRegistry()
    {
        try
        {
            Trace.WriteLine("Init Registry", "init");
            RegistryKey RootKey = Registry.CurrentUser.CreateSubKey("Software\\Clients\\Mail");
            RegistryKey thisApp = RootKey.CreateSubKey("MyOE.NET");
            thisApp.SetValue("", "MyOE.NET");

            RegistryKey backupKey = thisApp.CreateSubKey("backup");
            backupKey.SetValue("mail", "Outlook Express");

            RegistryKey key = thisApp.CreateSubKey("Protocols\\mailto");

            key.SetValue(@"EditFlags", 0x00000002);
            key.SetValue(@"URL Protocol", "");
            key.SetValue(@"", "URL:MailTo Protocol");

            RegistryKey skey = key.CreateSubKey("DefaultIcon");
            skey.SetValue(@"", ApplicationName + ",0");

            skey = key.CreateSubKey("shell\\open\\command");
            skey.SetValue(@"", ApplicationName + " %1");

            skey = thisApp.CreateSubKey("shell\\open\\command");
            skey.SetValue(@"", ApplicationName);
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex, "init");
        }
    }

    public static string ApplicationTitle
    {
        get
        {
            Assembly ex = Assembly.GetExecutingAssembly();
            // Reads the first assembly title attribute and adds the short version, giving for
            // example the title followed by "1.2".
            AssemblyTitleAttribute at = ex.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0] as AssemblyTitleAttribute;
            return at.Title + " " + ApplicationShortVersion;
        }
    }

    public static string ApplicationVersion
    {
        get
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }

    public static string ApplicationShortVersion
    {
        get
        {
            int v = Assembly.GetExecutingAssembly().GetName().Version.Major;
            return v + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor;
        }
    }

    /// <summary>
    /// Calls to this method are kept only in builds where the TRACE symbol is defined. Without it,
    /// unhandled exceptions are not routed to the bug tracker.
    /// </summary>
    [Conditional("TRACE")]
    public static void InitializeUnhandledExceptionHandler()
    {
        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(BugTracker.DbgExceptionHandler);
    }

    /// <summary>
    /// Writes the embedded template database when no file exists at the database path, points
    /// DatabaseHelper at that file and loads parameters.
    /// </summary>
    public static void Init()
    {
        if (!File.Exists(GlobalRepositories.DatabasePath))
            using (FileStream fs = new FileStream(GlobalRepositories.DatabasePath, FileMode.Create))
            {
                byte[] db = MyOE.Properties.Resources.account;
                fs.Write(db, 0, db.Length);
            }
        DatabaseHelper.SetParameter(GlobalRepositories.DatabasePath, "", "", null);
        try
        {
            Parameter.LoadParams();
        }
        catch (Exception e)
        {
            // Only a load error whose message contains "2.6" after its first character triggers
            // the prompt and the exit. Any other load error is swallowed, and startup continues.
            int index = e.Message.IndexOf("2.6");
            if (index > 0)
            {
                if (MessageBox.Show(
                    "You must install MDAC version 2.6 or above in order to use MyOE.NET, do you want to be redirected to the download page for MDAC current version?\r\n\r\nPlease note that MyOE.NET will terminate, install MDAC then rerun MyOE.NET", "MDAC version 2.6 or above required", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                {
                    System.Diagnostics.Process.Start("http://www.microsoft.com/downloads/details.aspx?FamilyID=6a7d785f-c2e0-471d-a33b-82ad1d514737&DisplayLang=en");
                }
                Application.Exit();
            }
        }
        if (Parameter["checkmailtime"] == null)//check mail every 10 minutes by default
        {
            Parameter["checkmailtime"] = "600";
        }
    }

    /// <summary>
    /// Starts the GUI parts of plugins and passes the first argument to the event server, so a
    /// launch argument such as a mailto link is handled by ParseEvent.
    /// </summary>
    public static void PostInit()
    {
        MyOE.Plugins.PluginManager.GUIInitPlugins();
        if (ProgramArgument.Length > 0)
        {
            SendEvent(ProgramArgument[0]);
        }
        // Each tick adds one to every server's delay counter; see OnAutomaticAccountCheckingTimer.
        System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
        t.Interval = 5000;//5 seconds interval
        t.Tick += OnAutomaticAccountCheckingTimer;
        t.Start();
        ArchiveHelper.Init();
        IndexingService.Init();
        if (Parameter["checkatstartup"] == "1")
        {
            ProgressManager.AddAllAccount();
        }
        // Folder display names are refreshed on a pool thread, then the folder repository is
        // invalidated, so the UI stays responsive.
        MethodInvoker worker = delegate()
            {
                GlobalRepositories.Folders.UpdateDisplayName();
                ((Repository)GlobalRepositories.Folders).Invalidate();
            };
        worker.BeginInvoke(null, null);
    }

    static string _applicationFolder;
    /// <summary>
    /// Cached after the first read. An executable at C:\app\MyOE.exe gives "C:\app\", with the
    /// trailing separator that callers append file names to.
    /// </summary>
    public static string ApplicationFolder
    {
        get
        {
            if (_applicationFolder != null)
            {
                return _applicationFolder;
            }
            _applicationFolder = Path.GetDirectoryName(ApplicationName) + @"\";
            return _applicationFolder;
        }
    }

    static string _applicationName;
    public static string ApplicationName
    {
        get
        {
            if (_applicationName != null)
            {
                return _applicationName;
            }
            // The first file stream of the assembly is its manifest file, and its Name is the full
            // path of the executable.
            _applicationName = typeof(Global).Assembly.GetFiles()[0].Name;
            return _applicationName;
        }
    }

    public static string ContentFolder
    {
        get
        {
            return ApplicationFolder;
        }
    }

    /// <summary>
    /// Sends "quit" to the listener, which stops reading on that one connection.
    /// </summary>
    public static void Terminate()
    {
        SendEvent("quit");
    }

    /// <summary>
    /// Counts 5-second ticks, not seconds. With CheckServerEveryNthSeconds at 12, the delay exceeds
    /// 12 on the 13th tick, about 65 seconds, and a sync task is queued. A value of 0 or less turns
    /// checking off for that server.
    /// </summary>
    private static void OnAutomaticAccountCheckingTimer(Object sender, System.EventArgs e)
    {
        if (Parameter["syncmail"] == "1")
        {
            foreach (ServerItem item in (Repository)GlobalRepositories.Servers)
            {
                item.LastSyncDelay++;
                if (item.CheckServerEveryNthSeconds > 0 &&
                    item.LastSyncDelay > item.CheckServerEveryNthSeconds)
                {
                    if (item.ServerType == "pop")
                    {
                        System.Diagnostics.Trace.TraceInformation("Synchronizing " + item.Caption);
                        ProgressManager.Add(new POPMailMessageRepository(((Item)item).ID), item.Caption);
                    }
                    else if (item.ServerType == "imap")
                    {
                        System.Diagnostics.Trace.TraceInformation("Synchronizing " + item.Caption);
                        ProgressManager.Add(new IMAPMailMessageRepository(((Item)item).ID), item.Caption);
                    }
                    // The counter resets for every server that reached its interval, including one
                    // that is neither pop nor imap and was not synchronized.
                    item.LastSyncDelay = 0;
                }
            }
        }
    }

    /// <summary>
    /// Shows the name of each newly loaded assembly in the splash screen's status text.
    /// </summary>
    static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
    {
        SplashScreen.SplashScreen.SetStatusNoReference("Loading: " + args.LoadedAssembly.GetName());
    }
}
