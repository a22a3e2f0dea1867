/*
 * Stores one mail or news message as a repository item whose fields live in the inherited
 * Properties table: raw header and body bytes, parsed header strings, state flags, and a
 * comma-separated list of linked message IDs in info_reply. Extra settings such as encoding,
 * warning, importance and posting server sit in an XML parameter blob that is loaded lazily and
 * written back to Properties by SaveParam, which runs before each row update. Parsed views (the
 * MessageParser, address arrays, category, linked messages) are cached and reset when the backing
 * property is assigned through its setter. The item draws itself in single-line, preview or table
 * mode and keeps clickable reply and category areas for the mouse handlers. It also builds reply
 * and forward drafts, and sends itself over SMTP once PrepareSend has stored the server and
 * sender.
 */
namespace MyOE.Data.Messages
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using System.Data;
	using System.Drawing;

	using System.IO;
	using System.Text;

	using Util = MyOE.Utils.Util;

	using Categories;

	using MyOE.UI.Controls;
	using MyOE.Utils;
	using MyOE.Data.Identities;
	using MyOE.Utils.Message;
	using MyOE.UI.Helper;
	using MyOE.Plugins;
	using MyOE.Data.Servers;
	using MyOE.Net;
	using MyOE.Net.SMTP;
	using System.Windows.Forms;
	using MyOE.Data.Quoter;
	using MyOE.Data.Events;
	using MyOE.Data.Folders;

	using MailAddress = MyOE.Utils.MailAddress;


	/// <summary>
	/// Every persisted field below is a key in the base class's Properties table; Commit and
	/// UpdateDB come from the base class.
	/// </summary>
	public class MessageItem : RepositoryItem, IMessageItem, IPreviewItem
	{
		/// <summary>
		/// Parsed form of Properties["param"]; it stays null until MessageParam is first read, and
		/// edits to it reach Properties only through SaveParam.
		/// </summary>
		private XMLParam _messageParam;

		/// <summary>
		/// -1 means the item has no search score; DrawMultiLineItem draws the relevance bar only
		/// for other values.
		/// </summary>
		private float _searchScore = -1f;

		/// <summary>
		/// Put in front of the subject text in the preview layout.
		/// </summary>
		public string DebugTag = "";

		/// <summary>
		/// One HotTrackRectangle per drawn link to a related message, in the order of Replies;
		/// DrawMultiLineItem rebuilds it when its count differs from RepliesCount.
		/// </summary>
		private ArrayList _replyArray = null;

		/// <summary>
		/// Icons shared by all items, loaded once and given a transparent colour by the static
		/// constructor.
		/// </summary>
		private static Bitmap _imgReplied,
			_imgHeaderOnly,
			_imgNormal,
			_imgEvent,
			_imgMailRead,
			_imgMailUnread,
			_imgMailReplied,
			_imgAttachment,
			_imgWarning;

		public static Bitmap _imgLowImportance;

		/// <summary>
		/// Clickable area around the category name in preview mode; created on the first preview
		/// draw that has a category.
		/// </summary>
		private HotTrackRectangle _categoryRect;

		/// <summary>
		/// Cached parse of FromStr; setting FromStr resets it so From parses again.
		/// </summary>
		private MailAddress _fromParser;
		public MailAddress[] _toParser;
		private MailAddress[] _ccParser;
		private MailAddress[] _bccParser;

		/// <summary>
		/// A 1x1 bitmap's Graphics, used only so Height can measure the warning text outside a
		/// paint call.
		/// </summary>
		static Graphics _tempGraphics = Graphics.FromImage(new Bitmap(1, 1));

		/// <summary>
		/// Category resolved on the first read of Category and reused afterwards; the setter
		/// replaces it.
		/// </summary>
		private ICategoryItem _cat;

		/// <summary>
		/// Weak so the garbage collector can reclaim a parsed message; Parser rebuilds it from
		/// Header and Content when the target is gone.
		/// </summary>
		private WeakReference _parser;


		/// <summary>
		/// The table becomes the item's Properties via the base constructor; nothing is parsed
		/// until a property is first read.
		/// </summary>
		public MessageItem(Hashtable table, Repository parent) : base(table, parent)
		{
		}

		/// <summary>
		/// Returns "" when no body is stored. In HTML mode, text without "&lt;body" is wrapped into
		/// a full document, so "&lt;p&gt;Hi&lt;/p&gt;" becomes
		/// "&lt;html&gt;&lt;body&gt;&lt;p&gt;Hi&lt;/p&gt;&lt;/body&gt;&lt;/html&gt;"; a null result
		/// from the parser is returned as null.
		/// </summary>
		public string GetMessageText(bool html)
		{
			if (string.IsNullOrEmpty(Content))
				return "";

			string result = Parser.GetMessageText(html);
			if (result != null)
			{
				if (html && result.IndexOf("<body") == -1)
				result = "<html><body>" + result + "</body></html>";
			}
			return result;
		}

		#region IPreviewItem Members
		public string CustomHeader
		{
			get { return ""; }
		}

		/// <summary>
		/// Picture of the contact whose address matches the sender, or null when no contact
		/// matches.
		/// </summary>
		public Image PreviewImage
		{
			get 
			{
				MyOE.Data.Contacts.ContactItem ci = GlobalRepositories.Contacts.FindContact(From);
				if (ci == null)
					return null;

				return ci.ContactImage;
			}
		}
		#endregion

		public List<IAttachment> Attachments
		{
			get
			{
				return Parser.Attachments;
			}
		}

		/// <summary>
		/// Images are allowed only when the message is not marked as spam and its sender is found
		/// in the contacts.
		/// </summary>
		public bool AllowImage
		{
			get
			{
				if (!IsSpam && GlobalRepositories.Contacts.FindContact(From) != null)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// An item that the owner no longer contains is hidden unless it is selected in the owner's
		/// current list, so a selected item stays visible.
		/// </summary>
		public override bool Visible
		{
			get {
				if (!Owner.Contains(this) &&
				    !Selected(Owner.CurrentListCtrl))
				    return false;
				    
				return base.Visible;
			}

			set {
				base.Visible = value;
			}
		}

		/// <summary>
		/// Get list of events appended to this message.  If none are
		/// present, returns a list with zero items.
		/// </summary>
		public List<EventItem> Events
		{
			get
			{
				// Rebuilt on every read. Each attachment, whatever its type, is written to a
				// temporary file because ImportVCalendar takes a path, and the file is deleted
				// after the import.
				List<EventItem> events = new List<EventItem>();

				if (Attachments != null)
				{
					foreach (MimeEntry me in Attachments)
					{
						string tempFile = Path.GetTempFileName();
						FileStream fs = new FileStream(tempFile, FileMode.OpenOrCreate);
						fs.Write(me.Attachment, 0, me.Attachment.Length);
						fs.Close();


						List<EventItem> eventItems = EventRepository.ImportVCalendar(tempFile);
						events.AddRange(eventItems);
						File.Delete(tempFile);
					}
				}

				// A body that starts with BEGIN:VCALENDAR after leading whitespace is imported the
				// same way, using the parser's plain-text body.
				if (Content.TrimStart(new char[0]).StartsWith("BEGIN:VCALENDAR"))
				{
					string tempFile = Path.GetTempFileName();
					StreamWriter sw = new StreamWriter(tempFile);
					sw.Write(Parser.GetMessageText(false));
					sw.Close();

					List<EventItem> eventItems = EventRepository.ImportVCalendar(tempFile);
					events.AddRange(eventItems);
					File.Delete(tempFile);
				}


				return events;
			}
		}

		/// <summary>
		/// MessageParam changes made through its indexer persist only after this runs; UpdateRow
		/// and the MessageParam setter both call it.
		/// </summary>
		public void SaveParam()
		{
			Properties["param"] = MessageParam.GetXMLString();
		}

		public string WarningMessage
		{
			get { return MessageParam["warningmessage"]; }
			// Writes and calls UpdateDB only when the text really changes, so assigning the same
			// value does no database work.
			set {
				if (value != WarningMessage) {
					MessageParam["warningmessage"] = value;
					UpdateDB();
				}
			}
		}

		/// <summary>
		/// Kept only in the parameter blob as "1" or "0"; while it is true, the FolderString setter
		/// ignores every change.
		/// </summary>
		public bool IsImapMessage
		{
			get {
				return MessageParam["IsImap"] == "1";
			}
			set {
				MessageParam["IsImap"] = value ? "1" : "0";
			}
		}

		/// <summary>
		/// Search score is from 0 to 1.0, reflecting location of match
		/// 0 = bad match
		/// 1 = perfect match
		/// </summary>
		public float SearchScore
		{
			get { return _searchScore; }
			set { _searchScore = value; }
		}
		
		/// <summary>
		/// An empty value reads as None; any other value is parsed as the enum's integer, so "2"
		/// becomes (MessageItemWarning)2.
		/// </summary>
		public MessageItemWarning Warning
		{
			get { return MessageParam["warningtype"] == "" ?
				    MessageItemWarning.None : (MessageItemWarning)int.Parse(MessageParam["warningtype"]); }
			set {
				MessageParam["warningtype"] = ((int)value).ToString();
			}
		}
		
		/// <summary>
		/// An empty value reads as Normal; stored as the enum's integer text, like Warning.
		/// </summary>
		public MessageImportance Importance
		{
			get {
				return MessageParam["importance"] == "" ?
				    MessageImportance.Normal : (MessageImportance)int.Parse(MessageParam["importance"]);
			}
			set {
				MessageParam["importance"] = ((int)value).ToString();
			}
		}
		
		/// <summary>
		/// Parses a full source text and copies its header, body and header fields into Properties.
		/// The defaults block runs only when messagetype is empty, which marks a new message. The
		/// parser is cached last because the Header and Content setters clear _parser.
		/// </summary>
		public void RecreateMailMessageFromSource(string messagesource)
		{
			
			MessageParser mm;
			// The source is decoded with the system default encoding; the item's override encoding
			// is passed as well and is null when none is set.
			mm = new MessageParser(messagesource, System.Text.Encoding.Default, Encoding);

			Header = mm.Header.ReadToEnd();
			if (mm.RawBody != null)
				Content = mm.RawBody.ReadToEnd();
			else
				Content = "";

			Properties["header_subject"] = mm.Subject;
			Properties["headerdate"] = mm.Date;
			Properties["header_from"] = mm.FromStr;
			Properties["header_to"] = mm.ToStr;
			Properties["header_cc"] = mm.CCStr;
			// BCC is copied only when the source has one, so an existing stored BCC stays
			// otherwise.
			if (!string.IsNullOrEmpty(mm.BCCStr))
				Properties["header_bcc"] = mm.BCCStr;
			Properties["header_size"] = mm.HeaderSize;
			Properties["attachment_size"] = mm.AttachmentsSize.ToString();
			Importance = mm.Importance;

			// The custom x-myoe-header value is copied only when the source has a non-empty one.
			if (mm["x-myoe-header"] != null && mm["x-myoe-header"].Length > 0)
				XHeader = mm["x-myoe-header"];

			if (mm.IsMime())
				Properties["header_mime"] = "1";
			else
				Properties["header_mime"] = "0";

			// Only a message without a type gets these initial values: received now, unread,
			// folder "0", category "0", no parent and not spam.
			if (Properties["messagetype"] == null || ((string) Properties["messagetype"]).Trim().Length == 0)
			{
				Properties["messagetype"] = ((int)ItemMessageType.Normal).ToString();
				Properties["receiveddate"] = DateTime.Now;
				Properties["uid"] = mm.Uidl;
				Properties["header_messageid"] = mm.MessageID;
				Properties["header_references"] = mm.References;
				Properties["idparent"] = "-1";
				Properties["itemgroup"] = Group;
				Properties["info_read"] = "0";
				Properties["folder"] = "0";
				Properties["category"] = "0";
				Properties["isspam"] = "0";
				MessageContentType = ItemMessageContentType.Normal;
			}
			
			SetParser(mm);
		}
		
		/// <summary>
		/// Kept only through a weak reference, so this parser survives just as long as something
		/// else holds it.
		/// </summary>
		public void SetParser(MessageParser parser)
		{
			_parser = new WeakReference(parser);
		}

		
		[System.ComponentModel.Browsable(false)]
		public virtual XMLParam MessageParam
		{
			// Built from Properties["param"] on first read and reused afterwards; the setter
			// replaces it and saves at once.
			get {
				if (_messageParam != null)
					return _messageParam;

				_messageParam = new XMLParam();
				_messageParam.SetXMLString((string)Properties["param"]);
				return _messageParam;
			}
			set {
				_messageParam = value;
				SaveParam();
			}
		}

		/// <summary>
		/// SaveParam runs first so the row gets the current XML parameters rather than the text
		/// loaded earlier.
		/// </summary>
		public override void UpdateRow(DataRow row)
		{
			SaveParam();
			base.UpdateRow(row);
		}

		/// <summary>
		/// Post icons use fuchsia as their transparent key and mail icons use white; the event icon
		/// keeps its own colours.
		/// </summary>
		static MessageItem()
		{
			_imgReplied = MyOEData.Properties.Resources.replied;
			_imgHeaderOnly = MyOEData.Properties.Resources.headerpost;
			_imgNormal = MyOEData.Properties.Resources.loadedpost;
			_imgMailRead = MyOEData.Properties.Resources.readmail;
			_imgMailReplied = MyOEData.Properties.Resources.repliedpost;
			_imgMailUnread = MyOEData.Properties.Resources.unreadmail;
			_imgAttachment = MyOEData.Properties.Resources.attachment;
			_imgWarning = MyOEData.Properties.Resources.warning;
			_imgEvent = MyOEData.Properties.Resources._event;
			_imgLowImportance = MyOEData.Properties.Resources.lowimportance;

			_imgNormal.MakeTransparent(Color.Fuchsia);
			_imgHeaderOnly.MakeTransparent(Color.Fuchsia);
			_imgReplied.MakeTransparent(Color.Fuchsia);

			_imgMailRead.MakeTransparent(Color.White);
			_imgMailUnread.MakeTransparent(Color.White);
			_imgAttachment.MakeTransparent(Color.White);
			_imgWarning.MakeTransparent(Color.White);
			_imgLowImportance.MakeTransparent(Color.White);
		}
		
		/// <summary>
		/// Returns this item alone when it is unread, without looking at its children. Otherwise it
		/// gathers unread items from each child's subtree, stopping at the first unread item on
		/// every branch; a read item with no SubItem gives null. For a read root with one read
		/// child that has two unread children, the result holds those two.
		/// </summary>
		public ItemList GetUnreadThread(int length)
		{
			if (MessageState == ItemMessageState.UnRead)
			{
				ItemList l = new ItemList();
				l.Add(this);
				return l;
			}
			else if (SubItem != null)
			{
				ItemList l = new ItemList();
				foreach (MessageItem m in SubItem)
				{
					ItemList l2 = m.GetUnreadThread(length);
					if (l2 != null)
						l.AddRange(l2);
				}
				return l;
			}
			return null;
		}

		#region Public Items

		public string FromStr
		{
			get {
				return (string) Properties["header_from"];
			}
			set {
				Properties["header_from"] = value;
				_fromParser = null;
			}
		}

		/// <summary>
		/// Parsed lazily from FromStr and null when header_from is missing; the setter stores the
		/// address's DisplayID text.
		/// </summary>
		public MailAddress From
		{
			get {
				if (_fromParser == null && FromStr != null)
					_fromParser = new MailAddress(FromStr);
				return _fromParser;
			}
			set {
				FromStr = value.DisplayID;
			}
		}

		/// <summary>
		/// Sender first, then To, CC and BCC; GenerateReply uses it as the To list of a reply-all.
		/// </summary>
		public MailAddress[] AllRecipients
		{
			get {
				List<MailAddress> result = new List<MailAddress>();

				result.Add(From);
				result.AddRange(To);
				result.AddRange(CC);
				result.AddRange(BCC);

				return result.ToArray();
			}
		}
		
		/// <summary>
		/// Loads the full item when the header is missing, then joins header and body with a blank
		/// line; the builder is sized exactly to header plus body plus the four characters of
		/// "\r\n\r\n".
		/// </summary>
		public string FullMessage
		{
			get {
				if (Header == null)
					GetFullItem();
				StringBuilder sb = new StringBuilder(Header.Length + Content.Length + 4,
				                                     Header.Length + Content.Length + 4);
				sb.Append(Header);
				sb.Append("\r\n\r\n");
				sb.Append(Content);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Parsed once from header_to; the setter keeps the array and stores its display-form
		/// string, while CC and BCC store ArrayToString output.
		/// </summary>
		public MailAddress[] To
		{
			get {
				if (_toParser == null)
					_toParser = MailAddress.FromString(
					             (string) Properties["header_to"]);
				return _toParser;
			}
			set {
				_toParser = value;
				Properties["header_to"] = MailAddress.ArrayToStringDisplay(value);
			}
		}

		/// <summary>
		/// For news messages header_to holds group names; splitting on commas and semicolons turns
		/// "a.b, c.d;e" into "a.b", "c.d" and "e".
		/// </summary>
		public string[] Newsgroup
		{
			get {
				string result = Properties["header_to"] as string;
				string[] results = result.Split(new char[] {',', ';'});
				for(int i = 0; i < results.Length; i++)
					results[i] = results[i].Trim();
				return results;
			}
		}

		/// <summary>
		/// Uses header_cc when it is not blank, otherwise the first group in Newsgroup.
		/// </summary>
		public string OriginalNewsgroup
		{
			get {
				string result = Properties["header_cc"] as string;
				if (result.Trim().Length == 0)
					return Newsgroup[0];
				return result;
			}
		}
		
		public MailAddress[] CC
		{
			get {
				if (_ccParser == null)
					_ccParser = MailAddress.FromString(
					             (string)Properties["header_cc"]);
				return _ccParser;
			}
			set {
				_ccParser = value;
				Properties["header_cc"] =  MailAddress.ArrayToString(value);
			}
		}

		public MailAddress[] BCC
		{
			get {
				if (_bccParser == null)
					_bccParser = MailAddress.FromString(
					             (string)Properties["header_bcc"]);
				return _bccParser;
			}
			set {
				_bccParser = value;
				Properties["header_bcc"] = MailAddress.ArrayToString(value);
			}
		}
		
		public string GetAllRecipient()
		{
			return MailAddress.ArrayToString(GetAllRecipientArray());
		}
		
		/// <summary>
		/// Removes the item from its folder's counts, then takes this item's ID out of the
		/// info_reply list of every linked message and commits each of them.
		/// </summary>
		public override bool OnDelete()
		{
			GlobalRepositories.Folders.RemoveItemFromFolderCount(this, MessageState != ItemMessageState.UnRead);
			if (RepliesCount > 0)
			{
				MessageItem mi; 
				
				//remove all references to itself			
				foreach (IMessageItem o in Replies)
				{					
					mi = (MessageItem) o;
					mi.RemoveReply(ID);
					mi.Commit();
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// To, then BCC, then CC, without the sender; Send uses these addresses as the SMTP
		/// recipients.
		/// </summary>
		public MailAddress[] GetAllRecipientArray()
		{
			ArrayList al = new ArrayList();
			al.AddRange(To);
			al.AddRange(BCC);
			al.AddRange(CC);
			return (MailAddress[])(al.ToArray(typeof(MailAddress)));
		}
		
		/// <summary>
		/// A List-Post header means a mailing list: "&lt;mailto:X&gt;" loses its "&lt;mailto:" and
		/// "&gt;" to give X as the only recipient; without it the reply goes to the sender.
		/// </summary>
		public MailAddress[] GetDefaultReplyRecipient()
		{	
			string post = Parser["list-post"];
			if (post.Length > 0)
			{
				post = post.Replace("<mailto:", "");
				post = post.Replace(">", "");
				return new MailAddress[] {new MailAddress(post) };
			}
			else
			{
				return new MailAddress[] { From };
			}
		}

		/// <summary>
		/// 17 pixels unless the owner draws in preview mode. In preview mode it is 37 plus one text
		/// line per linked message plus the height of the wrapped warning text; for example two
		/// linked messages with a 13-pixel font and no warning give 37 + 2 * 15 = 67.
		/// </summary>
		public override int Height
		{
			get {
				if (DisplayListCtrl == null)
					return 17;

				if (Owner.DrawItemsDisplayMode == DisplayMode.Preview )
				{
					//the width calculation here is rough estimate only
					int itemwarningheight = 0;
					if (Warning != MessageItemWarning.None)
						itemwarningheight = (int) _tempGraphics.MeasureString(WarningMessage,
						                                                      _smallFont,
						                                                      ItemRectangle.Width - _imgMailRead.Width - 10).Height;
					return 37 + this.RepliesCount * (_normalFont_Height+2) + itemwarningheight;
				}

				return 17;
			}
		}
		
		/// <summary>
		/// Applies the show or collapse pass, and when nothing in this subtree is left visible
		/// afterwards, it makes every item in the subtree visible again rather than leaving the
		/// whole thread hidden.
		/// </summary>
		public void ShowAllThread(bool bShow)
		{
			_ShowAllThread(bShow);
			if (!HasChildrenVisible)
				HasChildrenVisible = true;
		}
		
		/// <summary>
		/// Showing makes every item in the subtree visible. Collapsing hides an item unless it is
		/// unread, its parent message is unread, or one of its direct children is unread.
		/// </summary>
		void _ShowAllThread(bool bShow)
		{
			if (bShow)
			{
				Visible = true;

				if (SubItem != null)
				{
					foreach (MessageItem mi in SubItem)
					{
						mi._ShowAllThread(bShow);
					}
				}
			}
			else
			{
				Visible = false;

				if (MessageState == ItemMessageState.UnRead ||
				   	(parentItem is MessageItem && ((MessageItem)parentItem).MessageState == ItemMessageState.UnRead))
				{
					Visible = true;
				}

				if (SubItem != null)
				{
					foreach (MessageItem mi in SubItem)
					{
						if (mi.MessageState == ItemMessageState.UnRead)
							Visible = true;
						mi._ShowAllThread(bShow);
						
					}
				}
			}
		}

		/// <summary>
		/// The getter is true when this item or any descendant is visible; the setter writes the
		/// same value to the whole subtree.
		/// </summary>
		private bool HasChildrenVisible
		{
			get {
				if (Visible)
					return true;

				if (SubItem != null)
				{
					foreach (MessageItem mi in SubItem)
					{
						if (mi.HasChildrenVisible)
							return true;
					}
				}

				return false;
			}

			set {
				Visible = value;
				if (SubItem != null)
				{
					foreach (MessageItem mi in SubItem)
					{
						mi.HasChildrenVisible = value;
					}
				}

			}
		}
		#endregion

		/// <summary>
		/// A missing subject reads as "", so callers can concatenate it without a null check.
		/// </summary>
		public string Subject
		{
			get {
				if (Properties["header_subject"] == null)
					return "";

				return (string) Properties["header_subject"];
			}
			set {
				Properties["header_subject"] = value;
			}
			
		}

		/// <summary>
		/// Stored as the ARGB integer in text form; an empty value or "0" reads as the default
		/// window text colour, so transparent black (ARGB 0) cannot be stored as a colour.
		/// </summary>
		public Color TextColor
		{
			get {
				string color = (string) Properties["textcolor"];

				if (color == null || color.Length == 0 || color == "0")
					return SystemColors.WindowText;
				else
				{
					Color c = Color.FromArgb(int.Parse(color));
					return c;
				}
				
			}
			set {
				Properties["textcolor"] = value.ToArgb().ToString();
			}
			
		}

		/// <summary>
		/// Stored as ARGB integer text like TextColor; an empty value reads as the window
		/// background colour.
		/// </summary>
		public Color BackgroundColor
		{
			get {
				string color = (string) Properties["backgroundcolor"];

				if (color.Length == 0)
					return SystemColors.Window;
				else
					return Color.FromArgb(int.Parse(color));
				
			}
			set {
				Properties["backgroundcolor"] = value.ToArgb().ToString();
			}
			
		}
		
		public IPosterIdentityItem DefaultPostingIdentity
		{
			get { return ((MessageRepository)_owner).DefaultPostingIdentity; }
		}

		#region Public read only properties
		public bool IsForward()
		{
			return (MessageType == ItemMessageType.Forward ||
			        MessageType == ItemMessageType.ForwardAsAttachment);
		}

		public bool IsReply()
		{
			return (MessageType == ItemMessageType.Reply ||
			        MessageType == ItemMessageType.ReplyAll);
		}

		/// <summary>
		/// Kept as bytes in raw_body; setting it clears the cached parser so the next Parser read
		/// parses the new body.
		/// </summary>
		public string Content
		{
			get {
				if (Properties["raw_body"] == null)
					return null;
				return Util.StringFromByte((byte[])Properties["raw_body"]);
			}
			set {
				Properties["raw_body"] = Util.ByteFromString(value);
				_parser = null;
			}
		}
				
		
		
		/// <summary>
		/// return true if this is a mail message
		/// return false if this is a newsgroup
		/// </summary>
		public bool IsMail
		{
			// News messages are stored with folder "-1"; any other folder value counts as mail.
			get {
				return this.FolderString != "-1";
			}
		}

		public bool IsSpam
		{
			get {
				return (string) Properties["isspam"] == "1";
			}
			// The item is taken out of the folder counts before the flag changes and added back
			// after it, so counts move between the spam and normal totals; then listeners are
			// notified.
			set {
				GlobalRepositories.Folders.RemoveItemFromFolderCount(this, MessageState != ItemMessageState.UnRead);
				if (value)
					Properties["isspam"] = "1";
				else
					Properties["isspam"] = "0";
				GlobalRepositories.Folders.AddItemToFolderCount(this, MessageState != ItemMessageState.UnRead);

				GuiInterface.FireMessageItemMarkedAsSpamChange(this);
			}
		}

		/// <summary>
		/// An unknown category ID falls back to the first category, and any exception while looking
		/// it up gives null. The setter does nothing when the ID is unchanged and otherwise moves
		/// the folder counts like IsSpam.
		/// </summary>
		public ICategoryItem Category
		{
			get {
				try
				{
					if (_cat == null)
					{
						_cat = GlobalRepositories.Categories[(string) Properties["category"]] ;
						if (_cat == null)
							_cat = GlobalRepositories.Categories.Items[0] as CategoryItem;
					}
					return _cat;
				}
				catch 
				{
					return null;
				}
			}
			set {
				if ((string)Properties["category"] == value.ID)
					return;

				GlobalRepositories.Folders.RemoveItemFromFolderCount(this, MessageState != ItemMessageState.UnRead);
				Properties["category"] = value.ID;
				_cat = value;
				GlobalRepositories.Folders.AddItemToFolderCount(this, MessageState != ItemMessageState.UnRead);
				GuiInterface.FireMessageItemCategoryChange(this);
			}
		}

		public string XHeader
		{
			get {
				return MessageParam["xheader"];
			}
			set {
				MessageParam["xheader"] = value;
			}
		}

		/// <summary>
		/// Rebuilt when the weak target is gone or was cleared by the Header or Content setters. A
		/// missing body loads the full item first, the override encoding is used when set and the
		/// system default otherwise, and Properties["body"] is cleared once the new parser exists.
		/// </summary>
		public MessageParser Parser
		{
			get {
				MessageParser mp = _parser == null ? null : _parser.Target as MessageParser;
				if (mp == null)
				{
					if (Content == null)
						GetFullItem();

					Encoding enc = Encoding;
					if (enc == null)
						enc = DefaultEncoding;

					mp = new MessageParser(Header, Content, enc, Encoding);
					_parser = new WeakReference(mp);
					Properties["body"] = null;
				}

				return mp;
			}
		}

		public string Header
		{
			get {
				if (Properties["raw_header"] == null)
					return null;
				return Util.StringFromByte((byte[])Properties["raw_header"]);
			}
			set {
				Properties["raw_header"] = Util.ByteFromString(value);
				_parser = null;
			}
		}

		/// <summary>
		/// An empty info_read value reads as 0; a value that fails to parse reads as UnRead.
		/// </summary>
		public ItemMessageState MessageState
		{
			get {
				try
				{
					string bIsRead = (string) Properties["info_read"];
					if (bIsRead == null || bIsRead.Length == 0)
						bIsRead = "0";

					ItemMessageState ms = (ItemMessageState) int.Parse(bIsRead);
					return ms;
				}
				catch (Exception ){ }

				return ItemMessageState.UnRead;
			}
			set {
				// The folder counts are removed under the old read state and added under the new
				// one, so unread totals follow the change.
				GlobalRepositories.Folders.RemoveItemFromFolderCount(this, MessageState != ItemMessageState.UnRead);
				Properties["info_read"] = ((int) value).ToString();
				GlobalRepositories.Folders.AddItemToFolderCount(this, MessageState != ItemMessageState.UnRead);
				GuiInterface.FireMessageItemMarkedAsReadChange(this);
			}
		}

		/// <summary>
		/// A single space means no references; otherwise the value is split on spaces, so
		/// "&lt;a&gt; &lt;b&gt;" gives two entries.
		/// </summary>
		public string[] References
		{
			get {
				if ((string) Properties["header_references"] == " ")
					return new string[0];
				return ((string)Properties["header_references"]).Split(new char[]{' '});
			}
		}

		public string Reference
		{
			get {
				return (string) Properties["header_references"];
			}
			set {
				Properties["header_references"] = value;
			}
		}

		public string FolderString
		{
			get {
				return (string) Properties["folder"];
			}
			// Ignored for IMAP messages; otherwise, only a real change moves the folder counts and
			// fires the folder-change event.
			set {
				if (IsImapMessage)
					return;

				if (FolderString != value)
				{
					GlobalRepositories.Folders.RemoveItemFromFolderCount(this, MessageState != ItemMessageState.UnRead);
					Properties["folder"] = value;
					GlobalRepositories.Folders.AddItemToFolderCount(this, MessageState != ItemMessageState.UnRead);
					GuiInterface.FireMessageItemFolderChange(this);
				}
			}
		}

		/// <summary>
		/// First folder that matches FolderString, or null when none does; the setter stores the
		/// folder's Data value.
		/// </summary>
		public IFolderItem Folder
		{
			get {
				IFolderItem[] fi = GlobalRepositories.Folders.GetMailFolder(FolderString);
				if (fi != null && fi.Length > 0)
					return fi[0];
				return null;
			}
			set {
				FolderString = value.Data;
			}
		}



		/// <summary>
		/// The tag is the linked MessageItem given to the HotTrackRectangle when the link was
		/// built; clicking opens that message.
		/// </summary>
		public void OnReplyClick(object tag)
		{
			MessageItem m = (MessageItem) tag;
			((MessageRepository)Owner).OpenMessage(m);
		}


		/// <summary>
		/// Control that last drew this item; DisplayListCtrl falls back to the owner's current list
		/// until a draw has happened.
		/// </summary>
		ListCtrl _displayListCtrl;

		public ListCtrl DisplayListCtrl
		{
			get {
				if (_displayListCtrl != null)
					return _displayListCtrl;

				return Owner.CurrentListCtrl;
			}
		}
		
		#endregion

		public bool IsEvent
		{
			get {
				return MessageParam["isevent"] == "true";
			}
		}

		/// <summary>
		/// Remembers the drawing control for DisplayListCtrl, then picks the layout from the
		/// owner's display mode; any mode other than Single or Preview uses the table layout.
		/// </summary>
		public override int DrawItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox)
		{
			_displayListCtrl = ctrl;

			if (Owner.ItemsDisplayMode == DisplayMode.Single)
				return DrawSingleLineItem(ctrl, g, posx, indent, posy, column);
			else if (Owner.ItemsDisplayMode == DisplayMode.Preview)
				return DrawMultiLineItem(ctrl, g, posx, posy, column);

			return DrawTableItem(ctrl, g, posx, indent, posy, column);
		}

		/// <summary>
		/// A zero height draws nothing. The 16-pixel icon is centred vertically, so with a height
		/// of 17 it is drawn at posy + 0; the sender name goes right after it.
		/// </summary>
		int DrawSingleLineItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column)
		{
			if (Height == 0)
				return (int) GenericSize.NothingHigh;

			Font f = null;
			if (MessageState != ItemMessageState.Read)
				f = _boldFont;
			else
				f = _normalFont;

			int w = 0;

			w = 16;
			Point p = new Point(posx + indent + _IndentValue * column.Indent,
			                    posy + (Height - w) / 2);
			switch (MessageType)
			{
			case ItemMessageType.Normal:
				// Normal messages show the event icon when Events finds calendar entries, which
				// parses attachments on every draw, then the replied icon when linked messages
				// exist; other types show the header-only icon.
				if (Events.Count > 0)
					g.DrawImage(_imgEvent, p);
				else if (Replies != null && Replies.Count > 0)
					g.DrawImage(_imgReplied, p);
				else
					g.DrawImage(_imgNormal, p);
				break;
			default:
				g.DrawImage(_imgHeaderOnly, p);
				break;
			}

			String s = From.Name;
			if (TextColor != SystemColors.WindowText)
				g.DrawString(s, f,
				             new SolidBrush(TextColor),
				             new Rectangle(posx + indent + _IndentValue * column.Indent + w + 2,
				                           posy,
				                           column.getWidth(ctrl) + 10000,
				                           Height)
				             );
			else
				g.DrawString(s, f,
				             normalTextBrush,
				             new Rectangle(posx + indent + _IndentValue * column.Indent + w + 2,
				                           posy,
				                           column.getWidth(ctrl) + 10000,
				                           Height)
				             );

			return (int) GenericSize.Done;
		}

		/// <summary>
		/// Draws the preview layout: a state icon, the sender on the first line with the date at
		/// its right, the subject on the second line with right-aligned icons and the category,
		/// then one link per linked message and the warning text.
		/// </summary>
		int DrawMultiLineItem(ListCtrl ctrl, Graphics g, int posx, int posy, Column column)
		{
			// Spam items and items whose category shows a colour get a gradient strip behind the
			// left icon, dark grey for spam unless the category has a colour.
			if (IsSpam || 
			    (Category != null && Category.ColorVisible))
			{
				Color c = Color.DarkGray;
				if (Category != null && Category.ColorVisible)
					c = Category.Color;
				
				// The strip is clipped to the icon area and then widened by 4 pixels, so the
				// gradient's right edge falls outside the clip and is cut off.
				Rectangle rect = new Rectangle(0, posy, _imgMailRead.Width + 6,
				                         Height - 1);
				g.SetClip(rect);
				rect.Width += 4;

				MyOERenderer.DrawGradientBack(g, rect, c);
				
				if (Selected(ctrl) || ctrl.HighlightedItem == this)
					MyOERenderer.DrawGradientBorder(g, rect, c);
				
				g.ResetClip();
			}
			 

			Font f = null;
			int lefticonwidth = 3;
			if (IsMail)
			{
				if (MessageState != ItemMessageState.Read)
				{
					f = _boldFont;
					g.DrawImage(IsEvent ? _imgEvent : _imgMailUnread, new Point(3, posy + 2));
					lefticonwidth += _imgMailUnread.Width;
				}
				else
				{
					f = _normalFont;
					g.DrawImage(IsEvent ? _imgEvent : _imgMailRead, new Point(3, posy + 2));
					lefticonwidth += _imgMailRead.Width;
				}
			}
			else 
			{
				// this is a news message
				if (MessageState != ItemMessageState.Read)
				{
					f = _boldFont;
					g.DrawImage(_imgNormal, new Point(3, posy + 2));
					lefticonwidth += _imgMailUnread.Width;
				}
				else
				{
					f = _normalFont;
					g.DrawImage(_imgNormal, new Point(3, posy + 2));

					lefticonwidth += _imgMailRead.Width;
				}
			}

			// Icons are placed from the column's right edge on the second line moving left:
			// attachment, then warning, then low importance. With a 300-pixel column and a
			// 16-pixel attachment icon, the attachment lands at x 280.
			Rectangle r = new Rectangle(column.getWidth(ctrl),
			                            posy + 2 + f.Height + 2, 0, 0);

			if (AttachmentSize > 0)
			{
				r.X -= _imgAttachment.Width + 4;
				r.Width = _imgAttachment.Width;
				r.Height = _imgAttachment.Height;
				g.DrawImage(_imgAttachment, r);
			}

			if (Warning != MessageItemWarning.None ||
			    Importance == MessageImportance.High)
			{
				r.X -= _imgWarning.Width + 2;
				r.Width = _imgWarning.Width;
				r.Height = _imgWarning.Height;
				g.DrawImage(_imgWarning, r);
			}

			if (Importance == MessageImportance.Low)
			{
				r.X -= _imgLowImportance.Width;
				r.Width = _imgLowImportance.Width;
				r.Height = _imgLowImportance.Height;
				g.DrawImage(_imgLowImportance, r);
			}
			
			// Left edge of the last icon drawn, minus 2; the category text is right-aligned
			// against it.
			int categoryrectposition = r.X - 2;


			posy += 2;

			lefticonwidth += 3;
			StringFormat sf = new StringFormat(StringFormat.GenericDefault);
			sf.Trimming = StringTrimming.EllipsisCharacter;


			int categoryrectwidth = 0;

			Brush b = new SolidBrush(TextColor);


			//if we have a category, then draw the category text
			if (Category != null)
			{
				// The category name is right-aligned; it is underlined in the hot-track colour
				// while the mouse is over it.
				sf.Alignment = StringAlignment.Far;
				if (_categoryRect != null &&
				    _categoryRect.Highlighted)
					g.DrawString(Category.Name, _underlineFont,
					             SystemBrushes.HotTrack,
					             new Rectangle(0,
					                           posy + f.Height,
					                           categoryrectposition, Height),
					             sf);
				else
					g.DrawString(Category.Name, f,
					             normalTextBrush,
					             new Rectangle(0,
					                           posy + f.Height,
					                           categoryrectposition, Height),
					             sf);
				sf.Alignment = StringAlignment.Near;

				//find out the width of the category
				categoryrectwidth = (int) g.MeasureString(Category.Name, f,
				                                     column.getWidth(ctrl), sf).Width;

				//create a rectangle and assign what we get to the member _categoryRect
				Rectangle catrect = new Rectangle(categoryrectposition - categoryrectwidth - 2,
				                                  posy + f.Height,
				                                  categoryrectwidth, f.Height);
				if (_categoryRect == null)
					_categoryRect = new HotTrackRectangle(catrect.X, catrect.Y,
					                                      catrect.Width, catrect.Height,
					                                      this,
					                                      new HotTrackEvent(OnCategoryRectangleClick));
				else
				{
					_categoryRect.HitRectangle = catrect;

					// The highlight is cleared when the list highlights another item, because
					// OnMouseMove on this item no longer runs to clear it.
					if (ctrl.HighlightedItem != this)
						_categoryRect.Highlighted = false;
				}
			}

			 
			if (IsSpam)
				b = greyTextBrush;

			// Types up to Normal show the sender; replies, forwards and drafts show their first
			// recipient, and nothing when there is none.
			if (MessageType <= ItemMessageType.Normal)
				g.DrawString(From.Name, f,
				             b,
				             new Rectangle(lefticonwidth,
				                           posy, column.getWidth(ctrl) - 100,
				                           f.Height + 2), sf);
			else if (To.Length > 0)
				g.DrawString(To[0].Name, f,
				             b,
				             new Rectangle(lefticonwidth,
				                           posy, column.getWidth(ctrl) - 100,
				                           f.Height + 2), sf);

			g.DrawString(DebugTag + Subject, _normalFont, greyTextBrush,
			             new Rectangle(lefticonwidth, posy + f.Height,
			                           column.getWidth(ctrl) - lefticonwidth - 10  - categoryrectwidth,
			                           f.Height + 2), sf);

			int h = posy + f.Height + 2;
			int lefticonwidth2 = lefticonwidth + 5;

			// Lists linked messages under the subject, one line each, after a "re/fwd on:" label,
			// or "re/fwd to:" when this message is a reply.
			if (RepliesCount > 0)
			{
				ItemMessageList replies = Replies;
				string s = "re/fwd on: ";
				if (IsReply())
					s = "re/fwd to: ";

				SizeF leftheight = g.MeasureString(s, f, column.getWidth(ctrl) - lefticonwidth - 10, sf);
				h += f.Height + 2;
				
				g.DrawString(s, _normalFont, greyTextBrush,
				             new Rectangle(lefticonwidth2, h,
				                           column.getWidth(ctrl) - lefticonwidth2 - 10,
				                           f.Height + 2), sf);

				lefticonwidth2 += (int)leftheight.Width + 4;

				bool assignreplyarray = false;
				// The link rectangles are rebuilt only when the number of linked messages changed;
				// otherwise the existing ones get new positions and keep their highlight state.
				if ((_replyArray == null) || (RepliesCount != _replyArray.Count))
				{
					_replyArray = new ArrayList();
					assignreplyarray = true;
				}

				int replyarrayindex = 0;
				foreach (MessageItem m in replies)
				{
					if (m == null)
						continue;

					// A reply shows each linked message's sender, a linked forward shows its first
					// recipient with ",..." when there are more, and anything else shows the
					// received date.
					if (IsReply())
						s = m.From.Name;
					else if (m.IsForward())
					{
						if (m.To != null && m.To.Length > 0)
						{
							s = m.To[0].Name;
							if (m.To.Length > 1)
								s += ",...";

						}
						else
							s = "<Unspecified recipient>";
					}
					else
						s = m.ReceivedDate.ToString();

					if (s == null)
						s = "<unknown date>";

					Font f2 = _normalFont;
					Brush b2 = greyTextBrush;
					//assign a new reference if needed
					if (assignreplyarray)
						_replyArray.Add(new HotTrackRectangle(lefticonwidth2, h,
						                                      column.getWidth(ctrl) - lefticonwidth2 -10,
						                                      f.Height + 2,
						                                      m, new HotTrackEvent(OnReplyClick)));

					//otherwise, check if we already have a reference, and if the item's highlighted state
					//has changed
					else if (replyarrayindex < _replyArray.Count)
					{
						// Reuses the rectangle at the same index and moves it to the current
						// position, so a highlight set by OnMouseMove is shown as underlined
						// hot-track text.
						HotTrackRectangle hr = (HotTrackRectangle) _replyArray[replyarrayindex];
						hr.HitRectangle = new Rectangle(lefticonwidth2, h,
						                                column.getWidth(ctrl) - lefticonwidth2 -10,
						                                f.Height + 2);
						if (hr.Highlighted)
						{
							f2 = _underlineFont;
							b2 = SystemBrushes.HotTrack;
						}
					}

					int leftdelta = 0;
					if (m.Warning != MessageItemWarning.None)
					{
						leftdelta = _imgWarning.Width + 2;
						g.DrawImage(_imgWarning, lefticonwidth2, h);
					}
					g.DrawString(s, f2, b2,
					             new Rectangle(leftdelta + lefticonwidth2, h, column.getWidth(ctrl) - lefticonwidth2 - 10,
					                           f.Height + 2), sf);
					h += f.Height + 2;
					++replyarrayindex;
				}
			}
			else
				h += f.Height + 2;


			// The warning text has a 5000-pixel tall box so it wraps freely; Height measures the
			// same text to reserve room for it.
			if (Warning != MessageItemWarning.None)
			{
				g.DrawString(WarningMessage, _smallFont, Brushes.DarkRed, new Rectangle(lefticonwidth, h ,
				                                                                        column.getWidth(ctrl) - lefticonwidth - 10, 5000), sf);
			}

			sf.Alignment = StringAlignment.Far;


			g.DrawString(Util.FormatSmartDate(HeaderDate), f , normalTextBrush,
			             new Rectangle(lefticonwidth , posy, column.getWidth(ctrl) - lefticonwidth - 2, Height), sf);
			
			
			// A 30-pixel outlined bar whose filled width and red opacity scale with the score; a
			// score of 0.5 fills 15 pixels with alpha 127.
			if (SearchScore != -1)
			{
				int barwidth = 30;
				int filledwidth = (int) (barwidth * SearchScore);
				
				Brush filled = new SolidBrush(Color.FromArgb((int) (SearchScore * 255), Color.Red));
				Rectangle r3 = new Rectangle(posx + column.getWidth(ctrl) - barwidth - 4,
				                             posy + f.Height -1, barwidth, 4);
				g.DrawRectangle(Pens.Red, r3);
				r3.Width = filledwidth;
				g.FillRectangle(filled, r3);
			}

			return (int) GenericSize.Done;
		}

		/// <summary>
		/// Only the subject column gets the state icon. The two date columns are formatted from
		/// their properties, other columns use the property of the same name, and a column with no
		/// such property draws nothing.
		/// </summary>
		int DrawTableItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column)
		{
			Font f = null;
			if (MessageState != ItemMessageState.Read)
				f = _boldFont;
			else
				f = _normalFont;

			int w = 0;


			if (column.Name == "header_subject")
			{
				w = 16;
				Point p = new Point(posx + indent + _IndentValue * column.Indent,
				                    posy + (Height - w ) / 2);
				switch (MessageType)
				{
				case ItemMessageType.Normal:
					if (Replies != null && Replies.Count > 0)
						g.DrawImage(_imgReplied, p);
					else
						g.DrawImage(_imgNormal, p);
					break;
				default:
					g.DrawImage(_imgHeaderOnly, p);
					break;
				}
			}

			string s = null;
			if (column.Name == "receiveddate")
			{
				DateTime dt = ReceivedDate;
				s = dt.ToString();
			}
			else if (column.Name == "headerdate")
			{
				DateTime dt = HeaderDate;
				s = dt.ToString();
			}
			else if (Properties.ContainsKey(column.Name))
				s = Properties[column.Name].ToString();

			if (s == null)
				return (int) GenericSize.Done;


			// Sender and recipient columns show only the name part of the parsed address.
			if (s != null && (column.Name == "header_from" || column.Name == "header_to"))
			{
				MailAddress m = new MailAddress(s);
				s = m.Name;
			}

			if (TextColor != SystemColors.WindowText)
				g.DrawString(s, f,
				             new SolidBrush(TextColor),
				             new Rectangle(posx + indent + _IndentValue * column.Indent + w + 2,
				                           posy,
				                           column.getWidth(ctrl) + 10000,
				                           Height)
				             );
			else
				g.DrawString(s, f, normalTextBrush,
				             new Rectangle(posx + indent + _IndentValue * column.Indent + w + 2,
				                           posy,
				                           column.getWidth(ctrl) + 10000,
				                           Height)
				             );

			return (int) GenericSize.Done;
		}

		public override string LinkID
		{
			get {
				return (string)Properties["header_messageid"];
			}
		}

		/// <summary>
		/// Counts the comma-separated IDs in info_reply without loading them, so "12,34" gives 2;
		/// an empty or missing value gives 0.
		/// </summary>
		public int RepliesCount
		{
			get {

				if (Properties["info_reply"] == null)
					return 0;

				string s = ((string) Properties["info_reply"]).Trim();

				if (s.Length == 0)
					return 0;
				else
				{
					string[] results = s.Split(new char[]{','});
					return results.Length;
				}
			}
		}

		string _repliesCacheString = "";
		ItemMessageList _repliesCache;
		/// <summary>
		/// Rebuilt only when info_reply changed since the last build. Each ID is loaded through the
		/// owner, and IDs that no longer load are dropped; the cleaned list is then written back
		/// and committed, so "12,99,34" with 99 missing becomes "12,34".
		/// </summary>
		public ItemMessageList Replies
		{
			get {
				string s = "";
				if (Properties["info_reply"] != null)
					s = ((string) Properties["info_reply"]).Trim();

				if (_repliesCacheString != s || _repliesCache == null)
				{
					_repliesCache = new ItemMessageList();
					_repliesCacheString = "";

					if (s.Length == 0)
						return _repliesCache;

					string[] results = s.Split(new char[]{','});

					MessageItem m;
					foreach(string id in results)
					{
						if (id == "")
							continue;

						m = (MessageItem)Owner.CreateItemFromField("id", id);
						if (m != null)
						{
							_repliesCache.Add(m);
							_repliesCacheString += m.ID + ",";
						}
					}
					if (_repliesCacheString.Length > 0)
						_repliesCacheString = _repliesCacheString.Substring(0, _repliesCacheString.Length - 1);

					//if the replies is out of sync, then resync it and commit
					if (s != _repliesCacheString)
					{
						Properties["info_reply"] = _repliesCacheString;
						Commit();
					}

				}
				return _repliesCache;
			}
		}

		public void RemoveAllReplies()
		{
			Properties["info_reply"] = "";
		}

		/// <summary>
		/// Adds the ID once and commits; when the ID is already listed it returns without
		/// committing.
		/// </summary>
		public void AddReply(string id)
		{
			if (Properties["info_reply"] == null)
				Properties["info_reply"] = "";

			string s = ((string) Properties["info_reply"]).Trim();

			if (s.Length == 0)
				Properties["info_reply"] = id;
			else
			{
				string[] results = s.Split(new char[]{','});

				//check if it's already added.
				foreach(string i in results)
				{
					if (i == id)
						return;
				}
				Properties["info_reply"] = s + "," + id;

			}
			Commit();
		}


		public void RemoveReply(string id)
		{
			// Anything other than a string, including null, leaves the list untouched and skips
			// the commit.
			if (!(Properties["info_reply"] is string))
				return;
			
			string s = (string) Properties["info_reply"];
			// Removes the entries equal to the id, then collapses a doubled comma and trims
			// a trailing one. For example, "12,34,56" with id "34" becomes "12,56".
			s = string.Join(",", Array.FindAll(s.Split(new char[]{','}), x => x.Trim() != id));
			s = s.Replace(",,", ",");
			s = s.TrimEnd(new char[]{','});

			Properties["info_reply"] = s;

			Commit();
		}

		
		/// <summary>
		/// An empty value reads as type 0 and a value that fails to parse gives the enum's default.
		/// </summary>
		public ItemMessageType MessageType
		{
			get {
				try
				{
					string type = (string) Properties["messagetype"] ;
					if (type == null || type.Length == 0)
						type = "0";
					ItemMessageType t = (ItemMessageType) int.Parse(type);
					return t;
				}
				catch (Exception ){ }

				return default(ItemMessageType);
			}
			set {
				Properties["messagetype"] = ((int) value).ToString();
			}
		}

		public string MessageID
		{
			get {
				return (string) Properties["header_messageid"];
			}
			set {
				Properties["header_messageid"] = value;
			}
		}

		public string Uid
		{
			get {
				return (string) Properties["uid"];
			}
			set {
				Properties["uid"] = value;
			}
		}

		/// <summary>
		/// A missing or empty value is first stored as "0" through the setter, so the parse below
		/// always has text to read.
		/// </summary>
		public int AttachmentSize
		{
			get {
				if (Properties["attachment_size"] == null ||
				    ((string) Properties["attachment_size"]).Length == 0)
					this.AttachmentSize = 0;

				return int.Parse((string) Properties["attachment_size"]);
			}
			set {
				Properties["attachment_size"] = value.ToString();
			}
		}

		/// <summary>
		/// A missing value reads as the current time and is not stored.
		/// </summary>
		public DateTime ReceivedDate
		{
			get {
				if (Properties["receiveddate"] == null)
					return DateTime.Now;
				return (DateTime) Properties["receiveddate"];
			}
			set {
				Properties["receiveddate"] = value;
			}
		}

		/// <summary>
		/// HeaderDate caches the first value read from Properties["headerdate"] and returns it from
		/// then on.
		/// </summary>
		bool _headerDateCacheSet;
		DateTime _headerDateCache;
		public DateTime HeaderDate
		{
			get {
				if (!_headerDateCacheSet)
				{
					_headerDateCache = (DateTime) Properties["headerdate"];
					_headerDateCacheSet = true;
				}
				return _headerDateCache;
			}
			set {
				Properties["headerdate"] = value;
			}
		}

		/// <summary>
		/// Held only in a field and not in Properties, so it is not part of the stored row.
		/// </summary>
		public ItemMessageContentType MessageContentType
		{
			get {
				return _contenttype;
			}
			set {
				_contenttype = value;
			}
		}

		public Encoding DefaultEncoding
		{
			get { return System.Text.Encoding.Default; }
		}

		/// <summary>
		/// non-null value  indicates this message was manually changed to a different Encoding
		/// null indicates we just use the charset in the header
		/// </summary>
		public Encoding Encoding
		{
			get {
				// This reads MessageParam, which loads the stored parameters on first use.
				if (MessageParam["encoding"] == null ||
				    MessageParam["encoding"] == string.Empty)
					return null;

				// The stored value is the encoding's header name written by the setter, such as
				// "utf-8".
				Encoding e = Encoding.GetEncoding(MessageParam["encoding"]);
				return e;	
			}
			set {
				if (value == null)
					MessageParam["encoding"] = null;
				else
					MessageParam["encoding"] = value.HeaderName;

				// Re-parses the whole stored source, which refreshes header fields, body and size
				// properties, and the parser, under the new encoding.
				RecreateMailMessageFromSource(FullMessage);
			}
		}

		private ItemMessageContentType _contenttype;
		public bool bDisplayed;
		
		#region Public Methods

		/// <summary>
		/// The spam filter plugin learns the change first, then the flag flips with its
		/// folder-count and event updates, and UpdateDB stores the item.
		/// </summary>
		public void ToggleSpamStatus()
		{
			if (IsSpam)
			{
				PluginManager.SpamFiltersManager.ChangeToNormal(this);
				IsSpam = false;
			}
			else
			{
				PluginManager.SpamFiltersManager.ChangeToSpam(this);
				IsSpam = true;
			}

			UpdateDB();
		}

		MessageItem _originalMessage = null;
		/// <summary>
		/// Only a reply or forward that was written has an original; it is the first linked
		/// message, cached after the first lookup.
		/// </summary>
		public MessageItem OriginalMessage
		{
			get {
				if (MessageState != ItemMessageState.ReplyWritten &&
				    MessageState != ItemMessageState.ForwardWritten)
					return null;

				if (_originalMessage == null)
				{
					if (RepliesCount > 0)
						_originalMessage = Replies[0] as MessageItem;
				}
				return _originalMessage;
			}
			private set {
				_originalMessage = value;
			}
		}

		/// <summary>
		/// Builds an unsent draft. HTML bodies are quoted inside a styled blockquote for replies or
		/// appended after a "Forwarded from" line for forwards, and sent as a multipart/alternative
		/// part; a plain-text body is quoted at 72 columns into an HTML div. Recipients and the
		/// RE:/FW: subject follow the message type.
		/// </summary>
		public IMessageItem GenerateReply(ItemMessageContentType contenttype, ItemMessageType messagetype, string quotedtext)
		{
			MessageWriter mw = new MessageWriter();
			List<MimeEntry> mimeentries = new List<MimeEntry>();

			if (Parser.GetMessageText(true) != null)
			{
				string origcontent = Parser.GetMessageText(true);
				origcontent = Util.ExtractBodyContent(origcontent);


				StringBuilder content = new StringBuilder();
				content.Append("<body style='font-family: Segoe UI, Verdana, Arial, Helvetica, sans-serif; font-size: 10pt;'>");

				if (messagetype == ItemMessageType.Reply ||
					messagetype == ItemMessageType.ReplyAll)
				{
					// The sender name is HTML-encoded so markup in it is shown as text; the empty
					// editme div and the newsignature div come before and after the quoted text.
					content.Append("<div id='editme'></div>" + System.Net.WebUtility.HtmlEncode(From.Name) + " wrote (" + HeaderDate.ToString() + ") :");
					content.Append("<div style='border-bottom: 1px solid rgb(204, 204, 204);'/>");
					content.Append("<blockquote style=\"border-left: 1px solid rgb(204, 204, 204); margin: 0pt 0pt 0pt 0px; padding-top: 2px; padding-left: 1ex;\">");
					content.Append(origcontent);
					content.Append("</blockquote>");
					content.Append("<br/>");
					content.Append("<div id='newsignature'/>");

				}
				else
				{
					content.Append("<br/>");
					content.Append("<div id='newsignature'/>");
					content.Append("Forwarded from: " + System.Net.WebUtility.HtmlEncode(From.Name));
					content.Append(origcontent);
				}

				content.Append("</body>");

				MimeEntry textplain = MimeEntry.MultipartAlternative();
				MimeEntry texthtml = MimeEntry.HtmlPart(content.ToString());
				textplain.MimeEntries.Add(texthtml);

				// Inline images are kept in every mode, and every MIME entry is kept when
				// forwarding as an attachment.
				foreach(var me in Parser.AllMimeEntries)
				{
					if (me.IsInlineImage() || 
						messagetype == ItemMessageType.ForwardAsAttachment)
						textplain.MimeEntries.Add(me);
				}

				mimeentries.Add(textplain);
			}
			else if (Parser.GetMessageText(false) != null)
			{
				TextQuoter tq = new TextQuoter(72);
				// A caller-supplied quotedtext replaces the original plain body as the quoted
				// text.
				if (quotedtext == null)
					tq.QuotedText = Parser.GetMessageText(false);
				else
					tq.QuotedText = quotedtext;
				
				if (Parser.MimeEntries != null)
				{
					foreach (MimeEntry me in Parser.MimeEntries)
					{
						if (me.IsInlineImage() || 
							messagetype == ItemMessageType.ForwardAsAttachment)
							mimeentries.Add(me);
					}
				}
				
				StringBuilder content2 = new StringBuilder();
				
				content2.Append("<div style='font-family: Segoe UI, Verdana, Arial, Helvetica, sans-serif; font-size:10pt;'>");
				content2.Append("<br/>");
				content2.Append(System.Net.WebUtility.HtmlEncode(From.Name));
				content2.Append(" wrote (" + HeaderDate.ToString() + ") : \r\n");
				content2.Append(tq.QuotedText);
				content2.Append("</div>");
				content2.Append("<div id='newsignature'/>");
				

				mw.Content = content2.ToString();
			}

			mw.Attachments = mimeentries;
			// The draft is sent from the default identity; To is left empty for forwards, is the
			// sender for a reply and all addresses from AllRecipients for a reply-all.
			mw.From = new MyOE.Utils.MailAddress(GlobalRepositories.Identities.DefaultIdentity.MailAddress);
			mw.To = new MyOE.Utils.MailAddress[] { };

			if (messagetype == ItemMessageType.Reply)
			{
				mw.To = new MyOE.Utils.MailAddress[] {From};
			}
			else if (messagetype == ItemMessageType.ReplyAll)
			{
				mw.To = AllRecipients;
			}

			mw.CC = new MailAddress[] { };
			mw.BCC = new MailAddress[] { };

			if (messagetype == ItemMessageType.Forward ||
				messagetype == ItemMessageType.ForwardAsAttachment)
			{
				mw.Subject = "FW: " + Subject;
			}
			else if (messagetype == ItemMessageType.ReplyAll ||
				messagetype == ItemMessageType.Reply)
			{
				mw.Subject = "RE: " + Subject;
			}


			// A fresh GUID as message id; the new item's header_messageid is set from the parsed
			// draft source.
			mw.MessageID = Guid.NewGuid().ToString();
			
			// The new item starts from a copy of this message's properties. Clearing the message type
			// makes the source re-parse below initialise it as a new message (received now, unread,
			// folder "0", its own message id); ID "-1" marks it as not yet stored.
			MessageItem newitem =  new MessageItem((Hashtable)Properties.Clone(), _owner);
			newitem.Properties["messagetype"] = null;
			newitem.RemoveAllReplies();
			newitem.OriginalMessage = this;
			newitem.ID = "-1";

			newitem.RecreateMailMessageFromSource(mw.FullMessage);
			newitem.MessageType = messagetype;
			newitem.MessageContentType = contenttype;
			
			return newitem;
		}
		#endregion

		/// <summary>
		/// Passes the click point to every linked-message area and to the category area before the
		/// base handling runs.
		/// </summary>
		public override bool OnButtonDown(ListCtrl ctrl, int x, int y, MouseButtons button, int clicks)
		{
			if (_replyArray != null)
			   foreach (HotTrackRectangle hr in _replyArray)
				   hr.LeftClick(x, y);

			if (_categoryRect != null)
				_categoryRect.LeftClick(x, y);

			return base.OnButtonDown(ctrl, x, y, button, clicks);
		}
		
		/// <summary>
		/// A right-click on the category name suppresses the message context menu.
		/// </summary>
		public override bool CanShowContextMenu(int x, int y)
		{
			//If user is right clicking the category rect, then the message context
			//menu should not be shown
			if (_categoryRect != null && _categoryRect.HitTest(x, y))
				return false;

			return base.CanShowContextMenu(x, y);
		}
		
		/// <summary>
		/// A point on a linked-message area counts as a hit on this item.
		/// </summary>
		public override IItem HitTest(ListCtrl ctrl, int x, int y)
		{
			if (_replyArray != null)
				foreach (HotTrackRectangle hr in _replyArray)
					if (hr.HitTest(x, y))
						return this;

			return base.HitTest(ctrl, x, y);
		}

		/// <summary>
		/// Updates hover highlights on the link and category areas and shows a hand cursor over
		/// them; returns true only when some highlight changed.
		/// </summary>
		public override bool OnMouseMove(ListCtrl ctrl, int x, int y, MouseButtons button)
		{
			bool StateChanged = false;

			if (_replyArray != null)
			{
				//for the reply links
				foreach (HotTrackRectangle hr in _replyArray)
				{
					if (hr.HitTest(x, y))
					{
						if (!hr.Highlighted)
						{
							hr.Highlighted = true;
							StateChanged = true;
						}

						Cursor.Current = Cursors.Hand;
					}
					else
					{
						if (hr.Highlighted)
						{
							hr.Highlighted = false;
							StateChanged = true;
						}
					}
				}
			}

			//for the category text
			if (_categoryRect != null && _categoryRect.HitTest(x, y))
			{
				if (!_categoryRect.Highlighted)
					StateChanged = true;

				_categoryRect.Highlighted = true;
				Cursor.Current = Cursors.Hand;
			}
			else if (_categoryRect != null)
			{
				if (_categoryRect.Highlighted)
					StateChanged = true;

				_categoryRect.Highlighted = false;
			}

			base.OnMouseMove(ctrl, x, y, button);
			return StateChanged;
		}

		/// <summary>
		/// Shows the owner's category menu at the cursor position within the current list.
		/// </summary>
		void OnCategoryRectangleClick(object data)
		{
			MenuItemEx i = ((MessageRepository)Owner).GetCategoryMessageMenu();
			ContextMenuStrip m = i.CreateContextMenu();
			m.Show(Owner.CurrentListCtrl, Owner.CurrentListCtrl.PointToClient(Cursor.Position));
		}

		/// <summary>
		/// Requires PrepareSend to have stored postserver and postermail. The envelope recipients
		/// are To, BCC and CC; the connection is closed even when posting throws, and true is
		/// returned whenever no exception escapes.
		/// </summary>
		public bool Send(IProgressNotification notification)
		{
			//we first connect to the server
			ServerItem sr = ServerRepository.FromID(MessageParam["postserver"]);
			MailAddress[] recep = GetAllRecipientArray();

			string[] aRecipient = new string[recep.Length];
			int i;
			for (i = 0; i < aRecipient.Length; i++)
				aRecipient[i] = recep[i].Mail;

			SMTPConnection c = new SMTPConnection();
			c.FromServerParameter(sr);

			if (sr.ProxyServer != null)
			{
				c.Proxy = sr.ProxyServer;
			}

			try
			{
				c.Connect();
				((SMTPConnection) c).PostMessage(MessageParam["postermail"], aRecipient, FullMessage,
				                                 notification, true);
			}
			finally
			{
				c.Disconnect();
			}

			return true;
		}

		public bool PrepareSend(IPosterIdentityItem poster)
		{

			// These values live only in MessageParam until SaveParam or UpdateRow writes them to
			// Properties; postserver stays unchanged when the identity has no SMTP server.
			MessageParam["outserver"] = "mail";
			IServerItem sr = poster.SMTPServer;
			if (sr != null)
			{
				MessageParam["postserver"] = sr.ID;
			}
			
			MessageParam["postermail"] = poster.Mail;
			return true;
		}

		/// <summary>
		/// After this, the next read of FullMessage or Parser sees a missing header or body and
		/// loads the full item again.
		/// </summary>
		public void CollectMemory()
		{
			//we only collect the body as that's the biggest chunk
			//parsed entires will be collect by GC automatically
			//later on as we don't hold strong references to them
			Properties["raw_header"] = null;
			Properties["raw_body"] = null;
			_isFullItem = false;
			_parser = null;
		}
	}
}
