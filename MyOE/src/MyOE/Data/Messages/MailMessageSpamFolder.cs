using System;
using MyOE.UI.Controls;
using System.Drawing;
using MyOE.Utils;
using System.Data;
using MyOE.Data.Folders;
using MyOE.Net.IMAP;
using MyOE.Data;


namespace MyOE.Data.Messages {
	/// <summary>
	/// MailMessageSpamFolder class.
	/// </summary>
	public class MailMessageSpamFolder : MailMessageFolder {

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="param">Param.</param>
		public MailMessageSpamFolder(string param): base(""){
			// The Param setter is overridden to do nothing, so this assignment has no effect and
			// FolderID stays -1.
			Param = param;
			FolderID = -1;
		}

		/// <summary>
		/// True if supports all messages count.
		/// </summary>
		public override bool SupportFolderCount { get { return true; } }

		/// <summary>
		/// True if item is contained in the folder / repository.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <returns>Is contained.</returns>
		public override bool Contains(IItem item) {
			// Messages are matched only by their spam flag, whatever folder they are stored in.
			if (item is MessageItem) {
				MessageItem msg = item as MessageItem;
				if (msg.IsSpam)
					return true;

				return false;
			} else {
				return base.Contains(item);
			}
		}

		/// <summary>
		/// Don't reset folder ID.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override string Param {
			set {
			}
		}

		/// <summary>
		/// Queryfolder query string.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override string QueryString {
			get {
				// Selects spam rows whose messagetype is below 2.
				return " where isspam=1 and messagetype<2";
			}
		}

		/// <summary>
		/// Get folder icon.
		/// </summary>
		/// <param name="item">Folder.</param>
		/// <returns>Icon.</returns>
		public override Bitmap GetFolderIcon(FolderItem item) {
			return MyOEData.Properties.Resources.folderjunk;
		}
	
		/// <summary>
		/// Modify item folder.
		/// </summary>
		/// <param name="folder">Folder item.</param>
		/// <param name="connection">Database connection.</param>
		public override void ModifyItemFolder(FolderItem folder, IDbConnection connection)  {
			string query = "SELECT count(*) from " + TableName + " WHERE isspam=1 AND info_read=0"; 
			int unread = DatabaseHelper.ExecuteScalarQuery(connection, query);
			folder.UnreadItemCount = unread;
			folder.ItemCount = Count;
			// Highlighted whenever at least one spam message is unread.
			if (unread.ToString() != "0") {
				folder.HightLighted = true;
			} else {
				folder.HightLighted = false;
			} 
 
		}

		/// <summary>
		/// RemoveAllItemsOlderThan.
		/// </summary>
		/// <param name="date">Date.</param>
		/// <returns>Number of removed items.</returns>
		public override int RemoveAllItemsOlderThan(DateTime date)
		{
			// The cutoff is moved back one day from midnight of the given date, and rows received
			// on or before that are deleted.
			DateTime datebis = date.Date.Subtract(new TimeSpan(1, 0, 0, 0, 0));
            // The #MM/dd/yyyy# literal is formatted with the invariant culture so the date text
            // does not depend on the user's locale.
            string query = "delete * from message where isspam=1 and receiveddate <= " + datebis.ToString("#MM/dd/yyyy#", System.Globalization.CultureInfo.InvariantCulture);
			int i = DatabaseHelper.ExecuteNonQuery(query);
			return i;
		}
	}
}
