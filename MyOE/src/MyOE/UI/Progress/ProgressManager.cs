/*
 * Runs background synchronization of mail, outbox, calendar and RSS repositories, and shows its
 * progress in a balloon anchored to the main window and in a toolbar progress bar. Init must run
 * before CreateNewTask, ShowBalloon or Add, because they use the progress balloon it creates. Each
 * Add call starts one low-priority thread per repository under a shared "Sync" parent task. That
 * task is created lazily on the UI thread and cleared when all its subtasks finish. Items reported
 * by the repositories update per-sync counters, and errors gathered by the balloon are shown in a
 * separate message balloon once every task has finished.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MyOE.Utils;
using MyOE.UI.Controls;
using BalloonLibrary;
using MyOE.Data.Messages;
using MyOE.Data;
using MyOE.Data.Composite;
using MyOE.Data.Filters;
using MyOE.Data.RSS;
using MyOE.Data.Folders;
using System.Drawing;

namespace MyOE.UI.Progress
{
	public class ProgressManager
	{
		private delegate IProgressNotification CreateNewTaskInvoker(string taskname, bool bShow);
		private delegate void ShowMessageBalloonInvoker(string htmltext, LinkClickedHandler linkhandler);
		public delegate void UpdateFromServerInvoker(Repository.UpdateType type, IProgressNotification notification);
		
		private static ProgressBalloon	_progressBalloon		= null;
		private static IProgressNotification _networkProgress = null;
		private static MessageBalloon   _errorMessage			= null;

		/// <summary>
		/// These counters are reset when a new Sync task is created and incremented by
		/// OnRepositoryAddItem on repository threads. Their totals are passed to the
		/// end-of-synchronization event.
		/// </summary>
		private static int nMailMessage = 0;
		private static int nSpamMessage = 0;
		private static int nPostMessage = 0;
		
		public static IProgressNotification CreateNewTask(string taskname, bool bShowBalloon)
		{
			// Marshals the call to the thread that owns the balloon. Invoke waits for the result,
			// so the caller still gets the created notification back.
			if (_progressBalloon.InvokeRequired)
			{
				CreateNewTaskInvoker method = new CreateNewTaskInvoker(CreateNewTask);
				return _progressBalloon.Invoke(method, new object[] { taskname, bShowBalloon }) as IProgressNotification;
			}
			
			if (bShowBalloon)
				ShowBalloon();

			IProgressNotification notification = _progressBalloon.CreateSubTask(taskname);
			return notification;
		}
		
		public static void HideMessageBalloon()
		{
			if (_errorMessage != null)
			{
				_errorMessage.Close();
				_errorMessage = null;
			}
		}
		
		public static void ShowMessageBalloon(string htmltext)
		{
			ShowMessageBalloon(htmltext, null);
		}
		
		public static void ShowMessageBalloon(string htmltext, LinkClickedHandler linkhandler)
		{
			if (MainWindow.Instance.InvokeRequired)
			{
				// Forwards the call to the main window's thread and returns, so the rest of the
				// method only ever runs on that thread.
				MainWindow.Instance.DistantInvoke(new ShowMessageBalloonInvoker(ShowMessageBalloon), new object[] { htmltext, linkhandler });
				return;
			}

			// Only one message balloon exists at a time, so any previous one is closed before a
			// new one is built.
			HideMessageBalloon();
			_errorMessage = new MessageBalloon();
			if (linkhandler != null)
			{
				// A clicked link first runs the caller's handler and then closes the balloon held
				// in the field at that moment.
				_errorMessage.LinkClicked += delegate(Control owner, string url, Rectangle rect)
				{
					linkhandler(owner, url, rect);
					_errorMessage.Close();
				};
			}
			
			_errorMessage.TargetPointOffset = new Size(-22, -10);
			_errorMessage.Create(MainWindow.Instance, BalloonLibrary.AnchorStyles.Right | BalloonLibrary.AnchorStyles.Bottom);
			_errorMessage.Content		= htmltext;
			_errorMessage.CloseButtonClicked += new EventHandler(OnMessageBalloonCloseClicked);
			_errorMessage.Show();
		}

		private static void OnMessageBalloonCloseClicked(object sender, EventArgs e)
		{
			_errorMessage.Close();
			_errorMessage = null;
		}
		
		public static void ShowBalloon()
		{
			if (_progressBalloon.InvokeRequired)
			{
				_progressBalloon.Invoke(new MethodInvoker(ShowBalloon));
				return;
			}
			
			_progressBalloon.Show();
		}

		public static void Init()
		{
			// create the progress balloon
			_progressBalloon	= new ProgressBalloon();
			_progressBalloon.Create(MainWindow.Instance, BalloonLibrary.AnchorStyles.Right | BalloonLibrary.AnchorStyles.Bottom);
			_progressBalloon.TargetPointOffset = new Size(-22, -16);
			_progressBalloon.AllTaskFinished	+= new EventHandler(OnAllTaskFinished);
			_progressBalloon.CloseButtonClicked += new EventHandler(OnCloseButton);
			
			// needed to show progress in the task bar only when the user press
			// the "check mail" button.
			_progressBalloon.MinimumChange += delegate(IProgressNotification notification) 
			{
				MainWindow.Instance.ToolStripSynchronize.Minimum = (int)notification.Minimum;
			};
			_progressBalloon.MaximumChange += delegate(IProgressNotification notification) 
			{
				MainWindow.Instance.ToolStripSynchronize.Maximum = (int)notification.Maximum;
				MainWindow.Instance.ToolStripSynchronize.Visible = true;
			};
			_progressBalloon.CurrentValueChange += delegate(IProgressNotification notification)
			{
				// The value is clamped into the bar's range, because a progress bar rejects values
				// outside Minimum and Maximum. For example, with a range of 0 to 3, a current
				// value of 5 becomes 3 and -1 becomes 0.
				MainWindow.Instance.ToolStripSynchronize.Value = (int)Math.Min(notification.Maximum, Math.Max(notification.Minimum, notification.CurrentValue));
			};
			// This second handler runs alongside OnAllTaskFinished and hides the toolbar bar when
			// everything is done.
			_progressBalloon.AllTaskFinished += delegate(object b, EventArgs e) 
			{
				MainWindow.Instance.ToolStripSynchronize.Visible = false;
			};
		}

		//
		// Add all account found in the servers list
		//
		public static void AddAllAccount()
		{
			// While a sync is running, a second request only reveals the balloon instead of
			// queuing the same repositories again.
			if (_networkProgress != null)
				ShowBalloon();
			else
				_AddAllAccount();
		}
		
		/// <summary>
		/// This path has no running-sync check; Add still skips any task name already present under
		/// Sync.
		/// </summary>
		public static void _AddAllAccount()
		{
			_AddMail();
			_AddOutbox();
			_AddEvents();
			AddRss();
		}

		public static void AddRss()
		{
			List<Repository> repositoryList = new List<Repository>();
			foreach (FolderItem folder in GlobalRepositories.Folders.GetFlatList())
			{
				// A throwaway test repository is used only to check the folder's type. Only RSS
				// folders with non-empty Data are included, and all of them are merged into one
				// composite under the single "RSS" task.
				if (folder.CreateTestRepository() is RSSRepository && !string.IsNullOrEmpty(folder.Data))
					repositoryList.Add(folder.CreateRepository());
			}

			CompositeRepository compositeRepository = new CompositeRepository(repositoryList.ToArray());
			Add(compositeRepository, "RSS");
		}
		
		public static void AddMail()
		{
			_AddMail();
		}
		
		static private void _AddMail()
		{
			using (MyOE.Data.Servers.ServerRepository serverRepository = GlobalRepositories.Servers)
			{
				if (serverRepository.Items != null)
				{
					foreach (MyOE.Data.Servers.ServerItem serverItem in serverRepository.Items)
					{
						// Only enabled servers of type "pop" or "imap" get a task; other server
						// types are skipped.
						if (serverItem.ServerType == "pop" && !serverItem.Disabled)
						{
							POPMailMessageRepository popRep = new POPMailMessageRepository(serverItem.ID);
							Add(popRep, serverItem.Caption);
						}
						else if (serverItem.ServerType == "imap" && !serverItem.Disabled)
						{
							IMAPMailMessageRepository imapRep = new IMAPMailMessageRepository(serverItem.ID);
							Add(imapRep, serverItem.Caption);
						}
					}
				}
			}
		}




		static public void AddOutbox()
		{
			_AddOutbox();
		}
		
		static private void _AddOutbox()
		{
			OutboxRepository outboxRep = new OutboxRepository("");
			Add(outboxRep, "Outbox");
		}
		
		
		static public void AddEvents()
		{
			_AddEvents();
		}
		
		static private void _AddEvents()
		{
			MyOE.Data.Events.EventsSourceRepository eventRep = new MyOE.Data.Events.EventsSourceRepository();
			Add(eventRep, "Calendar(s)");
		}

		public static void Add(Repository r, string name)
		{
			// Repositories that cannot synchronize are dropped before any progress task is
			// created.
			if (!r.SupportSynchronization())
				return;
				
			// Names act as keys, so a second server with the same caption is skipped while the
			// first is still listed. Reading NetworkProgressTask here also creates the Sync task
			// if needed.
			if (NetworkProgressTask.ContainsTask(name))
				return;

			r.AddItemEvent += new AddItemHandler(OnRepositoryAddItem);
			IProgressNotification notify = NetworkProgressTask.CreateSubTask(name);
			notify.Maximum	= 3;
			// use an anon function to get the necessary argument.
			

			ThreadStart threadDelegate;
			// The worker thread owns the repository and disposes it after UpdateFromServer
			// returns.
			threadDelegate = delegate 
			{
				r.UpdateFromServer(Repository.UpdateType.Full, notify);
				r.Dispose();
			};

			Thread thrd			= new Thread(threadDelegate);
			thrd.Priority		= ThreadPriority.Lowest;
			// A background thread does not keep the process alive when the main window closes.
			thrd.IsBackground	= true; 
			thrd.Start();
		}
		
		/// <summary>
		/// The getter has side effects: it may create the Sync task and fire the
		/// begin-synchronization event.
		/// </summary>
		private static IProgressNotification NetworkProgressTask
		{
			get 
			{
				// network progress not ready, create it
				CreateNetworkProgressTask();

				return _networkProgress;
			}
		}
		
		private static void CreateNetworkProgressTask()
		{
			
			if (_networkProgress == null)
			{
				// Invoke blocks until the UI thread has created the task, so the getter returns a
				// non-null value.
				if (MainWindow.Instance.InvokeRequired)
				{
					MethodInvoker m = new MethodInvoker(CreateNetworkProgressTask);
					MainWindow.Instance.Invoke(m);
				}
				else
				{
					_networkProgress = _progressBalloon.CreateSubTask("Sync");
					// Whether subtask details are shown is restored from the stored parameter and
					// saved again in OnServerTaskTerminated.
					_networkProgress.ShowSubTask = Global.Parameter["show.networktask.detail"] == "1";
					_networkProgress.AllTaskFinished += new EventHandler(OnServerTaskTerminated);
	
					nMailMessage = 0;
					nPostMessage = 0;
					nSpamMessage = 0;
					
					_networkProgress.StatusText = "Synchronizing...";
					Global.EventHost.FireBeginSynchronizationEvent();
				}
			}
		}

		/// <summary>
		/// The user's detail-visibility choice is saved back, and the task is removed. The field is
		/// then cleared so the next Add starts a fresh sync with zeroed counters.
		/// </summary>
		private static void OnServerTaskTerminated(object sender, EventArgs e)
		{
			if (_networkProgress != null)
			{
				if (_networkProgress.ShowSubTask)
					Global.Parameter["show.networktask.detail"] = "1";
				else
					Global.Parameter["show.networktask.detail"] = "0";
				_networkProgress.Remove();
			}
			_networkProgress = null;
			Global.EventHost.FireEndSynchronizationEvent(nMailMessage, nPostMessage, nSpamMessage);
		}

		private static void OnAllTaskFinished(object sender, EventArgs e)
		{
			_progressBalloon.Hide();
			_progressBalloon.Visible = false;
			// Processing pending messages lets the hidden balloon disappear before the error
			// balloon appears.
			Application.DoEvents();
			StringBuilder sb = new StringBuilder();
			if (_progressBalloon.Errors.Count > 0)
			{
				foreach (ProgressBalloon.Error error in _progressBalloon.Errors)
					sb.Append(error.HtmlError + "<br/>");

				ShowMessageBalloon("<b>The following errors were encountered...</b><br/>" + sb.ToString());
				
				// Errors are cleared after display so the next run does not report them again.
				_progressBalloon.Errors.Clear();
			}
		}

		private static void OnRepositoryAddItem(IItem item, Repository source)
		{
			// always add once most of the time. Only add twice if the item
			// has been added to the unread folders directly.
			if (item is RSSItem)
			{
				Global.EventHost.FireAddNewRssItemEvent(item);
				GlobalRepositories.Folders.AddItemToFolderCount(item, false);
				
				return;
			}
			
			if (item is MessageItem)
			{
				MessageItem mitem = item as MessageItem;
				// Message items count as unread unless their state is Read, and each one is handed
				// to the filter manager.
				GlobalRepositories.Folders.AddItemToFolderCount(item, mitem.MessageState != ItemMessageState.Read);
				FilterManager.AddEvent(source, item);

				if ((item as MessageItem).MessageContentType == ItemMessageContentType.PlainMail)
				{
					nMailMessage++; 
					if (((MessageItem)item).IsSpam)
						nSpamMessage++;
				}
				else
					nPostMessage++;
					
				// With 2 plain mails (1 spam) and 3 other items, the text reads "2 mail(s) (1
				// spams) and 3 post(s) loaded so far...".
				_progressBalloon.StatusText = nMailMessage.ToString() + " mail(s) (" + nSpamMessage + " spams) and " + nPostMessage.ToString() + " post(s) loaded so far...";

				// Only messages with an empty XHeader raise the new-message event and then have
				// CollectMemory called.
				if (mitem != null && mitem.XHeader == "")
				{
					Global.EventHost.FireAddNewMessageItemEvent(mitem);
					mitem.CollectMemory();
				}
			}
		}

		static void OnCloseButton(object sender, EventArgs e)
		{
			// The close button only hides the balloon; synchronization tasks keep running.
			_progressBalloon.Hide();
		}
	}
}
