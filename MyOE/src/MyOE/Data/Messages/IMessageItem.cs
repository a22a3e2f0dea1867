/*
 * Declares what a mail or news message exposes to plug-ins: addresses, subject, stored state, type
 * and content type, category, folder, parsed form and attachments, plus loading the full item and
 * building a reply.
 */
using System.Collections.Generic;
using MyOE.UI.Controls;
using MyOE.Utils;
using MyOE.Utils.Message;
using MyOE.Data.Messages.Categories;

namespace MyOE.Data.Messages
{
	/// <summary>
	/// A mail or news message as the plug-ins see it.
	/// </summary>
	public interface IMessageItem : IItem
	{
		string ID { get; set; }
		MailAddress From { get; set; }
		MailAddress[] To { get; set; }
		MailAddress[] CC { get; set; }
		MailAddress[] BCC { get; set; }
		string Subject { get; set; }
		bool IsMail { get; }
		bool IsSpam { get; set; }
		ItemMessageState MessageState { get; set; }
		ItemMessageType MessageType { get; set; }
		ItemMessageContentType MessageContentType { get; set; }
		ICategoryItem Category { get; set; }
		/// <summary>
		/// A string: MailMessageFolder.Contains compares it with the text of its numeric folder ID.
		/// </summary>
		string FolderString { get; set; }
		MessageParser Parser { get; }
		List<IAttachment> Attachments { get; }
		XMLParam MessageParam { get; set; }
		Item GetFullItem();
		IMessageItem GenerateReply(ItemMessageContentType contenttype, ItemMessageType messagetype, string quotedtext);
	}
}
