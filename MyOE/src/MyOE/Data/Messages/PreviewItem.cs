/*
 * Declares the read-mostly view of an item shown in a preview: sender and recipients, subject,
 * date, attachments, events, warnings, importance, replies and the text in HTML or plain form,
 * plus a spam toggle.
 */
using System;
using System.Collections.Generic;
using MyOE.Data.Messages;

using MyOE.Utils;
using MyOE.Data.Events;
using MyOE.UI.Controls;
using MyOE.Utils.Message;

using System.Drawing;

namespace MyOE.Data.Messages
{
	public delegate void HotTrackEvent(object data);

  public interface IPreviewItem
  {

    List<EventItem> Events { get; }
    List<IAttachment> Attachments {get;}
    string WarningMessage {get;}
		bool IsSpam {	get; }
		MailAddress From { get; }
    bool AllowImage { get; }
    int AttachmentSize { get; }
		string ID { get; }
		/// <summary>
		/// The only settable member, so search code can store a relevance score on the item.
		/// </summary>
		float SearchScore { get; set; }

		MailAddress[] CC { get; }
		MailAddress[] BCC { get; }
		MailAddress[] To { get;	}

    Image PreviewImage { get; }
    string Subject { 	get;}
    bool IsEvent { get; }
    
    DateTime HeaderDate {get;}
    void ToggleSpamStatus();
    MessageItemWarning Warning { get; }
    MessageImportance Importance { get; }

    int RepliesCount { get; }
    ItemMessageList Replies { get; }

    string GetMessageText(bool html);

    string CustomHeader { get; }
  }
}
