using MyOE.UI.Controls;
using System.Drawing;
using MyOE.Utils;
using MyOE.Data.Folders;
using MyOE.Net.IMAP;
using MyOE.Data;


namespace MyOE.Data.Messages {
	/// <summary>
	/// MailMessageTrashFolder class.
	/// </summary>
	public class MailMessageTrashFolder : MailMessageFolder {

		/// <summary>
		/// Defines trash folder.
		/// </summary>
		public const string TrashFolder = "4000";

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="param">Param.</param>
		public MailMessageTrashFolder(string param) : base(param) { }

		/// <summary>
		/// True if item is contained in the folder / repository.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <returns>Is contained.</returns>
		public override bool Contains(IItem item) {
			if (item is MessageItem) {
				MessageItem msg = (MessageItem) item;
				// The match is by folder string; this must agree with the numeric folder=4000 used
				// in QueryString.
				if (msg.FolderString == TrashFolder)
					return true;
			}
			// Non-message items are never contained, unlike the spam folder, which defers to the
			// base class.
			return false;
		}

		/// <summary>
		/// Queryfolder query string.
		/// </summary>
		public override string QueryString {
			get {
                return " where folder=4000";
			}
		}

		/// <summary>
		/// Get folder icon.
		/// </summary>
		/// <param name="item">Folder icon.</param>
		/// <returns>Icon.</returns>
		public override Bitmap GetFolderIcon(FolderItem item) {
			return (Bitmap)MyOEData.Properties.Resources.trash;
		}
	}
}
