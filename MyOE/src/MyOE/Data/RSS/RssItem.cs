/*
 * Represents one RSS entry stored as a property hashtable, exposes it through a message-like
 * interface, draws it as a two-line list row and downloads its enclosure. Most properties read and
 * write keys of Properties directly. Read and Category also keep folder counters in step: they
 * remove the item from the counts under its old state and add it back under the new one. An
 * enclosure ends up either as bytes held in the item or as a file under the user's documents, and
 * OnDelete, Attachments and DrawItem each tell those cases apart. RSSItemComparer orders items
 * newest first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using MyOE.UI.Controls;
using MyOE.Utils;
using MyOE.Data.Messages;
using MyOE.Data.Events;
using MyOE.Utils.Message;
using MyOE.Data.Folders;
using MyOE.Net.Proxy;
using MyOE.Data.Contacts;

using MyOE.Data.Messages.Categories;
using MyOE.UI.Helper;



namespace MyOE.Data.RSS
{
    public class RSSItem:RepositoryItem,IPreviewItem
    {
		/// <summary>
		/// Kept in a field rather than in Properties, unlike the item's other values.
		/// </summary>
		float _searchScore;
		public float SearchScore
		{
			get { return _searchScore; }
			set { _searchScore = value; }
		}

		#region Basic Properties

		public RSSItem(System.Collections.Hashtable prop, Repository parent)
			: base(prop, parent)
		{
		}

		#endregion

        /// <summary>
        /// Cache for Category, filled on the first read and replaced by the setter.
        /// </summary>
        ICategoryItem _cat;

        public ICategoryItem Category
        {
            // Resolves the stored category ID once. An unknown ID falls back to the first
            // category, and any exception during the lookup yields null, which DrawItem checks
            // before drawing the colour strip.
            get
            {
                try
                {
                    if (_cat == null)
                    {
                        _cat = (ICategoryItem)GlobalRepositories.Categories[(string)Properties["category"]];
                        if (_cat == null) _cat = (GlobalRepositories.Categories.Items[0] as CategoryItem);
                    }
                    return _cat;
                }
                catch {return null;}
            }
            set
            {
                // Assigning the same ID does nothing. Otherwise the item leaves the folder counts
                // under its old category and re-enters them under the new one, both times with its
                // current read status. value must not be null, because its ID is read first.
                if ((string)Properties["category"] == value.ID) return;
                GlobalRepositories.Folders.RemoveItemFromFolderCount(this, Read);
                Properties["category"] = value.ID;
                _cat = value;
                GlobalRepositories.Folders.AddItemToFolderCount(this, Read);

            }
        }

        public override bool OnDelete()
        {
            // Only a rooted path refers to a file on disk. InMyDocuments mode stores a full path,
            // while InDatabase mode stores a bare name such as report.pdf, which is not rooted and
            // leaves the disk untouched.
            if (Path.IsPathRooted(EnclosureFileName) && File.Exists(EnclosureFileName))
                File.Delete(EnclosureFileName);
            // Takes the item out of its folder counts using its current read status.
            GlobalRepositories.Folders.RemoveItemFromFolderCount(this, Read);
            return base.OnDelete();
        }

        #region Image

        static System.Drawing.Bitmap _rssItemImage;
        static Bitmap _attachment;


        #endregion

        #region Draw Item

        static StringFormat _dotEllipsisFormat;
        static StringFormat _rightAlignedFormat;

        static RSSItem()
        {
            _dotEllipsisFormat = new StringFormat(StringFormat.GenericTypographic);
            _rightAlignedFormat = new StringFormat(StringFormat.GenericTypographic);
            _rssItemImage = MyOEData.Properties.Resources.rssitem;
            _attachment = MyOEData.Properties.Resources.attachment;
            // White pixels of the shared attachment icon become transparent once, for every item.
            _attachment.MakeTransparent(System.Drawing.Color.White);
            _rightAlignedFormat.Alignment = StringAlignment.Far;
            // Titles and feed names that do not fit end with an ellipsis; the date uses the
            // right-aligned format.
            _dotEllipsisFormat.Trimming = StringTrimming.EllipsisCharacter;
        }

        #region IPreviewItem Members

        public Image PreviewImage
        {
            get {
                // Downloads the feed image named by the folder parameter feedimage on every
                // access, with no caching here. A missing URL, a null result or any exception
                // gives null.
                if (Owner.AssociatedFolderItem != null)
                {
                    string strImageUrl = Owner.AssociatedFolderItem.Param["feedimage"];
                    if (strImageUrl != null && strImageUrl!="")
                    {
                        try
                        {
                            Image img = AutoProxy.DownloadImage(strImageUrl);
                            if (img != null) return img;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return null;
            }
        }

        #endregion

        public string Title
        {
            get { return (string)Properties["title"]; }
            set { Properties["title"] = value; }
        }
        public byte[] Enclosure
        {
            get
            {
                // A missing key gives null instead of failing; Attachments relies on that null to
                // fall back to a file on disk.
                if (!Properties.ContainsKey("enclosure")) return null;
                return (byte[])(Properties["enclosure"]);
            }
            set { Properties["enclosure"] = value; }
        }
        public string EnclosureUrl
        {
            get { return (string)(Properties["enclosureurl"]); }
            set { Properties["enclosureurl"] = value; }
        }
        public int EnclosureSize
        {
            get
            {
                // int.TryParse writes 0 into result when it fails, so a missing or non-numeric
                // value yields 0, not the initial -1.
                int result = -1;
                int.TryParse(Properties["enclosuresize"] as string, out result);
                return result;
            }
            set { Properties["enclosuresize"] = value.ToString(); }
        }
        public string EnclosureFileName
        {
            get { return (string)Properties["enclosurename"]; }
            set { Properties["enclosurename"] = value; }
        }
        public string EnclosureMimetype
        {
            get { return (string)(Properties["enclosuremimetype"]); }
            set { Properties["enclosuremimetype"] = value; }
        }

        public string CustomHeader
        {
            get
            {
                // The link is escaped for the href attribute, and its visible text comes from a
                // helper given a length of 50.
                return " - " + FeedTitle + "<br/>"
                    + "<a href='" + QuickHtml.HTMLParser.XMLize(Link) +"'>" +
                    QuickHtml.HTMLParser.GenerateHtmlStringWithTooltip(Link, 50) + "</a>";
            }
        }

        public string Guid
        {
            get {
                // Items without a feed GUID are identified by their link instead.
                if (string.IsNullOrEmpty(Properties["rssguid"] as string))
                    return Link;
                return (string)Properties["rssguid"]; 
            }
            set { Properties["rssguid"] = value; }
        }

        public string FeedTitle
        {
            get { return (string)Properties["feedtitle"]; }
            set { Properties["feedtitle"] = value; }
        }
        public DateTime HeaderDate
        {
            get { return (DateTime)Properties["headerdate"]; }
            set { Properties["headerdate"] = value; }
        }

        public string FeedUrl
        {
            get { return Properties["feed"] as string; }
            set { Properties["feed"] = value; }
        }

        public string Link
        {
            get { return Properties["link"].ToString(); }

            set { Properties["link"] = value; }
        }

        public bool Read
        {
            // Only the string 1 means read; any other value, including a missing key, counts as
            // unread.
            get { return Properties["readstatus"] as string == "1"; }
            set
            {
                // Removing the item under its old status and adding it under the new one moves an
                // unread counter by one. Setting the value it already has removes and re-adds it
                // with no net change.
                GlobalRepositories.Folders.RemoveItemFromFolderCount(this, Read);
                Properties["readstatus"] = value ? "1" : "0";
                GlobalRepositories.Folders.AddItemToFolderCount(this, Read);
            }
        }
        public DateTime ReceivedDate
        {
            get { return (DateTime)Properties["receiveddate"]; }
            set { Properties["receiveddate"] = value; }
        }

        public string FeedContent
        {
            get { return (string)Properties["content"]; }
            set { Properties["content"] = value; }
        }



		public string Content
        {
            get{
				// No body gives an empty string rather than an empty HTML page.
				if (FeedContent == null) return "";
                StringBuilder sb = new StringBuilder();
                sb.Append("<html><body>");
                sb.Append(FeedContent);
                // A Read more link to Link follows the feed body, escaped in the same way as in
                // CustomHeader.
                sb.Append("<br><a href='" + QuickHtml.HTMLParser.XMLize(Link) +"'>Read more...</a>");
                sb.Append("</body></html>");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Unread items are drawn in bold, read ones in the shared small font.
        /// </summary>
        Font CurrentFont { get { if (Read) return Item._smallFont; return _boldFont; } }


        public override int DrawItem(MyOE.UI.Controls.ListCtrl ctrl, System.Drawing.Graphics g, int posx, int indent, int posy, Column column, System.Drawing.Rectangle ClipBox)
        {
            // Among the columns of messages (a search result) the item is drawn once, across them all, with the last.
            if (column != ctrl.Columns[ctrl.Columns.Count - 1])
                return 1;
            // The cell starts at x 0 and runs to the end of the last column, so it spans the whole
            // row.
            Rectangle cellbounds = new Rectangle(0, posy, posx + column.getWidth(ctrl), Height);
            #region Category Display

            if (Category!=null && Category.ColorVisible)
            {
                Color cat = Category.Color;
                Rectangle round = new Rectangle(0, posy, _rssItemImage.Width + 6, Height - 1);
                // The clip is set before the rectangle is widened by 4 pixels, so the extra width
                // falls outside it and the right end of the gradient shape is cut off.
                g.SetClip(round);
                round.Width += 4;
                MyOERenderer.DrawGradientBack(g, round, cat);
                // The border is added only when the row is selected or highlighted.
                if (Selected(ctrl) || ctrl.HighlightedItem == this)
                {
                    MyOERenderer.DrawGradientBorder(g, round, cat);
                }
               
                g.ResetClip();
            }

            #endregion

            #region Basic display

            Rectangle pictbounds = new Rectangle(cellbounds.X + 3, cellbounds.Y + 3, _rssItemImage.Width, _rssItemImage.Height);
            g.DrawImage(_rssItemImage, pictbounds);
            // Text starts 5 pixels after the icon and loses the icon width plus 9: with a 16-pixel
            // icon, X moves by 21 and the width shrinks by 25.
            cellbounds.X += pictbounds.Width + 5;
            cellbounds.Width -= pictbounds.Width + 9;

            g.DrawString(Title, CurrentFont, normalTextBrush, cellbounds, _dotEllipsisFormat);

            string date = Util.FormatSmartDate(HeaderDate);
            SizeF titleSize = g.MeasureString(Title, CurrentFont, cellbounds.Width);
            SizeF dateSize = g.MeasureString(date, CurrentFont, cellbounds.Width);

            StringFormat _firstLineFormat = new StringFormat(StringFormat.GenericTypographic);
            _firstLineFormat.Alignment = StringAlignment.Far;

            // Second line: the date sits right-aligned directly below the measured height of the
            // title.
            g.DrawString(date, CurrentFont, greyTextBrush, new Rectangle(0 + cellbounds.X, 0 + cellbounds.Y + (int)titleSize.Height,
                                     cellbounds.Width, Height - (int)titleSize.Height), _rightAlignedFormat);

            // The feed title shares the second line, with its width reduced by the date width plus
            // 5 so the two do not overlap.
            g.DrawString(FeedTitle, CurrentFont, greyTextBrush, new Rectangle(0 + cellbounds.X, 0 + cellbounds.Y + (int)titleSize.Height,
                        cellbounds.Width - (int)dateSize.Width - 5, (int)dateSize.Height), _dotEllipsisFormat);

            if (!String.IsNullOrEmpty(EnclosureFileName))
            {
                Bitmap mail1 = _attachment;
                // The attachment icon ends 3 pixels past the right edge of the text area and sits
                // 2 pixels below the top of the row.
                cellbounds.X = cellbounds.Right - mail1.Width + 3;
                cellbounds.Width = mail1.Width;
                cellbounds.Height = mail1.Height;
                cellbounds.Y += 2;

                g.DrawImage(mail1, cellbounds);
            }

            #endregion

            return 1;
        }

		protected int ControlWidth
		{
            get
			{
				// Available width excludes the vertical scroll bar while that bar is visible.
				if (Owner.CurrentListCtrl.VScrollBar.Visible)
					return Owner.CurrentListCtrl.Width - Owner.CurrentListCtrl.VScrollBar.Width;
				else
					return Owner.CurrentListCtrl.Width;
			}
		}

        public override int Height
        {
            get
            {
                // With no list control to measure against, a fixed height of 32 is used.
                if (Owner == null || Owner.CurrentListCtrl == null)
                    return 32;

                using (Graphics g = Owner.CurrentListCtrl.CreateGraphics())
                {
                    // The title wraps within the control width minus the icon and 13 pixels of
                    // margin; the row height is the wrapped title plus one date line.
                    SizeF titleSize = g.MeasureString(Title, CurrentFont, ControlWidth - _rssItemImage.Width - 13);
                    SizeF dateSize = g.MeasureString(HeaderDate.ToString(), CurrentFont, ControlWidth - _rssItemImage.Width - 13);

                    return (int)(titleSize.Height + dateSize.Height);
                }
            }
        }
        #endregion

        #region IServerItem Members

        /// <summary>
        /// The members from here down fill the message interface with fixed values: no events,
        /// sender or recipients, never spam, normal importance and no replies.
        /// </summary>
        public List<EventItem> Events
        {
            get { return new List<EventItem>(); }
        }

        public int AttachmentSize
        {
            get
            {
                // A size is reported only when an enclosure URL exists; otherwise the result is 0
                // even if a size is stored.
                if (!string.IsNullOrEmpty(EnclosureUrl))
                    return EnclosureSize;
                return 0;
            }
        }
        public List<IAttachment> Attachments
        {
            get
            {
                List<IAttachment> attachments = new List<IAttachment>();
                if (!String.IsNullOrEmpty(EnclosureFileName))
                {
                    // Bytes held in the item take precedence over a file on disk. A name with
                    // neither gives no attachment, so the list holds at most one entry.
                    if (Enclosure != null)
                        attachments.Add(MimeEntry.FromBuffer(EnclosureFileName, Enclosure));
                    else if (File.Exists(EnclosureFileName))
                        attachments.Add(new RSSAttachment(EnclosureFileName));
                }
                return attachments;
            }
        }

        public string WarningMessage
        {
            get
            {
                return "";
            }
        }

        public bool IsSpam
        {
            get { return false; }
        }

        public MailAddress From
        {
            get { return null; }
        }

        public bool AllowImage
        {
            get { return true; }
        }

        public MailAddress[] CC
        {
            get { return new MailAddress[] { }; }
        }


        public MailAddress[] BCC
        {
            get { return new MailAddress[] { }; }
        }

        public MailAddress[] To
        {
            get { return new MailAddress[] {}; }
        }

        public string Subject
        {
            get { return Title; }
        }



        public bool IsEvent
        {
            get { return false; }
        }
        public void ToggleSpamStatus()
        {
        }

        public MessageItemWarning Warning
        {
            get { return MessageItemWarning.None; }
        }

        public MessageImportance Importance
        {
            get { return MessageImportance.Normal; }
        }


        public int RepliesCount
        {
            get { return 0; }
        }


        public ItemMessageList Replies
        {
            get
            {
                return new ItemMessageList();
            }
        }
        public string GetMessageText(bool html)
        {
            return Content;
        }

        public void DownloadEnclosure(IProgressNotification progress)
        {
            if (!string.IsNullOrEmpty(EnclosureUrl))
            {

                RSSRepository repo = ((RSSRepository)Owner);
                // DoNotDownload returns before any network access.
                if (repo.EnclosureDownload == EnclosureDownloadType.DoNotDownload) return;
                string outFileName = null;
                // DownloadContent also supplies, through outFileName, the file name that both
                // storage modes use.
                byte[] binary = AutoProxy.DownloadContent(EnclosureUrl, ref outFileName, progress);
                if (repo.EnclosureDownload == EnclosureDownloadType.InDatabase)
                {
                    // The bytes and a bare file name stay in the item; the name is not rooted, so
                    // OnDelete leaves the disk alone.
                    Enclosure = binary;
                    EnclosureFileName = Path.GetFileName(outFileName);

                }

                if (repo.EnclosureDownload == EnclosureDownloadType.InMyDocuments)
                {

                    string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    string rssDir = Path.GetFullPath(dir + @"\" + @"Rss");
                    dir += @"\" + @"Rss\" + FeedTitle;
                    dir = Path.GetFullPath(dir);
                    // FeedTitle is part of the path, so the resolved folder must still lie under
                    // Documents\Rss. A title such as ..\Other resolves to Documents\Other and
                    // throws IOException before any folder is created.
                    if (!dir.StartsWith(rssDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("Invalid feed folder name: " + FeedTitle);
                    Directory.CreateDirectory(dir);
                    string strPath = dir + @"\" + Path.GetFileName(outFileName);
                    FileStream fs = new FileStream(strPath, FileMode.Create);
                    fs.Write(binary, 0, binary.Length);
                    fs.Close();
                    // A full path is stored, which lets OnDelete remove the file and Attachments
                    // read it back.
                    EnclosureFileName = strPath;
                }
            }


        }

        #endregion
    }

    #region Item Comparer

    public class RSSItemComparer : IComparer<IItem>
    {
        #region IComparer<IItem> Members

        public int Compare(IItem x, IItem y)
        {
            RSSItem item1 = x as RSSItem;
            RSSItem item2 = y as RSSItem;
            // y is compared with x, which gives descending order: newest header date first, with
            // equal dates broken by ID in the same reversed order.
            int result = item2.HeaderDate.CompareTo(item1.HeaderDate);
            if (result == 0) return item2.ID.CompareTo(item1.ID);
            return result;
        }

        #endregion
    }

    #endregion
}
