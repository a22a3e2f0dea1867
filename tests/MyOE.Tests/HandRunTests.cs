/*
 * Checks on mail UI objects built directly, each on a new database. The compose dialog's To and
 * Subject fields must show when no identity exists. A message holding only headers must offer its
 * download among the editor's info tips. The preview control must be visible again when a message
 * is shown after a spell with none.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using MyOE.Data;
using MyOE.Data.Messages;
using MyOE.Data.Messages.Controls;
using MyOE.Data.Messages.Dialog;
using MyOE.UI.Controls;
using Xunit;

namespace MyOE.Tests
{
	/// <summary>Faults seen when running the mail jobs by hand from the main window.</summary>
	[Collection("Database")]
	public class HandRunTests
	{
		[Fact]
		public void NewMailShowsToAndSubjectOnFirstUse()
		{
			DatabaseTests.NewDatabase();
			// First use: no identity exists yet.
			MessageItem item = new MessageItem(new Hashtable(), new POPMailMessageRepository(""));
			item.MessageType = ItemMessageType.Draft;
			item.ID = "-1";
			ComposeMessageDialog dlg = new ComposeMessageDialog(item);
			foreach (string name in new[] { "toField", "subjectField" })
				Assert.True(((MyOE.UI.Controls.Field.Field)typeof(ComposeMessageDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg)).ShowField, name);
		}

		[Fact]
		public void HeaderOnlyMessageOffersItsDownload()
		{
			DatabaseTests.NewDatabase();
			MailMessageInboxFolder inbox = new MailMessageInboxFolder("0");
			MessageItem msg = inbox.CreateFromString("From: Ann <ann@example.org>\r\nSubject: hello\r\n\r\n");
			// PARTIAL marks a message that holds only its headers, which must make the editor
			// offer to download it.
			msg.MessageType = ItemMessageType.PARTIAL;
			TextEditor editor = new TextEditor();
			editor.Message = msg;
			Assert.Contains(editor.InfoText.Items.Cast<InfoTipText>(), t => t.Text.Contains("download it now"));
		}

		[Fact]
		public void PreviewShowsTheSameMessageAgainAfterNoneWasSelected()
		{
			DatabaseTests.NewDatabase();
			MailMessageInboxFolder inbox = new MailMessageInboxFolder("0");
			MessageItem msg = inbox.CreateFromString("From: Ann <ann@example.org>\r\nSubject: hello\r\n\r\nhi\r\n");
			// As the main window's list does: the message, then no selection, then the same message again.
			using (MessagePreviewControl preview = new MessagePreviewControl())
			{
				preview.Message = msg;
				// The null in between stands for a spell with no selection, and the same message
				// is then set again.
				preview.Message = null;
				preview.Message = msg;
				Assert.True(preview.Visible);
			}
		}
	}
}
