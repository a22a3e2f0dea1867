/*
 * Shows a message preview made of an HTML header, an optional contact picture, an optional event
 * panel and the body shown in a text editor. The header holds the subject, the date and the From,
 * To, CC and BCC lines with contact icons. Setting Message drives everything: it moves the call
 * onto the UI thread, hides the control for null, and otherwise fills the editor, the event panel,
 * the header and the picture column. Header links come back through OnLinkClicked, which maps
 * keywords to address menus, "more" to a popup with the full lists and http(s) links to the
 * browser, and treats any other link as a single address.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using MyOE.Data.Messages;
using MyOE.Data.Contacts;
using QuickHtml;
using MyOE.Utils;
using MyOE.Dialog;
using System.Runtime;
using MyOE.Data.Events;

namespace MyOE.UI.Controls
{
    public class MessagePreviewControl : SheetPreviewControl
    {
        private System.Windows.Forms.Panel eventPanel;
        private System.Windows.Forms.Label eventLabelTitle;
        private System.Windows.Forms.LinkLabel eventLinkAccept;
        private System.Windows.Forms.LinkLabel eventLinkReject;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox eventLabelDescription;
        private MyOE.Data.Messages.Controls.TextEditor textEditor1;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// A copy of the contact bitmap lightened with translucent white; the header shows it
        /// normally and shows _contactHightlight as the highlighted form.
        /// </summary>
        private Bitmap _contactNormal;
        private Bitmap _contactHightlight;

        /// <summary>
        /// When true, address lists are cut at 1000 entries instead of at the caller's limit.
        /// </summary>
        private Boolean ShowAllAddress = false;
        private PhotoPictureBox contactPicture;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private QuickHtml.QuickHtmlControl HeaderHtml;

        public MessagePreviewControl()
        {
            // Double buffering with Opaque and AllPaintingInWmPaint makes the control skip
            // background erasing and paint in one buffered pass.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true); 
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Opaque, true);
            InitializeComponent();
            // Runs after InitializeComponent, so it replaces the designer size of contentPanel;
            // with the designer size of 416x536 it becomes 386x506.
            this.contentPanel.Size = new Size(this.ClientRectangle.Width - 30, this.ClientRectangle.Height - 30);

            _contactHightlight = MyOE.Properties.Resources.contact;
            // The overlay is drawn on a clone, so _contactHightlight keeps its full colours.
            _contactNormal = (Bitmap)_contactHightlight.Clone();
            
            using (Graphics g = Graphics.FromImage(_contactNormal))
            {
                // White at alpha 150 covers the whole image and fades it.
                g.FillRectangle(new SolidBrush(Color.FromArgb(150, 255, 255, 255)), 0, 0, _contactNormal.Width, _contactNormal.Height);
            }

            // Header HTML refers to this pair as img src='contact'.
            this.HeaderHtml.AddImage("contact", _contactNormal, _contactHightlight);
            this.HeaderHtml.LinkClicked +=new LinkClickedHandler(OnLinkClicked);
        }

        public quavitra.HtmlEditor Content
        {
            get
            {
                return this.textEditor1.WebBrowserControl;
            }
        }

        /// <summary>
        /// Builds one header line: the caption in bold, linked to captionurl when one is given,
        /// then comma-separated addresses. Each address is wrapped in a tooltip showing its
        /// DisplayID. A known contact gets the contact icon and its display name, and other
        /// addresses show their Name. Each href is the optional prefix plus a colon and the
        /// DisplayID; callers here pass "" for both prefixes, so the href is the bare DisplayID,
        /// which OnLinkClicked turns back into a MailAddress.
        /// </summary>
        private string GenerateHeaderHtml(string caption, string captionurl, MailAddress[] mas, string linkidifpresent, string linkidifnotpresent,int limit)
        {
            StringBuilder b = new StringBuilder();
            if (captionurl != null && captionurl != "")
            {
                b.Append("<br/><a href='" + captionurl + "'><b>" + HTMLParser.XMLize(caption) + "</b></a>");
            }
            else
            {
                b.Append("<br/><b>" + HTMLParser.XMLize(caption) + "</b>");
            }
            Boolean first = true;
            IContactItem ic = null;
            int m;
            int veryMax = 1000;
            if (ShowAllAddress)
                m = veryMax;
            else
                m = limit;
            // Null entries are skipped but still count toward the limit: with limit 8 and 10
            // addresses, at most 8 are shown.
            for (int i = 0; i < Math.Min(m, mas.Length); i++)
            {
                if (mas[i] == null)
                    continue;
                MailAddress ma = mas[i];
                if (!first)
                    b.Append(", ");
                first = false;
                ic = GlobalRepositories.Contacts.FindContact(ma);
                b.Append("<tooltip text='" + HTMLParser.XMLize(ma.DisplayID) + "'>");
                if (ic != null)
                {
                    //Contact
                    if (linkidifpresent != "" && linkidifpresent != null)
                        b.Append("<a href='" + HTMLParser.XMLize(linkidifpresent) + ":" + HTMLParser.XMLize(ma.DisplayID) + "'><img src='contact'/>");
                    else
                        b.Append("<a href='" + HTMLParser.XMLize(ma.DisplayID) + "'><img src='contact'/>");
                    b.Append(HTMLParser.XMLize(ic.DisplayName) + "</a>");
                }
                else
                {
                    //No contact
                    if (linkidifnotpresent != "" && linkidifnotpresent != null)
                        b.Append("<a href='" + HTMLParser.XMLize(linkidifnotpresent) + ":" + HTMLParser.XMLize(ma.DisplayID) + "'>");
                    else
                        b.Append("<a href='" + HTMLParser.XMLize(ma.DisplayID) + "'>");
                    b.Append(HTMLParser.XMLize(ma.Name) + "</a>");
                }
                b.Append("</tooltip>");
            }
            // The "more" link is added whenever the array is longer than the limit, such as 10
            // addresses with limit 8.
            if (mas.Length > m)
            {
                b.Append(", <a href='more'>more...</a>");
            }
            return b.ToString();
        }

        private string GenerateHeaderHtml()
        {
            StringBuilder b = new StringBuilder();
            // The subject is passed through HTMLParser.GenerateHtmlStringWithTooltip with 82, and
            // the date is shown in small grey text.
            b.Append("<font size='13'>" + HTMLParser.GenerateHtmlStringWithTooltip(Message.Subject,82) + "</font>");
            b.Append("<br/><font size='8' color='#444444'>" + Message.HeaderDate.ToString() + "</font>");
            // From is only shown when present and is cut at 8 entries like the other lists.
            if(Message.From!=null)
                b.Append(GenerateHeaderHtml("From:", "from", new MailAddress[] { Message.From }, "", "",8));
            b.Append(GenerateHeaderHtmlAddresses(8));
            // CustomHeader is appended as is, without XMLize, so it is taken as HTML.
            b.Append(this.Message.CustomHeader);
            return b.ToString();
        }

        /// <summary>
        /// The limit applies to each list on its own, and empty lists add no line.
        /// </summary>
        private string GenerateHeaderHtmlAddresses(int limit)
        {
            StringBuilder b = new StringBuilder();
            if (this.Message.To.Length > 0)
                b.Append(GenerateHeaderHtml("To:", "to", this.Message.To, "", "",limit));
            if (this.Message.CC.Length > 0)
                b.Append(GenerateHeaderHtml("CC:", "cc", this.Message.CC, "", "",limit));
            if (this.Message.BCC.Length > 0)
                b.Append(GenerateHeaderHtml("BCC:", "bcc", this.Message.BCC, "", "",limit));
            return b.ToString();
        }

        /// <summary>
        /// The keywords "to", "from", "cc", "bcc" and "more" are checked first, then http links,
        /// and any other value is taken as an address.
        /// </summary>
        private void OnLinkClicked(Control owner, string url, Rectangle bounds)
        {
            if (url == "to")
            {
                ContextMenuStrip s = UI.Contacts.ContactAdapter.CreateMenuForMailAddresses(FindForm(), Message.To);
                // The menu opens at the bottom-left corner of the clicked link's bounds.
                s.Show(owner, new Point(bounds.Left, bounds.Bottom));
                return;
            }
            if (url == "from")
            {
                ContextMenuStrip s = UI.Contacts.ContactAdapter.CreateMenuForMailAddresses(FindForm(), new MailAddress[] { Message.From });
                s.Show(owner, new Point(bounds.Left, bounds.Bottom));
                return;
            }
            if (url == "cc")
            {
                ContextMenuStrip s = UI.Contacts.ContactAdapter.CreateMenuForMailAddresses(FindForm(), Message.CC);
                s.Show(owner, new Point(bounds.Left, bounds.Bottom));
                return;
            }
            if (url == "bcc")
            {
                ContextMenuStrip s = UI.Contacts.ContactAdapter.CreateMenuForMailAddresses(FindForm(), Message.BCC);
                s.Show(owner, new Point(bounds.Left, bounds.Bottom));
                return;
            }
            if (url == "more")
            {
                // The popup always lists all three address lists, whichever list's "more" link was
                // clicked.
                this.ShowMoreBallon(Message.To);
                return;
            }
            // Only absolute http or https URIs are opened; any other link starting with "http"
            // does nothing.
            if (url.StartsWith("http"))
            {
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(uri.AbsoluteUri);
                }
                return;
            }
            // Anything left is a DisplayID written into an href by GenerateHeaderHtml.
            MailAddress ma = new MailAddress(url);
            ContextMenuStrip s2 = UI.Contacts.ContactAdapter.CreateMenuForMailAddresses(FindForm(), new MailAddress[] { ma });
            s2.Show(owner, new Point(bounds.Left, bounds.Bottom));
        }

        private void ShowMoreBallon(MailAddress[] mas)
        {
            TooltipWindow tw = new TooltipWindow();
            // Limit 1000 lists almost every address; the popup uses the same link handler, images
            // and link colour, so its links behave like the header's.
            tw.HtmlControl.HtmlSource = GenerateHeaderHtmlAddresses(1000);
            tw.HtmlControl.LinkClicked += new LinkClickedHandler(this.OnLinkClicked);
            tw.HtmlControl.AddImage("contact" , _contactNormal,_contactHightlight);
            tw.HtmlControl.LinkColor = this.HeaderHtml.LinkColor;
            // The popup opens 10 px right of and below the cursor, as wide as this control and 200
            // px high.
            Rectangle r = new Rectangle(Cursor.Position, this.Size);
            r.X += 10;
            r.Y += 10;
            r.Height = 200;
            tw.Show(r);
        }

        public IPreviewItem Message
        {
            get
            {
                return this.textEditor1.Message;
            }
            set
            {
                // When called off the UI thread, the setter runs itself again on the UI thread
                // through Invoke and does nothing more here.
                if (this.InvokeRequired)
                {
                    MethodInvoker mi = null;
                    mi = delegate()
                    {
                        Message = value;
                    };
                    this.Invoke(mi);
                }
                else
                {
                    // Setting the same message again does no work, so the header is not rebuilt.
                    if (value != Message)
                    {
                        if (value == null)
                        {
                            // A null message hides the control and clears the editor's message.
                            this.textEditor1.Message = null;
                            this.Visible = false;
                            return;
                        }
                        this.Visible = true;
                        // The event panel shows only the first event, and only when the message is
                        // marked as an event and has at least one.
                        if (value.IsEvent && value.Events.Count > 0)
                        {
                            this.textEditor1.Message = value;
                            eventPanel.Visible = true;
                            EventItem ev=value.Events[0];
                            eventLabelTitle.Text = ev.Title;
                            // Shown as "begin - end", then a line break and the description.
                            eventLabelDescription.Text = ev.BeginDate + " - " + ev.EndDate+"\r\n" + ev.Description;
                        }
                        else
                        {
                            eventPanel.Visible = false;
                            this.textEditor1.Message = value;
                        }
                        // The Message getter reads textEditor1.Message, so the editor must be
                        // assigned before the header is generated, or the header would describe
                        // the previous message.
                        this.HeaderHtml.HtmlSource = GenerateHeaderHtml();
                        // The header is sized to its rendered text plus 2 px.
                        this.HeaderHtml.Height = this.HeaderHtml.HtmlTextSize.Height + 2;
                        Image img = value.PreviewImage;
                        if (img != null)
                        {
                            this.contactPicture.Image = img;
                            this.contactPicture.Visible = true;
                            // Column 1 is widened to 64 to hold the picture; width 0 collapses it
                            // so the header fills the row.
                            this.tableLayoutPanel1.ColumnStyles[1].Width = 64;
                        }
                        else
                        {
                            this.contactPicture.Image = null;
                            this.contactPicture.Visible = false;
                            this.tableLayoutPanel1.ColumnStyles[1].Width = 0;
                        }
                    }
                }
            }
        }

        #region UI Control Stuff

        /// <summary> 
        /// Clean up all used resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the contact bitmaps are not.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.eventPanel = new System.Windows.Forms.Panel();
            this.eventLabelDescription = new System.Windows.Forms.TextBox();
            this.eventLinkAccept = new System.Windows.Forms.LinkLabel();
            this.eventLinkReject = new System.Windows.Forms.LinkLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.eventLabelTitle = new System.Windows.Forms.Label();
            this.textEditor1 = new MyOE.Data.Messages.Controls.TextEditor();
            this.HeaderHtml = new QuickHtml.QuickHtmlControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.contactPicture = new PhotoPictureBox();
            this.contentPanel.SuspendLayout();
            this.eventPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.contactPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // contentPanel
            // 
            this.contentPanel.Controls.Add(this.textEditor1);
            this.contentPanel.Controls.Add(this.eventPanel);
            this.contentPanel.Controls.Add(this.tableLayoutPanel1);
            this.contentPanel.Location = new System.Drawing.Point(16, 16);
            this.contentPanel.Size = new System.Drawing.Size(382, 504);
            // 
            // eventPanel
            // 
            this.eventPanel.BackColor = System.Drawing.Color.LightSteelBlue;
            this.eventPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.eventPanel.Controls.Add(this.eventLabelDescription);
            this.eventPanel.Controls.Add(this.eventLinkAccept);
            this.eventPanel.Controls.Add(this.eventLinkReject);
            this.eventPanel.Controls.Add(this.panel1);
            this.eventPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.eventPanel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.eventPanel.Location = new System.Drawing.Point(0, 100);
            this.eventPanel.Margin = new System.Windows.Forms.Padding(5);
            this.eventPanel.Name = "eventPanel";
            this.eventPanel.Padding = new System.Windows.Forms.Padding(5);
            this.eventPanel.Size = new System.Drawing.Size(382, 107);
            this.eventPanel.TabIndex = 4;
            this.eventPanel.Visible = false;
            // 
            // eventLabelDescription
            // 
            this.eventLabelDescription.BackColor = System.Drawing.Color.LightSteelBlue;
            this.eventLabelDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.eventLabelDescription.Location = new System.Drawing.Point(5, 31);
            this.eventLabelDescription.Multiline = true;
            this.eventLabelDescription.Name = "eventLabelDescription";
            this.eventLabelDescription.ReadOnly = true;
            this.eventLabelDescription.Size = new System.Drawing.Size(372, 50);
            this.eventLabelDescription.TabIndex = 5;
            this.eventLabelDescription.Text = "rgergerg";
            // 
            // eventLinkAccept
            // 
            this.eventLinkAccept.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.eventLinkAccept.AutoSize = true;
            this.eventLinkAccept.Location = new System.Drawing.Point(287, 87);
            this.eventLinkAccept.Name = "eventLinkAccept";
            this.eventLinkAccept.Size = new System.Drawing.Size(41, 13);
            this.eventLinkAccept.TabIndex = 1;
            this.eventLinkAccept.TabStop = true;
            this.eventLinkAccept.Text = "Accept";
            this.eventLinkAccept.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.eventLinkAccept_LinkClicked);
            // 
            // eventLinkReject
            // 
            this.eventLinkReject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.eventLinkReject.AutoSize = true;
            this.eventLinkReject.Enabled = false;
            this.eventLinkReject.Location = new System.Drawing.Point(334, 87);
            this.eventLinkReject.Name = "eventLinkReject";
            this.eventLinkReject.Size = new System.Drawing.Size(38, 13);
            this.eventLinkReject.TabIndex = 0;
            this.eventLinkReject.TabStop = true;
            this.eventLinkReject.Text = "Reject";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.LightSlateGray;
            this.panel1.Controls.Add(this.eventLabelTitle);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(381, 25);
            this.panel1.TabIndex = 4;
            // 
            // eventLabelTitle
            // 
            this.eventLabelTitle.AutoSize = true;
            this.eventLabelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.eventLabelTitle.Location = new System.Drawing.Point(2, 2);
            this.eventLabelTitle.Name = "eventLabelTitle";
            this.eventLabelTitle.Size = new System.Drawing.Size(87, 18);
            this.eventLabelTitle.TabIndex = 2;
            this.eventLabelTitle.Text = "Event Title";
            // 
            // textEditor1
            // 
            this.textEditor1.ContentHTMLText = "";
            this.textEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textEditor1.Font = new System.Drawing.Font("Lucida Console", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textEditor1.Location = new System.Drawing.Point(0, 207);
            this.textEditor1.Message = null;
            this.textEditor1.Name = "textEditor1";
            this.textEditor1.Size = new System.Drawing.Size(382, 297);
            this.textEditor1.TabIndex = 5;
            // 
            // HeaderHtml
            // 
            this.HeaderHtml.BackColor = System.Drawing.Color.White;
            this.HeaderHtml.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HeaderHtml.HtmlSource = "";
            this.HeaderHtml.LinkColor = System.Drawing.SystemColors.ControlText;
            this.HeaderHtml.Location = new System.Drawing.Point(3, 3);
            this.HeaderHtml.Name = "HeaderHtml";
            this.HeaderHtml.Size = new System.Drawing.Size(307, 94);
            this.HeaderHtml.TabIndex = 6;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanel1.Controls.Add(this.HeaderHtml, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.contactPicture, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(382, 100);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // contactPicture
            // 
            this.contactPicture.Location = new System.Drawing.Point(313, 0);
            this.contactPicture.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.contactPicture.Name = "contactPicture";
            this.contactPicture.Size = new System.Drawing.Size(64, 64);
            this.contactPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.contactPicture.TabIndex = 7;
            this.contactPicture.TabStop = false;
            this.contactPicture.Visible = false;
            // 
            // MessagePreviewControl
            // 
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Name = "MessagePreviewControl";
            this.Size = new System.Drawing.Size(416, 536);
            this.contentPanel.ResumeLayout(false);
            this.contentPanel.PerformLayout();
            this.eventPanel.ResumeLayout(false);
            this.eventPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.contactPicture)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        private void eventLinkAccept_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Accepting needs a message with at least one event; otherwise an error box is shown.
            if (Message != null && Message.Events != null && Message.Events.Count > 0)
            {
                EventItem item = Message.Events[0];
                // Looks up an event with the same Guid in the repository that owns the incoming
                // event.
                EventItem item2 = (((EventItem)item).Owner as EventRepository).FromGuid(item.Guid) as EventItem;
                if (item2 != null)
                {
                    // If it is already stored, Yes deletes the stored copy and adds the incoming
                    // event, and No leaves the calendar unchanged; an event that is not stored is
                    // added directly.
                    if (MessageBox.Show("This event was already added to your calendar, do you want to update it?", "Event conflict", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        ((EventItem)item2).Owner.DeleteItemFromDB(item2);
                        ((EventItem)item).Owner.Add(item);
                    }
                }
                else
                    ((EventItem)item).Owner.Add(item);
            }
            else
                MessageBox.Show("This message is not an event, if this problem reappears, please post a bug with the source of your message.", "Event error", MessageBoxButtons.OK);
        }
    }
}
