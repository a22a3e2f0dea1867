/*
 * Builds bug and feature reports from optional user text and an optional captured exception, then
 * hands them to SourceForgeHelper for sending. The captured exception is the instance's only
 * state; it decides both the Title and whether an exception dump is appended to the message. The
 * static DbgExceptionHandler writes an unhandled exception to an append-only log file and then
 * calls ReportBug. ReportBug shows a dialog bound to a tracker holding that exception and commits
 * four global repositories once the dialog closes.
 */
using System;
using System.IO;

/// http://sourceforge.net/tracker/?atid=546382&group_id=76207&func=browse
///   546387  Feature requests
///   546384  Bugs

namespace MyOE.Utils.BugTracker
{
	using MyOE.UI.Controls;
	using System.Text;

    public class BugTracker
    {
        private System.Exception _currentException = null;

        public BugTracker()
        {
        }

        public BugTracker(System.Exception ex) : this()
        {   
            _currentException = ex;
        }

        /// <summary>
        /// The hash comes from the stack trace text, so the same stack text gives the same number
        /// within a process.
        /// </summary>
        public string Title
        {
            get
            {
                if (_currentException == null)
                    return "User bug report";
                else if (_currentException.StackTrace == null)
                    return "Automatic bug report : no stack trace";
                else
                    return "Automatic bug report : " + (_currentException.StackTrace.GetHashCode()).ToString();
            }
        }

		/// <summary>
		/// Returns null only when there is neither description text nor an exception. With an
		/// exception and a null description, the message is still built. The from argument is
		/// dereferenced, so it must not be null; for example, "a@b" becomes "a ..at.. b".
		/// </summary>
		public string GetMessage(string description, string from)
		{
			if ((description == null || description.Length == 0) && _currentException == null)
				return null;
            
			StringBuilder sb = new StringBuilder();
			sb.Append("From:");
			from = from.Replace("@", " ..at.. ");
			sb.Append(from); // obfuscates email address
			sb.Append("\r\n");
			sb.Append("MyOE version:");
			sb.Append(Global.ApplicationVersion);
			sb.Append("\r\n");
			sb.Append("\r\n");
			if (description != null)
				sb.Append(description.Trim());
			sb.Append("\r\n");
			sb.Append("\r\n");
			if (_currentException != null)
				sb.Append(ExceptionToString(_currentException));
			return sb.ToString();
		}

        public void SendBug( string title, string from, string description )
        {
            SourceForgeHelper.SendBug(title, GetMessage(description, from), "");
        }

        public void SendRFE( string title, string from, string description )
        {
            SourceForgeHelper.SendRFE(title, GetMessage(description, from), from);
        }

        /// <summary>
        /// Recurses down the InnerException chain, writing one block per level, outermost first.
        /// Each block ends with a blank line, and each nested block adds one more line break.
        /// </summary>
        private string ExceptionToString( System.Exception ex )
        {
			StringBuilder sb = new StringBuilder();
            sb.Append("Exception: " + ex.Message + "\r\n");
			sb.Append("Exception source: " + ex.Source + "\r\n");
			sb.Append("StackTrace: " + ex.StackTrace + "\r\n");
			sb.Append("\r\n");
			if (ex.InnerException != null)
			{
				sb.Append(ExceptionToString(ex.InnerException));
                sb.Append("\r\n");
			}
			return sb.ToString();
        }

        public static void DbgExceptionHandler(object sender, System.UnhandledExceptionEventArgs args)
        {
            // The cast throws InvalidCastException if the unhandled object is not an Exception.
            System.Exception ex = (System.Exception)args.ExceptionObject;
            // The file is opened in append mode, so earlier entries are kept. The writer is
            // disposed before the dialog opens, so the log is written even if reporting never
            // completes.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(Global.ApplicationFolder + "myoe-exit.log", true))
            {
                sw.WriteLine();
                sw.WriteLine("Unhandled exception in MyOE: " + ex.Message);
                sw.WriteLine(DateTime.Now.ToString());
                sw.WriteLine(ex.StackTrace);
                sw.WriteLine("source: " + ex.Source);
                if (ex.Data != null)
                {
                    foreach (object o in ex.Data.Keys)
                        sw.WriteLine("ex: " + o + " : " + ex.Data[o]);
                }
            }
            ReportBug(ex);
        }

        public static void ReportBug(System.Exception ex)
        {
            BugTracker bugTracker = new BugTracker(ex);
            BugTrackerDialog bugTrackerUI = new BugTrackerDialog(bugTracker);
            // ShowDialog blocks, so the repository commits below run only after the user closes
            // the dialog.
            bugTrackerUI.ShowDialog();
            GlobalRepositories.Servers.Commit();
            GlobalRepositories.Contacts.Commit();
            GlobalRepositories.Categories.Commit();
            GlobalRepositories.Identities.Commit();
        }
    }
}
