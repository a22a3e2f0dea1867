/*
 * Shows the application as a Windows system tray icon whose picture and tooltip follow the host's
 * events. GUIInit loads the embedded icons, builds the NotifyIcon with its context menu and sets
 * up the animation timer. Init subscribes to the host's events. Beginning a synchronization starts
 * the timer, which cycles sixteen frames. Ending it stops the timer and shows either a mail icon
 * with counts or the default icon. Activating the main window restores the default look, and
 * closing the main window hides the tray icon.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;


using MyOE.Plugins;


namespace MyOE.UI.TrayIcon
{
	/// <summary>
	/// System tray plugin.
	/// </summary>
	public class TrayIconPlugin : EventPlugin, IGUIInitilization
	{
		/// <summary>
		/// A Windows Forms timer raises Tick on the UI thread, so _timer_Tick can set the tray icon
		/// directly; its interval and handler are set in GUIInit.
		/// </summary>
		private System.Windows.Forms.Timer _syncTimer = new System.Windows.Forms.Timer();

		/// <summary>
		/// Default tooltip.
		/// </summary>
		public const string DefaultTooltip = "Codename MyOE.NET";

		/// <summary>
		/// System tray icon.
		/// </summary>
		private NotifyIcon _notifyIcon;

		/// <summary>
		/// Default icon.
		/// </summary>
		private Icon _defaultIcon;
		
		/// <summary>
		/// Mail icon.
		/// </summary>
		private Icon _mailIcon;

		/// <summary>
		/// Sync icons.
		/// </summary>
		private Icon[] _syncIcons;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TrayIconPlugin()
		{
		}

		/// <summary>
		/// Plugin info.
		/// </summary>
		public override PluginInfo PluginInfo
		{
			get
			{
				return new PluginInfo("Utils plugin", new Version(0, 1), "© 2003, Alex Morgan");
			}
		}

		/// <summary>
		/// Initialization.
		/// </summary>
		/// <param name="host">Plugin host.</param>
		public override void Init(EventPluginHost host)
		{
			// The handlers use fields created in GUIInit, so they expect GUIInit to have run
			// before the host raises these events.
			host.BeginSynchronizationEvent += new MethodInvoker(host_BeginSynchronizationEvent);
			host.EndSynchronizationEvent += new SynchronizationEvent(host_EndSynchronizationEvent);
			host.MainWindowCloseEvent += new MethodInvoker(host_MainWindowCloseEvent);
			host.MainWindowActivatedEvent += new MethodInvoker(host_MainWindowActivatedEvent);
			base.Init (host);
		}

		/// <summary>
		/// Called when user double-clicks on the tray icon.
		/// </summary>
		/// <param name="sender">Sender of this event.</param>
		/// <param name="e">Event data.</param>
		private void _notifyIcon_DoubleClick(object sender, EventArgs e)
		{
			// A double-click restores a minimized window, shows a hidden window and brings it to
			// the front, and otherwise hides the window; each call takes only the first case that
			// matches.
			if(PluginHelper.MainWindow.WindowState == FormWindowState.Minimized)
			{
				PluginHelper.MainWindow.WindowState = FormWindowState.Normal;
				return;
			}

			if(!PluginHelper.MainWindow.Visible)
			{
				PluginHelper.MainWindow.Visible = true;
				PluginHelper.MainWindow.BringToFront();
				return;
			}

			PluginHelper.MainWindow.Visible = false;
		}

		/// <summary>
		/// Begin synchronization.
		/// </summary>
		private void host_BeginSynchronizationEvent()
		{
			this._syncTimer.Start();
		}

		/// <summary>
		/// End synchronization.
		/// </summary>
		/// <param name="nMailMessage">Count of mail received.</param>
		/// <param name="nPostMessage">Count of post request received.</param>
		/// <param name="nSpamMessage">Count of spams received.</param>
		private bool host_EndSynchronizationEvent(int nMailMessage, int nPostMessage, int nSpamMessage)
		{
			// Stop animation
			this._syncTimer.Stop();

			// Change icon
			if(nMailMessage - nSpamMessage > 0)
			{
				// Only non-spam mail counts here: 5 mails with 5 spams gives 0 and shows the
				// default icon, while 5 mails with 2 spams gives 3 and shows the mail icon. The
				// tooltip still shows the raw totals.
				this._notifyIcon.Icon = this._mailIcon;
				this._notifyIcon.Text = string.Format("Last synchronization: {0} mails ({1} spams), {2} post", nMailMessage, nSpamMessage, nPostMessage);
			}
			else
			{
				// The tooltip is left as it was, so it may still show counts from an earlier
				// synchronization.
				this._notifyIcon.Icon = this._defaultIcon;
			}

			return false;
		}

		/// <summary>
		/// step is never reset, so each synchronization resumes the animation at the frame where
		/// the last one stopped; the modulo wraps it, so step 17 shows frame index 1.
		/// </summary>
		private int step = 0;
		private void _timer_Tick(object sender, EventArgs e)
		{
			this._notifyIcon.Icon = this._syncIcons[step++ % this._syncIcons.Length];
		}

		private Icon LoadIcon(string name)
		{
			// The name must match an embedded manifest resource name exactly, and
			// GetManifestResourceStream returns null when none matches.
			System.IO.Stream iconStream = this.GetType().Assembly.GetManifestResourceStream(name);
			// The 16x16 size picks the closest image in a multi-image .ico file, which suits the
			// tray.
			Icon icon = new Icon(iconStream, 16, 16);
			return icon;
		}

		/// <summary>
		/// Initialize GUI.
		/// </summary>
		public void GUIInit()
		{
			// The order of this array is the order in which the animation shows the frames.
			this._syncIcons = new Icon[]
			{
				(LoadIcon("sync01.ico")),
				(LoadIcon("sync02.ico")),
				(LoadIcon("sync03.ico")),
				(LoadIcon("sync04.ico")),
				(LoadIcon("sync05.ico")),
				(LoadIcon("sync06.ico")),
				(LoadIcon("sync07.ico")),
				(LoadIcon("sync08.ico")),
				(LoadIcon("sync09.ico")),
				(LoadIcon("sync10.ico")),
				(LoadIcon("sync11.ico")),
				(LoadIcon("sync12.ico")),
				(LoadIcon("sync13.ico")),
				(LoadIcon("sync14.ico")),
				(LoadIcon("sync15.ico")),
				(LoadIcon("sync16.ico"))
			};

			// 16 frames at 75 ms each make one full animation cycle every 1.2 seconds.
			this._syncTimer.Interval = 75;
			this._syncTimer.Tick += new EventHandler(_timer_Tick);

			this._notifyIcon = new NotifyIcon();

			this._defaultIcon = this.LoadIcon("app.ico");
			this._mailIcon = this.LoadIcon("mail.ico");

			this._notifyIcon.Icon = this._defaultIcon;
			this._notifyIcon.Text = DefaultTooltip;
			this._notifyIcon.DoubleClick += new EventHandler(_notifyIcon_DoubleClick);

			this._notifyIcon.ContextMenuStrip = new ContextMenuStrip();
			this._notifyIcon.ContextMenuStrip.Items.Add("New mail...", null, new EventHandler(PluginHelper.NewMailMessage));
			this._notifyIcon.ContextMenuStrip.Items.Add("New event...", null, new EventHandler(PluginHelper.NewEvent));
			this._notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
			this._notifyIcon.ContextMenuStrip.Items.Add("Synchronize", null, new EventHandler(PluginHelper.SynchronizeAll));
			this._notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
			this._notifyIcon.ContextMenuStrip.Items.Add("Exit MyOE", null, new EventHandler(PluginHelper.ExitApplication));

			// The icon is shown only after its icon, text and menu are set, so it never appears
			// blank or without a menu.
			this._notifyIcon.Visible = true;
		}

		/// <summary>
		/// Main window close.
		/// </summary>
		private void host_MainWindowCloseEvent()
		{
			// Hiding it here stops the icon from staying in the tray after the main window closes.
			this._notifyIcon.Visible = false;
		}

		/// <summary>
		/// Main window activated.
		/// </summary>
		private void host_MainWindowActivatedEvent()
		{
			// Looking at the main window clears the mail indicator and the count tooltip set at
			// the end of synchronization.
			this._notifyIcon.Icon = this._defaultIcon;
			this._notifyIcon.Text = DefaultTooltip;
		}
	}
}
