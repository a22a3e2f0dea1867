using MyOE.UI.Controls;
using System.Drawing;
using MyOE.Utils;
using MyOE.Data.Folders;
using MyOE.Net.IMAP;

namespace MyOE.Data.Messages {
	/// <summary>
	/// Mail message folder.
	/// </summary>
	public class MailMessageInboxFolder : MailMessageFolder {
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="param">Params.</param>
		public MailMessageInboxFolder(string param) : base("0") { }

		/// <summary>
		/// Get folder icon.
		/// </summary>
		/// <param name="item">Foler item.</param>
		/// <returns>Icon.</returns>
		public override Bitmap GetFolderIcon(FolderItem item) {
			// The param argument is not used by this folder; the base is always built with "0".
			return (Bitmap) MyOEData.Properties.Resources.folderinbox;
		}
	}
}
