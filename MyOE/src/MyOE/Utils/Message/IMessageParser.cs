/*
 * Declares access to a parsed mail message: header values through a settable string indexer,
 * addresses as text and as MailAddress objects, body text as plain or HTML, and sizes.
 */
using System;

namespace MyOE.Utils.Message
{
	public interface IMessageParser
	{
		string this[string str] {get;set;}
		string References {get;}
		string GetMessageText(bool html);
		string GetHeaderText();
		string MessageID {get;}
		DateTime Date {get;}
		string Subject {get;}
		string Uidl {get;}
		int HeaderSize {get;}
		MyOE.Utils.MailAddress From {get;}
		string FromStr {get;}
		string ToStr {get;}
		string CCStr{get;}
		string BCCStr{get;}
		MyOE.Utils.MailAddress[] To {get;}
		MyOE.Utils.MailAddress[] CC {get;}
		MyOE.Utils.MailAddress[] BCC {get;}
		int AttachmentsSize {get;}
	}
}
