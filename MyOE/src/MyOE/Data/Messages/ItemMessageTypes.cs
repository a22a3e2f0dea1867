using System.Collections.Generic;

namespace MyOE.Data.Messages
{
	/// <summary>
	/// Stored in message.info_read. Alias names share one value; unread is 0, pending 4, draft 5.
	/// </summary>
	public enum ItemMessageState
	{
		UnRead = 0, Unread = 0, MailUnread = 0,
		Read = 1, READ = 1,
		MailNormal = 2,
		MailPresent = 3,
		// A reply or forward is "written" once queued for sending (ComposeMessageDialog links it then).
		Pending = 4, Outbox = 4, Scheduled = 4, ReplyWritten = 4, ForwardWritten = 4,
		Draft = 5, Reply = 5
	}

	/// <summary>
	/// Stored in message.messagetype. Folders list the types below 2 (header only and received
	/// messages); received messages are 1, which the Today folder selects.
	/// </summary>
	public enum ItemMessageType
	{
		// A header-only message is the one TextEditor offers to download (it tests ParentMessage).
		PARTIAL = 0, ParentMessage = 0,
		Normal = 1, NEW = 1, NEW_AND_ATTACHMENT = 1, FULL = 1,
		DELETED = 2,
		Draft, Reply, ReplyAll, ReplyToAll = ReplyAll, Replied, Forward, ForwardAsAttachment, Forwarded, Redirected
	}

	public enum ItemMessageContentType
	{
		// A received message is Normal and ProgressManager counts PlainMail as mail (not post): one value.
		Normal, Mail = Normal, PlainMail = Mail, RSS, HTML
	}

	public enum MessageItemWarning
	{
		None, Error
	}

	public class ItemMessageList : List<IMessageItem>
	{
	}
}
