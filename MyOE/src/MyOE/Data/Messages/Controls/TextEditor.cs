/*
 * Shows a mail item. Its text is rendered in a browser control, its non-inline attachments appear
 * as items with open and save menus, and notices are shown in an info strip above them. Setting
 * Message moves to the UI thread, resets images and attachments, decides whether images may load,
 * sets the content, then fills InfoText with reply and forward history. On each Application.Idle
 * pass, UpdateInfoText merges InfoText with warning, spam, importance and blocked-image notices
 * into the visible infotip control. Opening an attachment checks its extension against a list and
 * saves matching files instead of launching them.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using quavitra;

using MyOE.Utils.Message;
using MyOE.Utils;
using MyOE.Data.Quoter;
using MyOE.Data.Messages.Dialog;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages.Controls
{
	public class TextEditor : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Staging list of tips built by the Message setter and CreateInfoText; it is exposed as
        /// InfoText and is never shown itself, only copied into infotipControl on each idle pass.
        /// </summary>
        private InfotipControl _tmpInfotipControl = new InfotipControl();

        #region Private Declaration
        private System.ComponentModel.Container components = null;
        private InfotipControl infotipControl;
        private MyOEWebBrowser cntHTML;
        private System.Windows.Forms.FlowLayoutPanel attachmentLayoutPanel;
        #endregion

        #region Init
        public TextEditor()
		{
			InitializeComponent();
            // These tips are created once and reused, so UpdateInfoText adds the same instances on
            // every pass; clicking the spam tip runs OnToggleSpam.
            _infoTextSpam = new InfoTipText(InfoType.Warning, "This mail is considered as a spam, if it's not, click here!", OnToggleSpam);
            _lowImportance = new InfoTipText(InfoType.Info, "This mail was sent with low importance.", null);
            _highImportance = new InfoTipText(InfoType.Info, "This mail was sent with high importance.", null);

            cntHTML.BackColor = Color.White;

            // Idle passes keep the visible tips current. The handler is removed in Dispose,
            // because the static Application.Idle event would otherwise keep calling this control.
            Application.Idle += new EventHandler(Application_Idle);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				Application.Idle -= new EventHandler(Application_Idle);
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextEditor));
            this.infotipControl = new MyOE.UI.Controls.InfotipControl();
            this.cntHTML = new MyOE.UI.Controls.MyOEWebBrowser();
            this.attachmentLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // infotipControl
            // 
            this.infotipControl.BackColor = System.Drawing.SystemColors.Info;
            this.infotipControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.infotipControl.Items = ((System.Collections.ArrayList)(resources.GetObject("infotipControl.Items")));
            this.infotipControl.Location = new System.Drawing.Point(0, 0);
            this.infotipControl.Name = "infotipControl";
            this.infotipControl.Size = new System.Drawing.Size(476, 4);
            this.infotipControl.TabIndex = 7;
            // 
            // cntHTML
            // 
            this.cntHTML.AllowImage = false;
            this.cntHTML.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cntHTML.Location = new System.Drawing.Point(0, 0);
            this.cntHTML.Name = "cntHTML";
            this.cntHTML.Size = new System.Drawing.Size(476, 556);
            this.cntHTML.TabIndex = 8;
            // 
            // attachmentLayoutPanel
            // 
            this.attachmentLayoutPanel.BackColor = System.Drawing.SystemColors.Window;
            this.attachmentLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.attachmentLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.attachmentLayoutPanel.Name = "attachmentLayoutPanel";
            this.attachmentLayoutPanel.Size = new System.Drawing.Size(476, 0);
            this.attachmentLayoutPanel.TabIndex = 9;
            this.attachmentLayoutPanel.AutoSize = true;
            this.attachmentLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // 
            // TextEditor
            // 
            this.Controls.Add(this.cntHTML);
            this.Controls.Add(this.attachmentLayoutPanel);
            this.Controls.Add(this.infotipControl);
            this.Font =  new Font("Lucida Console", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "TextEditor";
            this.Size = new System.Drawing.Size(476, 556);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public quavitra.HtmlEditor WebBrowserControl
        {
            // The 'as' cast yields null if the browser control is not a quavitra.HtmlEditor.
            get { return this.cntHTML as quavitra.HtmlEditor; }
        }

		#region Public Property
		#region Text
        delegate void SetContentHTMLTextInvoker(string value);
        private void SetContentHTMLText(string value)
        {
            cntHTML.DocumentText = value;
        }
		public string ContentHTMLText
        {
			set
            {
                Application.DoEvents();
                // A call from another thread re-enters through Invoke, so the browser is only
                // touched on the thread that owns the control.
                if (InvokeRequired)
                {
                    Invoke(new SetContentHTMLTextInvoker(SetContentHTMLText), new object[] { value });
                    return;
                }

                SetContentHTMLText(value);
            }
		}

        delegate void SetContentTextInvoker(string value);
		#endregion
		#region MessageData
        delegate void SetMessageItemInvoker(IPreviewItem value);
        /// <summary>
        /// Invoke target that re-enters the Message setter on the UI thread.
        /// </summary>
        private void SetMessageItem(IPreviewItem value)
        {
            Message = value;
        }
        public IPreviewItem Message
        {
            get
            {
                return _messageItem;
            }

            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new SetMessageItemInvoker(SetMessageItem), new object[] { value });
                    return;
                }
                
                // A null value is stored, but the shown content, attachments and tips are left as
                // they were.
                _messageItem = value;
                
                if (value != null)
                {
                    this.SuspendLayout();
                    IPreviewItem m = (IPreviewItem)value;
                    // Both tip lists are cleared so notices from the previous message do not carry
                    // over; the visible list is refilled on the next idle pass.
                    this.InfoText.Clear();
                    this.infotipControl.Clear();

                    List<IAttachment> att = m.Attachments;
                    attachmentLayoutPanel.Controls.Clear();
                    
                    // Associate Resource image
                    cntHTML.ResetImage();
                    if (att != null)
                    {
                        bool containsUnknownAttachment = false;

                        foreach (IAttachment mime in att) 
                        {
                            if (mime.IsInlineImage())
                            {
                                // Inline images are registered with the browser under their
                                // Content-ID with angle brackets trimmed, e.g. "<img1@host>"
                                // becomes "img1@host".
                                cntHTML.AddImage(mime.ContentID.Trim(new char[] { '<', '>' }), mime.Attachment);
                            }
                            else 
                            {
                                // Every attachment that is not an inline image becomes a clickable
                                // item in the attachment panel.
                                AddAttachment(mime);
                            }
                        }

                        if (containsUnknownAttachment)
                            InfoText.Add(InfoType.Warning, "This message may contains dangerous attachment, open them only if you're sure they come from a safe source");
                    }

                    cntHTML.ResetContent();

                    // When "content.allow.all" is "1", images are allowed unless the item is spam
                    // and "content.allow.spam" is not "1". Otherwise the item's own AllowImage
                    // decides. Example: allow.all "1", spam item, allow.spam "0" gives AllowImage
                    // false.
                    if (global::Global.Parameter["content.allow.all"] == "1")
                    {
                        //Normaly it's already true in this case, but if it's somewhere else
                        //it's possible that it's still false so we need to check it here
                        if (value.IsSpam == false || global::Global.Parameter["content.allow.spam"] == "1")
                        {
                            cntHTML.AllowImage = true;
                        }
                        else
                        {
                            cntHTML.AllowImage = false;
                        }
                    }
                    else
                    {
                        cntHTML.AllowImage = value.AllowImage;
                    }
                    // Text from GetMessageText(true) is used when it is non-empty. Otherwise the
                    // text from GetMessageText(false) is passed through HtmlQuoter and its
                    // FormattedText is used, and if both are null the document is set to an empty
                    // string.
                    string text = m.GetMessageText(true);
                    if (text != null && text != "")
                    {
                        ContentHTMLText = text.Trim();
                    }
                    else
                    {
                        text = m.GetMessageText(false);
                        if (text != null)
                        {
                            HtmlQuoter hq = new HtmlQuoter();
                            hq.QuotedText = text;
                            ContentHTMLText = hq.FormattedText;
                        }
                        else
                        {
                            ContentHTMLText = "";
                        }
                    }
                    
                    // Runs after _messageItem is assigned, because CreateInfoText reads Message.
                    CreateInfoText();
                    this.ResumeLayout();
                }
            }
        }
        #endregion
		#endregion

        private void OnToggleSpam(object sender, EventArgs e)
        {
            // Message is reassigned after toggling so the whole display is rebuilt; the spam
            // status feeds the "content.allow.spam" image decision.
            _messageItem.ToggleSpamStatus();
            Message = _messageItem;
        }

        private void OnToggleAllowImage(object sender, EventArgs e)
        {
            // Flips image permission for the shown content; the clicked tip arrives as sender and
            // is removed from InfoText once images are allowed.
            cntHTML.AllowImage = !cntHTML.AllowImage;
            if (cntHTML.AllowImage)
                InfoText.Remove(sender as InfoTipText);
        }

		#region Public Methods
        /// <summary>
        /// An attachment named "Attached message" is parsed as a message and shown in its own
        /// dialog. Any other attachment is written to LocalFileName only if no file exists there
        /// yet, then handed to the shell. An existing file is opened as it is, and a missing file
        /// with null bytes returns without opening anything.
        /// </summary>
        public static void OpenAttachment(IAttachment mime)
        {
            if (mime.FileName == "Attached message")
            {
                TemporyMessageRepository rep = new TemporyMessageRepository();
                MessageItem newMessage = rep.CreateFromString(Util.StringFromByte(mime.Attachment));
                ViewMessageDialog form = new ViewMessageDialog(newMessage);
                form.Show();
            }
            else
            {
                if (System.IO.File.Exists(mime.LocalFileName) == false)
                {
                    if (mime.Attachment != null)
                    {
                        using (System.IO.FileStream fs = new System.IO.FileStream(mime.LocalFileName, System.IO.FileMode.Create))
                        {
                            // Writes the first AttachmentLength bytes of the attachment data.
                            fs.Write(mime.Attachment, 0, mime.AttachmentLength);
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(mime.LocalFileName);
                // Shell execution lets the system choose the program associated with the file. A
                // Win32Exception from the launch is shown in a message box; other exception types
                // propagate.
                info.UseShellExecute = true;
                try
                {
                    Application.DoEvents();
                    System.Diagnostics.Process.Start(info);
                    Application.DoEvents();
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// Extensions that make OpenAttachmentWithCheck save a file instead of opening it; they are
        /// compared without regard to case.
        /// </summary>
        private static string[] WarningExtension = new string[] {  
                                                    ".ade", 
                                                    ".adp", 
                                                    ".asx", 
                                                    ".bas", 
                                                    ".bat", 
                                                    ".chm", 
                                                    ".cmd", 
                                                    ".com", 
                                                    ".cpl", 
                                                    ".crt", 
                                                    ".exe", 
                                                    ".hlp", 
                                                    ".hta", 
                                                    ".inf", 
                                                    ".ins", 
                                                    ".isp", 
                                                    ".js", 
                                                    ".jse", 
                                                    ".lnk", 
                                                    ".mda", 
                                                    ".mdb", 
                                                    ".mde", 
                                                    ".mdt", 
                                                    ".mdw", 
                                                    ".mdz", 
                                                    ".msc", 
                                                    ".msi", 
                                                    ".msp", 
                                                    ".mst", 
                                                    ".ops", 
                                                    ".pcd", 
                                                    ".pif", 
                                                    ".prf", 
                                                    ".reg", 
                                                    ".scf", 
                                                    ".scr", 
                                                    ".sct", 
                                                    ".shb", 
                                                    ".shs", 
                                                    ".url", 
                                                    ".vb", 
                                                    ".vbe", 
                                                    ".vbs", 
                                                    ".wsc", 
                                                    ".wsf", 
                                                    ".wsh" };

        private void attachmentList_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            
        }

        /// <summary>
        /// Builds one attachment item whose context menu offers Open, Save as and Save all;
        /// double-clicking the item behaves like Open.
        /// </summary>
        public void AddAttachment(IAttachment m)
        {
            AttachmentItem item = new AttachmentItem();
            item.FileName = m.FileName;
            item.FileSize = m.AttachmentLength;

            ContextMenuStrip menu = new ContextMenuStrip();

            ToolStripMenuItem open = new ToolStripMenuItem("Open");
            menu.Items.Add(open);
            open.Click += delegate(object sender, EventArgs e)
            {
                TextEditor.OpenAttachmentWithCheck(m);
            };

            ToolStripMenuItem saveas = new ToolStripMenuItem("Save as...");
            menu.Items.Add(saveas);
            saveas.Click += delegate(object sender, EventArgs e)
            {
                TextEditor.SaveAttachment(m);
            };

            menu.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem saveall = new ToolStripMenuItem("Save all as...");
            menu.Items.Add(saveall);
            saveall.Click += delegate(object sender, EventArgs e)
            {
                // Message is read at click time, so this saves every attachment of whichever
                // message is shown then, inline images included, since Attachments is not
                // filtered.
                TextEditor.SaveAttachment(Message.Attachments);
            };

            item.ContextMenuStrip = menu;

            item.DoubleClick += new EventHandler(delegate(object sender, EventArgs e) {
                OpenAttachmentWithCheck(m);
            });

            attachmentLayoutPanel.Controls.Add(item);
        }

        /// <summary>
        /// Example: "setup.EXE" gives ".EXE", which matches ".exe" ignoring case, so the save
        /// dialog appears; "report.pdf" is opened. Only the last extension counts, and a name with
        /// no extension yields "", which never matches.
        /// </summary>
        private static void OpenAttachmentWithCheck(IAttachment m)
        {
            string filename = m.FileName;
            bool alert = false;
            
            foreach (string str in TextEditor.WarningExtension)
            {
                if (string.Equals(System.IO.Path.GetExtension(filename), str, StringComparison.OrdinalIgnoreCase))
                {
                    alert = true;
                    break;
                }
            }

            if (alert) SaveAttachment(m); else OpenAttachment(m);
        }

        private void CreateInfoText()
        {
            MessageItem mi;

            // Adds one tip per reply. For Replied and ReplyToAll, a Scheduled reply gives a
            // not-sent warning, a Reply state gives a started warning, and any other state gives
            // an info tip. Forwarded and Redirected replies give an info tip naming the
            // recipients. A reply that is not a MessageItem makes the cast throw, while null
            // entries are skipped.
            if (Message.RepliesCount > 0)
            {
                foreach (IMessageItem pmi in Message.Replies)
                {
                    mi = (MessageItem)pmi;
                    if (mi != null)
                    {
                        if (mi.MessageType == ItemMessageType.Replied || mi.MessageType == ItemMessageType.ReplyToAll)
                        {
                            if (mi.MessageState == ItemMessageState.Scheduled)
                            {
                                InfoText.Add(InfoType.Warning, "You've replied to this message on " + mi.HeaderDate.ToString() + " but the message has not been sent!", null);
                            }
                            else if (mi.MessageState == ItemMessageState.Reply)
                            {
                                InfoText.Add(InfoType.Warning, "You've started a reply to this message on " + mi.HeaderDate.ToString(), null);
                            }
                            else
                            {
                                InfoText.Add(InfoType.Info, "You've replied to this message on " + mi.HeaderDate.ToString(), null);
                            }
                        }
                        else if (mi.MessageType == ItemMessageType.Forwarded || mi.MessageType == ItemMessageType.Redirected)
                        {
                            InfoText.Add(InfoType.Info, "You've forwarded this message to " + MailAddress.ArrayToStringDisplay(mi.To) + " on " + mi.HeaderDate.ToString(), null);
                        }
                    }
                }
            }

            if (this.Message is MessageItem)
            {
                MessageItem mitem = this.Message as MessageItem;

                // Only partially downloaded items get this clickable tip, whose handler fetches
                // the rest.
                if (mitem.MessageType == ItemMessageType.ParentMessage)
                    InfoText.Add(InfoType.Info, "This message wasn't download from the server, click here to download it now", OnDownloadMessage);
            }
        }

        /// <summary>
        /// The download runs off the UI thread through the delegate's BeginInvoke. A non-null
        /// result is assigned to Message, whose setter marshals back with Invoke; a null result
        /// leaves the display unchanged.
        /// </summary>
        public void OnDownloadMessage(object sender, EventArgs args)
        {
            if (this.Message is MessageItem)
            {
                MethodInvoker mInvoker =
                    delegate ()
                    {
                        MessageItem downloadedMessage = MyOE.Adapter.MessageAdapter.DownloadPartialMessage(this.Message as MessageItem);
                        if (downloadedMessage != null) this.Message = downloadedMessage;
                    };

                mInvoker.BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Rebuilds the visible list on each idle pass from a clone of InfoText plus notices
        /// derived from the current message and browser. Because the derived notices go only into
        /// the clone, they never pile up in InfoText.
        /// </summary>
        private void UpdateInfoText()
        {
            InfotipControl tmp = new InfotipControl();
            tmp.Items = (ArrayList)InfoText.Items.Clone();

            if (Message != null)
            {
                if (Message.Warning != MessageItemWarning.None)
                    tmp.Add(InfoType.Warning, Message.WarningMessage, null);

                if (Message.IsSpam)
                {
                    tmp.Add(_infoTextSpam);
                }

                if (Message.Importance == MessageImportance.Low)
                {
                    tmp.Add(_lowImportance);
                }

                if (Message.Importance == MessageImportance.High)
                {
                    tmp.Add(_highImportance);
                }

                if (cntHTML.BlockedContentCount > 0)
                {
                    // The blocked-image tip is created on first need and reused; its text is
                    // refreshed each pass, e.g. a count of 3 reads "3 image(s) were blocked...".
                    if (_infoBlockedImage == null)
                        _infoBlockedImage = new InfoTipText(InfoType.Warning, "", OnToggleAllowImage);

                    _infoBlockedImage.Text = string.Format("{0} image(s) were blocked to prevent your privacy, click here to unblock them", cntHTML.BlockedContentCount);

                    tmp.Add(_infoBlockedImage);
                }
            }

            // Items are replaced on every pass, but a repaint is forced only when the number of
            // tips has changed.
            if (infotipControl.Items.Count != tmp.Items.Count)
            {
                infotipControl.Items = tmp.Items;
                this.infotipControl.Invalidate();
            }
            else
            {
                infotipControl.Items = tmp.Items;
            }
        }

        InfoTipText _infoTextSpam = null;
        InfoTipText _highImportance = null;
        InfoTipText _lowImportance = null;
        InfoTipText _infoBlockedImage = null;
        IPreviewItem _messageItem = null;
        public InfotipControl InfoText
        {
            get
            {
                return _tmpInfotipControl;
            }
        }

		public static void SaveAttachment(IAttachment m)
		{
            // Wraps the single attachment so it goes through the same folder prompt as Save all.
            SaveAttachment( new List<IAttachment>(){m});
		}

        /// <summary>
        /// Asks for one folder and writes each attachment under its file name, with any path part
        /// stripped by GetFileName. FileMode.Create overwrites existing files, so two attachments
        /// with the same name leave only the later one. Cancelling the dialog writes nothing.
        /// </summary>
        public static void SaveAttachment(List<IAttachment> entries)
        {
            System.Windows.Forms.FolderBrowserDialog folder = new FolderBrowserDialog();
            folder.Description = "Choose the folder where you want the selected attachment to be extracted to.";

            if (folder.ShowDialog() == DialogResult.OK)
            {
                foreach (IAttachment mime in entries)
                {
                    string filename = System.IO.Path.Combine(folder.SelectedPath, System.IO.Path.GetFileName(mime.FileName));
                    byte[] data = mime.Attachment;

                    using (System.IO.FileStream fstream = new System.IO.FileStream(filename, System.IO.FileMode.Create))
                    {
                        fstream.Write(data, 0, data.Length);
                    }
                }
            }
        }
        
        /// <summary>
        /// Works on a lower-cased copy that is kept the same length as source by removing identical
        /// ranges from both, so indexes found without regard to case also apply to source. A null
        /// source gives null, and text with no "&lt;html" is returned unchanged.
        /// </summary>
        private static string RemoveContentType(string source)
        {
            if (source == null) return null;
            string tmp = source.ToLower();
            
            int idxMax = tmp.IndexOf("<html");
            int idx; int idxEnd;

            if (idxMax == -1) { return source; }

            //We first need to remove the comment !!
            while ((idx = tmp.IndexOf("<!--", 0, idxMax)) != -1)
            {
                if ((idxEnd = tmp.IndexOf("-->", idx, idxMax - idx)) != -1)
                {
                    idxMax -= (idxEnd - idx) + 3;
                    tmp = tmp.Remove(idx, idxEnd - idx + 3);
                    source = source.Remove(idx, idxEnd - idx + 3);
                }
                else break;
            }

            idx = idxMax;
            int index0, index1, index2;
            while (true)
            {
                // From "<html" on, each "<meta" tag runs to its first '>'. A tag containing both
                // "http-equiv" and "content-type" is cut out and the scan resumes at the same
                // index; any other tag is stepped past.
                if ((index0 = tmp.IndexOf("<meta", idx)) == -1) break;
                if ((index1 = tmp.IndexOf('>', index0)) == -1) break;
                index1++;
                
                if ((index2 = tmp.IndexOf("http-equiv", index0, index1 - index0)) != -1)
                {
                    if (tmp.IndexOf("content-type", index0, index1 - index0) != -1)
                    {
                        source = source.Remove(index0, index1 - index0);
                        tmp = tmp.Remove(index0, index1 - index0);
                    }
                    else
                    {
                        idx = index1;
                    }
                }
                else
                {
                    idx = index1;
                }
            }

            return source;
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            // Tips are rebuilt only while the control is visible, so a hidden editor does no work
            // on idle.
            if (this.Visible)
            {
                UpdateInfoText();
            }
        }
    }
}
