using MyOE.UI.Controls;

namespace MyOE.Data.Messages
{
	/// <summary>
	/// A local mail folder: the listed messages of one message.folder value.
	/// </summary>
	public class MailMessageFolder : MailMessageRepository
	{
		public int FolderID;

		public MailMessageFolder(string folderId) : base("")
		{
			Param = folderId;
		}

		/// <summary>
		/// Sets the folder.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override string Param
		{
			set { FolderID = int.Parse(value); }
		}

		/// <summary>
		/// Reloads the folder's messages after they changed on the server.
		/// </summary>
		public virtual void ResetAllMessageFolder()
		{
			CreateListFromDB();
		}

		public override bool Contains(IItem item)
		{
			MessageItem msg = item as MessageItem;
			if (msg != null)
				return msg.FolderString == FolderID.ToString() && msg.MessageType < ItemMessageType.DELETED
					&& (!msg.IsSpam || (AssociatedFolderItem != null && AssociatedFolderItem.DisplaySpam));
			return base.Contains(item);
		}

		[System.ComponentModel.Browsable(false)]
		public override string QueryString
		{
			get
			{
				if (AssociatedFolderItem != null && AssociatedFolderItem.DisplaySpam)
					return " where folder=" + FolderID + " and messagetype<2";
				return " where isspam=0 and folder=" + FolderID + " and messagetype<2";
			}
		}
	}

	/// <summary>
	/// The messages of one category (the constructor parameter), invisible categories included.
	/// </summary>
	public class CategorizedMessageRepository : MailMessageRepository
	{
		string _category;

		public CategorizedMessageRepository(string category) : base("")
		{
			_category = category;
		}

		public override bool Contains(IItem item)
		{
			MessageItem msg = item as MessageItem;
			if (msg != null)
				return (string)msg.Properties["category"] == _category && !msg.IsSpam;
			return base.Contains(item);
		}

		[System.ComponentModel.Browsable(false)]
		public override string QueryString
		{
			get { return " where isspam=0 and messagetype<2 and category=" + int.Parse(_category); }
		}
	}

	/// <summary>
	/// Stores the messages a compose window writes (replies, drafts, outgoing mail).
	/// </summary>
	public class ReplyRepository : MailMessageRepository
	{
		public ReplyRepository(string param) : base("") { }
	}
}
