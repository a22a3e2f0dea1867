/*
 * Runs mail archiving and database compaction off the UI thread, and reports the results through
 * progress tasks and message balloons. PerformArchiving queues _PerformArchiving on a pool thread.
 * It archives each folder whose archivable settings ask for an action, sums the trashed, deleted
 * and archived counts, refreshes the folder list and records today's date as the last archiving
 * time. OnArchiveTimer runs from Init and on each timer tick; once a week has passed since that
 * date, it shows a balloon of links that OnLinkClicked dispatches by name. Compaction runs on one
 * worker thread while another animates a progress bar until a shared flag is set.
 */
using System;
using MyOE.UI;
using MyOE.UI.Controls;
using MyOE.UI.Progress;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using MyOE.Utils;
using System.Drawing;
using MyOE.Data.Folders;

namespace MyOE.Data.Archiving
{
	/// <summary>
	/// Performs archiving
	/// </summary>
	public class ArchiveHelper
	{
		public static void PerformArchiving(ItemList lst)
		{
			MethodInvoker eh = delegate()
			{
				_PerformArchiving(lst);
			};

			// The delegate's BeginInvoke runs the work on a thread-pool thread, so the caller
			// returns at once.
			eh.BeginInvoke(null, null);
		}

		private delegate void ArchiveNowInvoker(IProgressNotification notification);
		private static System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

		static ArchiveHelper()
		{
		}

		public static void Init()
		{
  		// Twenty minutes: 60000 ms per minute times 20 gives 1,200,000 ms.
  		_timer.Interval =  60000 * 20;
			_timer.Tick += new EventHandler(OnArchiveTimer);
			// Runs one check at once instead of waiting for the first tick.
			OnArchiveTimer(null , null);
		}

		private static void _PerformArchiving (ItemList list)
		{
			IProgressNotification np;
			np = np = ProgressManager.CreateNewTask("Archiving" , true);
			// One step per folder, advanced before the folder is checked, so skipped folders also
			// move the bar.
			np.Maximum = list.Count;
			np.ReportChildProgressValue = false;
			// Only holds running totals across folders; it has no progress task of its own.
			ArchivingInformation lastInformation = new ArchivingInformation(null);

            foreach (FolderItem e in list)
            {
            	IArchivable ar = e.Archivable;
            	np.CurrentValue ++;
                if (ar != null && ar.SupportArchiving())
                {
                    // Folders whose read and unread actions are both None are skipped.
                    if (ar.ActionForReadItems != ArchivingAction.None || ar.ActionForUnreadItems != ArchivingAction.None)
                    {
                        IProgressNotification npCurrent = np.CreateSubTask(e.Caption);
                        ArchivingInformation information = new ArchivingInformation(npCurrent);
                        ar.ArchiveNow(information);
                        
                        
                        lastInformation.TrashedMessage  += information.TrashedMessage ;
                        lastInformation.DeletedMessage  += information.DeletedMessage ;
                        lastInformation.ArchivedMessage += information.ArchivedMessage;
                        npCurrent.Remove();
                        e.UpdateDisplayName();
                    }
                }
            }
			np.StatusText = "Updating folder list...";
            GlobalRepositories.Folders.UpdateDisplayName();
            MainWindow.Instance.ReloadList();
			np.TaskTerminated();
			np.Remove();

			// Stored as the file time of today's midnight, in string form; OnArchiveTimer reads it
			// back with long.Parse.
			GlobalRepositories.Parameter["lastarchiving"] = DateTime.Now.Date.ToFileTime().ToString();

			ProgressManager.ShowMessageBalloon
				(
				"<b>Archiving complete</b><br/>" +
				lastInformation.TrashedMessage.ToString("N0") + " message(s) were moved to the trash<br/>" +
				lastInformation.DeletedMessage.ToString("N0") + " message(s) were deleted<br/>" +
				lastInformation.ArchivedMessage.ToString("N0") + " message(s) were archived" + 
				" (<a href='browsearchive'>Browse archived messages...</a>)<br/><br/>You can <a href='optimizedb'> optimize your database   </a> now for better performance, note that this can take a few minutes"
				, new LinkClickedHandler(OnLinkClicked)
				);
		}

		private static bool _optimizeDone;


		private static void OnLinkClicked(System.Windows.Forms.Control owner, string url, System.Drawing.Rectangle bounds)
		{
            // Each href in the balloon HTML maps to one branch here, and unknown names do nothing.
            if (url == "optimizedb")
            {
            	MethodInvoker iv = OptimizeProgressThread;
                iv.BeginInvoke(null, null);
                return;
            }
            if (url == "archivenow")
            {
                PerformArchiving(GlobalRepositories.Folders.GetFlatList());
                return;
            }
            if (url == "configurenow")
            {
                MainWindow.Instance.ShowFolderProperties(true);
                return;
            }
            if (url == "noautoarchiving")
            {
                GlobalRepositories.Parameter["autoarchiving"] = "0";
                return;
            }
            if (url == "browsearchive")
            {
                // Opens the Mail Archives folder under the user's Personal folder.
                Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Mail Archives");
            }
		}

		private static void OptimizeCoreThread()
		{
			try
			{
				DatabaseHelper.CompactDatabase ();
			}
			finally
			{
				// The finally sets the flag even if compaction throws, so the polling loop in
				// OptimizeProgressThread still ends.
				_optimizeDone = true;
			}
		}

		private static void OptimizeProgressThread()
		{
			// Reset before the worker starts, so a flag left true by an earlier run cannot end the
			// loop at once.
			_optimizeDone = false;

			int before = DatabaseHelper.DatabaseSize;

			IProgressNotification np = ProgressManager.CreateNewTask("Optimizing database" , true);
			MethodInvoker iv = new MethodInvoker(OptimizeCoreThread);
			iv.BeginInvoke(null , null);
			np.Maximum = 100;
			int i = 0;
			// Polls every 50 ms. The bar cycles from 0 to 99 and wraps, showing activity rather
			// than real progress; after 150 polls the value is 50.
			while (!_optimizeDone)
			{
				Thread.Sleep(50);
				np.CurrentValue = (i++)%100;
			}
			np.TaskTerminated ();
			np.Remove();

			int after = DatabaseHelper.DatabaseSize;

			// Integer division gives the Kb figures, so 2,500,000 bytes shows as 2,441 Kb.
			ProgressManager.ShowMessageBalloon(
				"<b>Database optimized</b><br/>Your database has been optimized, it now takes " + 
				(after / 1024).ToString("N0") + " Kb" +
				(" (old size: " + (before / 1024).ToString("N0") + " Kb) "  ) +
				", MyOE.NET should be faster now..."
				);
			
		}

		private static void OnArchiveTimer(object sender, EventArgs e)
		{
			// Once the noautoarchiving link has set this to "0", no further prompts appear.
			if (GlobalRepositories.Parameter["autoarchiving"] == "0")
				return ;

			// If no archiving has been recorded yet, no prompt is shown.
			if (GlobalRepositories.Parameter["lastarchiving"] == null)
				return;
			long lastArchiving = long.Parse(GlobalRepositories.Parameter["lastarchiving"]);

			DateTime lastDate = DateTime.FromFileTime(lastArchiving);
            
			// Both sides are midnight dates, so a run on a Monday prompts again from the following
			// Monday.
			if ((DateTime.Now.Date - lastDate).Days < 7)
				return;

			ProgressManager.ShowMessageBalloon("<b>Archiving...</b><br/>You don't have performed archiving on your mail database for a week, would you like to archive your message now?" +
				"<br/><br/>" + 
				" - <a href='archivenow'>Archive my messages now</a><br/>" +
				" - <a href='configurenow'>Configure my archiving settings now</a><br/>" +
				" - <a href='browsearchive'>Browse archived messages</a><br/>" +
				" - <a href='noautoarchiving'>Do not ask me to archive my messages again</a>", new LinkClickedHandler(OnLinkClicked));
		}
	}
}
