/*
 * A Windows Forms window for writing an email in an HTML editor, with From, To, CC, BCC and
 * subject fields, importance buttons, a panel of file attachments and FTP upload of attachments as
 * links. The message constructor loads an existing item. Inline cid parts are written to temp
 * files and the body's img sources are pointed at them, while other parts go to the attachment
 * panel. When the editor reports its document ready, old signature and link boxes are renamed and
 * the new signature is filled from the chosen identity. GenerateMessage reverses the image
 * rewrite, turning local image files back into cid parts of a multipart MIME source, and
 * AddMessage stores that source as a draft (Save, idle autosave, closing) or as pending (Send).
 * Uploads run on thread-pool threads, are counted in _uploadInProgress so the window cannot close
 * meanwhile, and report through this form's progress members, which re-enter the UI thread with
 * Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;

using global::MyOE.Utils.Message;
using global::MyOE.Properties;
using global::MyOE.UI.Controls;
using global::MyOE.UI.Helper;
using global::MyOE.Utils;
using global::MyOE.Data.Identities;
using global::MyOE.Data.Servers;

using global::ICSharpCode.SharpZipLib.Zip;

using MIL.Html;
using HtmlDocument = MIL.Html.HtmlDocument;
using HtmlElement = MIL.Html.HtmlElement;

using quavitra;
using global::MyOE.UI.Controls.Field;

namespace MyOE.Data.Messages.Dialog
{
    /// <summary>
    /// Besides being the compose window, the form implements the two progress interfaces itself, so
    /// an attachment upload reports its status text and progress bar values straight to this
    /// window's status strip.
    /// </summary>
    public class ComposeMessageDialog : Form, IProgressNotification, IProgressProvider
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripPanel leftRaftingContainer;
        private System.Windows.Forms.ToolStripPanel rightRaftingContainer;
        private System.Windows.Forms.ToolStripPanel topRaftingContainer;
        private System.Windows.Forms.ToolStripPanel bottomRaftingContainer;
        private System.Windows.Forms.ToolStripButton sendToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripSeparator attachToolStripSeparator;
        private System.Windows.Forms.ToolStripButton ToolStripattach;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendLaterToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator xToolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator aToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showFieldToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator aToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator aToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem attachmentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clipboardAsAttachmentToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ImageList imageList;
        /// <summary>
        /// The HTML editor control holding the body. Its Editor member exposes the DOM lookups used
        /// for the signature, the caret marker and the attached-files box, and its Dirty flag
        /// drives the idle autosave.
        /// </summary>
        private quavitra.HtmlControlEditor Content;
        private System.Windows.Forms.ContextMenuStrip attachmentContextStrip;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem compressToolStripMenuItem;
        private System.Windows.Forms.Panel headerPanel;
        private MyOE.UI.Controls.Field.ContactField bccField;
        private MyOE.UI.Controls.Field.ContactField ccField;
        private MyOE.UI.Controls.Field.ContactField toField;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        private System.Windows.Forms.ToolStripButton printToolStripButton;
        private System.Windows.Forms.ToolStripButton cutToolStripButton1;
        private System.Windows.Forms.ToolStripButton copyToolStripButton1;
        private System.Windows.Forms.ToolStripButton pasteToolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.FlowLayoutPanel attachmentLayoutPanel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButtonLowImportance;
        private System.Windows.Forms.ToolStripButton toolStripButtonHighImportance;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem compressAllzipToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripMenuItem compressAttachmentToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem spellcheckingToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel toolStripSpellingStatus;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusMessageSize;
        private MyOE.UI.Controls.Field.EditField subjectField;
        /// <summary>
        /// The message being edited. Only the constructor that takes a message sets it, and
        /// AddMessage and OnClosing read it to store, commit or delete the item.
        /// </summary>
        private MessageItem CurrentMessage;
        /// <summary>
        /// Holds every identity from the repository followed by one trailing "Edit identities..."
        /// string, which InitList appends and OnSelectedIdentityChanged treats as a command rather
        /// than an identity.
        /// </summary>
        private MyOE.UI.Controls.Field.ComboField fromField;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;

        /// <summary>
        /// Number of uploads currently running. Each background upload raises it at its start and
        /// lowers it in its finally block, and OnClosing cancels any close while it is above zero.
        /// </summary>
        private int _uploadInProgress;
        /// <summary>
        /// Backing field for CurrentPosterIdentity. Its setter skips null, so after the first real
        /// identity has been assigned this field never returns to null.
        /// </summary>
        private PosterIdentityItem _poster;
        /// <summary>
        /// Set by AddMessage when it stores a message whose ID was still "-1", so OnClosing keeps
        /// asking keep-or-discard for it after the store has given it a real ID.
        /// </summary>
        private bool _messageIsNew;
        /// <summary>
        /// Time of the last autosave. It starts at DateTime.MinValue, so the first idle pass that
        /// finds the editor dirty and the window visible saves at once.
        /// </summary>
        private DateTime _lastActiveIdle;
        /// <summary>
        /// One-shot cancel request raised by double-clicking the status label and cleared by the
        /// next ContinueTask call, which then reports false.
        /// </summary>
        private bool bCancel;
        /// <summary>
        /// Regular (non-inline) attachments in the order they were added. GenerateMessage places
        /// them at the top level after the multipart/related part, and each one also has an
        /// AttachmentItem in attachmentLayoutPanel.
        /// </summary>
        private List<MimeEntry> _attachments = new List<MimeEntry>();
        /// <summary>
        /// Maps a full Keys value, modifiers included, to a handler. OnKeyDown accepts values that
        /// are MethodInvoker or EventHandler, and InitAcceleratorMap is the only code here that
        /// fills it.
        /// </summary>
        private Hashtable _acceleratorMap = new Hashtable();
        /// <summary>
        /// Lower-case image extensions, dot included, matched exactly by OnHtmlDragDrop to decide
        /// whether a single dropped file goes to the image dialog instead of the attachment panel.
        /// </summary>
        private static string[] _imageExtension = new string[] { ".jpg", ".jpeg", ".gif", ".png", ".bmp" };

        /// <summary>
        /// Builds the window with no message: Init runs, but the body stays empty, CurrentMessage
        /// stays null, and neither the Show Field menu nor the accelerator map is built.
        /// </summary>
        public ComposeMessageDialog()
        {
            Init();
        }

        /// <summary>
        /// Setup shared by both constructors. It must come before anything else in them, because
        /// InitializeComponent creates every control that the later steps and the message
        /// constructor touch.
        /// </summary>
        private void Init()
        {
            // Creates and lays out all designer controls. The event hookups, the identity list and
            // the spell-check settings below all dereference those controls.
            InitializeComponent();

            // So that the '\n' characters are not concerned with the HWND control kind of shortcut mecanism
            KeyPreview = true;

            // event handler
            Application.Idle += OnApplicationIdle;
            // Paints the shared background behind the header fields, whose back colours are
            // transparent.
            headerPanel.Paint += OnHeaderPanelPaint;
            // DOM work on the loaded body has to wait for this event, because before it the editor
            // has no document for GetElementById to search.
            Content.EditorReady += OnEditorReady;
            // The editor's own add-image commands are routed into AddImage, so inserting from the
            // toolbar and from the clipboard both go through the image dialog.
            Content.CustomAddImage += OnAddImage;
            Content.CustomAddImageFromClipboard += OnAddImageFromClipboard;

            // The From combo is filled here, before the message constructor picks the identity to
            // select in it.
            InitList();

            // Spell checking is on only when the stored dictionary file exists and the enabled
            // setting is "1". A missing file forces it off.
            if (File.Exists(Global.Parameter["spellchecker.dictionary"]))
            {
                Content.DictionaryPath = Global.Parameter["spellchecker.dictionary"];
                Content.SpellCheckingEnabled = Global.Parameter["spellchecker.enabled"] == "1";
            }
            else
            {
                Content.SpellCheckingEnabled = false;
            }

            // This is a comma-separated list, read under the same key that OnClosing writes. A
            // word containing a comma would be split.
            String ignoreWords = Global.Parameter["spellechecker.ignorewords"];
            if (!string.IsNullOrEmpty(ignoreWords))
            {
                Content.IgnoreWords.AddRange(ignoreWords.Split(new char[] { ',' }));
            }

            // Lets the editor add the dictionary submenu to its right-click spelling menu.
            Content.FillSpellingMenu += new quavitra.HtmlControlEditor.ContextMenuCallBack(OnFillSpellCheckMenu);
            // Brings the status strip's language label in line with the spell-check state just
            // decided above.
            UpdateLanguageStatusPanel();
        }

       

        /// <summary>
        /// Called by the editor when it builds its spelling context menu. It appends a "Dictionary"
        /// submenu filled by the same FillDictionaryMenu code as the Tools menu.
        /// </summary>
        void OnFillSpellCheckMenu(ContextMenuStrip menu)
        {
            ToolStripMenuItem dictionaryMenuItem = new ToolStripMenuItem("Dictionary");
            FillDictionaryMenu(dictionaryMenuItem.DropDownItems);
            menu.Items.Add(dictionaryMenuItem);
        }

        /// <summary>
        /// Opens the image dialog with the clipboard content already pasted into it.
        /// </summary>
        void OnAddImageFromClipboard(object sender, EventArgs e)
        {
            AddImage(null, true);
        }

        /// <summary>
        /// Opens the image dialog empty, with no file preloaded and nothing pasted.
        /// </summary>
        void OnAddImage(object sender, EventArgs args)
        {
            AddImage(null, false);
        }

        /// <summary>
        /// Shows the image dialog, preloaded from a file (drag and drop) or from the clipboard, and
        /// on OK appends the dialog's HTML for the image to the editor's current selection.
        /// </summary>
        void AddImage(string filename, bool clipboard)
        {
            // The dialog is disposed when this block ends, after its HtmlImageString and upload
            // settings have been read.
            using (AddImageDialog dialog = new AddImageDialog())
            {
                if (filename != null)
                {
                    dialog.LoadImage(filename);
                }
                if (clipboard)
                {
                    dialog.PasteFromClipboard();
                }

                // Any result other than OK inserts nothing and starts no upload.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The upload starts in the background. The link is built from the server's
                    // public URL for the file name and inserted without waiting for the upload to
                    // finish.
                    if (dialog.UploadRequired)
                    {
                        // Create an attachment to upload
                        var mime = MimeEntry.FromFile(dialog.UploadFile);
                        var att = new AttachmentItem();
                        att.FileName = att.FileName;
                        // This AttachmentItem is never added to the attachment panel, so when its
                        // upload finishes ReplaceAttachmentWithUrl finds it absent and adds no
                        // attached-files link; the image's link comes from dialog.LinkUrl instead.
                        att.Attachment = mime;
                        // Starts the background upload and returns at once, so the dialog's link
                        // is computed before the upload has finished or even connected.
                        UploadAttachment(att, dialog.UploadServer);

                        // Insert a link to the attachment in the current composer content
                        dialog.LinkUrl = dialog.UploadServer.GetPublicUrl(Path.GetFileName(att.FileName));
                    }

                    // Insert the HTML representation of the image directly in the HTML editor
                    Content.Editor.SelectedHTML += dialog.HtmlImageString;
                }
            }
        }

        /// <summary>
        /// Runs once the editor holds a document. The order matters: old "signature" and
        /// "attachlink" elements are renamed first, so that the placeholder renamed to "signature"
        /// below is the only element UpdateSignature and ReplaceAttachmentWithUrl can find.
        /// </summary>
        void OnEditorReady(object sender, EventArgs e)
        {
            // nodeid is shared by both loops, so every renamed element gets a distinct id.
            // Example: two old signatures and one old attach box become "oldsignature0",
            // "oldsignature1" and "oldattachlink2". This keeps quoted content from matching the
            // "signature" and "attachlink" lookups used later.
            int nodeid = 0;
            // Quoted replies can carry several earlier signatures under the same id, so all
            // matches are collected, not only the first one.
            var oldsignature = Content.Editor.GetElementsById("signature");
            foreach (var o in oldsignature)
            {
                o.SetAttribute("id", "oldsignature" + (nodeid++), 0);
            }

            var oldattach = Content.Editor.GetElementsById("attachlink");
            foreach (var o in oldattach)
            {
                o.SetAttribute("id", "oldattachlink" + (nodeid++), 0);
            }


            // The "newsignature" placeholder from the default body becomes the live "signature"
            // element that UpdateSignature fills.
            var newsignature = Content.Editor.GetElementById("newsignature");
            // Only bodies built from the default template, or otherwise carrying the placeholder,
            // receive a signature here.
            if (newsignature != null)
            {
                newsignature.SetAttribute("id", "signature", 0);

                // The message constructor selects the From identity before it loads the document,
                // so the identity picked for this message is what gets read here.
                var poster = fromField.SelectedItem as PosterIdentityItem;
                if (poster!=null)
                {
                    // Fills the freshly renamed "signature" element with the identity's signature
                    // HTML.
                    UpdateSignature(poster.Signature);
                    CurrentPosterIdentity = poster;
                }
            }

            // The "editme" marker only positions the caret. It is removed once the caret is inside
            // it.
            var editMe = Content.Editor.GetElementById("editme");
            // The marker is optional; a body without it leaves the caret where the editor put it.
            if (editMe != null)
            {
                Content.Editor.MoveCaretInsideElement(editMe);
                // Setting outerHTML to an empty string removes the marker element itself, not only
                // its content.
                editMe.outerHTML = "";
            }
        }

        /// <summary>
        /// Draws the shared application background across the whole header panel on every paint.
        /// </summary>
        void OnHeaderPanelPaint(object sender, PaintEventArgs e)
        {
            MyOERenderer.DrawBackground(e.Graphics, headerPanel.ClientRectangle);
        }

        /// <summary>
        /// Loads an existing message for editing. Steps: Init, rewrite the body so inline images
        /// show from temp files, fill the header fields, choose the From identity, load the body
        /// into the editor, build the Show Field menu and the accelerator map.
        /// </summary>
        public ComposeMessageDialog(MessageItem message)
        {
            Init();

            // Kept for AddMessage, which rebuilds and stores this same item, and for OnClosing,
            // which may delete it.
            CurrentMessage = message;

            string body = null;
            // A message without content skips all parsing and starts from the default body.
            if (CurrentMessage.Content!=null)
            {
                // Prepare attachements first
                Dictionary<string, string> attachements = new Dictionary<string, string>();
                // Parts with a ContentID are inline images. They are written to temp files so the
                // editor can show them by path, and all other parts are listed as regular
                // attachments.
                List<IAttachment> _attachments = (CurrentMessage.Parser as Common).Attachments;

                // The local list declared just above shadows the _attachments field; only
                // AddAttachment below adds to the field.
                if (_attachments != null && _attachments.Count > 0)
                {

                    foreach (MimeEntry attachment in _attachments)
                    {
                        // A non-empty ContentID marks a part that the HTML refers to, so it is
                        // shown inline rather than in the attachment panel.
                        if (!String.IsNullOrEmpty(attachment.ContentID))
                        {
                            // The part's bytes are written to a temp file so the editor can
                            // display the image from a local path.
                            string tempfilename = attachment.GetTempFilename();
                            using (FileStream fs = new FileStream(tempfilename, FileMode.Create))
                            {
                                var buf = attachment.Attachment;
                                fs.Write(buf, 0, buf.Length);
                            }
                            string cid = attachment.ContentID;
                            // Angle brackets are stripped so the key matches an img src of the
                            // form "cid:abc" once its prefix is removed.
                            cid = cid.Replace("<", "");
                            // Example: a ContentID of "<img1@host>" becomes the key "img1@host".
                            cid = cid.Replace(">", "");
                            // The indexer overwrites, so if two parts share a ContentID the later
                            // part's temp file wins.
                            attachements[cid] = tempfilename;
                            
                        }
                        else
                        {
                            // Every other part is listed in the panel and added to the field list,
                            // so it is sent again with the message.
                            AddAttachment(attachment);
                        }
                    }
                }
                // The HTML body is preferred. A plain-text body is trimmed of leading and trailing
                // CR/LF, and each CRLF becomes <br/>. A lone LF is left unchanged.
                body = CurrentMessage.Parser.GetMessageText(true);
                if (body == null)
                {
                    // Plain text is used only when the message has no HTML text at all.
                    body = CurrentMessage.Parser.GetMessageText(false);
                    if (body!=null)
                    {
                        body = body.Trim(new char[] { '\r', '\n' });
                        // Example: "Hi\r\nBye\r\n" is trimmed to "Hi\r\nBye" and then becomes
                        // "Hi<br/>Bye".
                        body = body.Replace("\r\n", "<br/>");
                    }
                }
                if (body != null)
                {

                    // The lenient settings let malformed mail HTML still produce a tree rather
                    // than an error.
                    HtmlDomainTreeParser hparser = new HtmlDomainTreeParser();
                    hparser.IgnoreErrors = true;
                    hparser.IgnoreUnbalancedClosing = true;
                    var doc = hparser.Parse(body);

                    HtmlNodeCollection nodes = new HtmlNodeCollection();
                    // Collects img elements at every nesting level into one flat list.
                    GetImageNodes(doc.Nodes, ref nodes);

                    foreach (HtmlElement n in nodes)
                    {
                        string value = n.Attributes["src"].Value;
                        // Both prefixes are removed before the lookup. Example: "cid:img1@host"
                        // becomes "img1@host", which matches the key stored above.
                        value = value.Replace("http://", "");
                        value = value.Replace("cid:", "");

                        // Sources with no matching inline part, such as web images, are left as
                        // they are.
                        if (attachements.ContainsKey(value))
                        {
                            string path = attachements[value];
                            if (path != null)
                            {
                                // The src now points at the local temp file. GenerateMessage later
                                // turns file URIs back into cid parts when the message is sent or
                                // saved.
                                n.Attributes["src"].Value = path;
                            }
                        }
                    }
                    // The serialized HTML includes the rewritten src values.
                    body = doc.HTML;
                }
                
                // The default body carries the "newsignature" placeholder, so a signature is
                // inserted even when the message had no usable body.
                if (string.IsNullOrEmpty(body))
                {
                    body = "<body style='font-family: Segoe UI, Verdana, Arial, Helvetica, sans-serif; font-size:10pt;'><br/><div id='newsignature'/>";
                }
            }
            else
            {
                // A message with no content at all starts from the same default body, so it also
                // gets the signature placeholder.
                body = "<body style='font-family: Segoe UI, Verdana, Arial, Helvetica, sans-serif; font-size:10pt;'><br/><div id='newsignature'/>";
            }
            int oldlen = Content.Text.Length;

            // Header fields are copied straight from the loaded message.
            toField.SelectedContact = message.To;
            ccField.SelectedContact = message.CC;
            bccField.SelectedContact = message.BCC;
            subjectField.Text = message.Subject;
            // Normal importance leaves both buttons unchecked.
            if (message.Importance == MessageImportance.Low)
            {
                toolStripButtonLowImportance.Checked = true;
            }
            if (message.Importance == MessageImportance.High)
            {
                toolStripButtonHighImportance.Checked = true;
            }

            PosterIdentityItem from = null;
            if (message.From!=null)
            {
                // Looks up the identity whose "id_mail" field equals the message's From address.
                from = (global::GlobalRepositories.Identities as Repository).GetItemFromField("id_mail", message.From.Mail) as PosterIdentityItem;
            }

            if (from==null)
            {
                // Falls back to the default identity when the message has no From or no identity
                // matches it.
                from = global::GlobalRepositories.Identities.DefaultIdentity;
            }

            fromField.SelectedItem = from;
            // Sets the identity directly here as well, because the setter ignores null and the
            // selection event handler only sets it when the editor already has a document.
            CurrentPosterIdentity = from;

            // Loading the document is what leads the editor to raise EditorReady, where signature
            // and caret setup happen.
            Content.LoadDocument(body);

            // Builds the Show Field submenu and applies each field's saved visibility.
            UpdateFieldMenu();

            // Only this constructor registers the keyboard shortcuts; the parameterless one does
            // not.
            InitAcceleratorMap();
        }


        /// <summary>
        /// Disposes the designer container and then the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComposeMessageDialog));
            this.leftRaftingContainer = new System.Windows.Forms.ToolStripPanel();
            this.rightRaftingContainer = new System.Windows.Forms.ToolStripPanel();
            this.topRaftingContainer = new System.Windows.Forms.ToolStripPanel();
            this.bottomRaftingContainer = new System.Windows.Forms.ToolStripPanel();
            this.attachmentContextStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.compressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.compressAllzipToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripSpellingStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusMessageSize = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.Content = new quavitra.HtmlControlEditor();
            this.headerPanel = new System.Windows.Forms.Panel();
            this.bccField = new MyOE.UI.Controls.Field.ContactField();
            this.ccField = new MyOE.UI.Controls.Field.ContactField();
            this.toField = new MyOE.UI.Controls.Field.ContactField();
            this.subjectField = new MyOE.UI.Controls.Field.EditField();
            this.fromField = new MyOE.UI.Controls.Field.ComboField();
            this.attachmentLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendLaterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aToolStripMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.showFieldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aToolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aToolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.spellcheckingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.attachmentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clipboardAsAttachmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.compressAttachmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.sendToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.copyToolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.pasteToolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.attachToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripattach = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonLowImportance = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonHighImportance = new System.Windows.Forms.ToolStripButton();
            System.Windows.Forms.ToolStripMenuItem dummyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.attachmentContextStrip.SuspendLayout();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.headerPanel.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // dummyToolStripMenuItem
            // 
            dummyToolStripMenuItem.Name = "dummyToolStripMenuItem";
            dummyToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
            dummyToolStripMenuItem.Text = "Dummy";
            // 
            // leftRaftingContainer
            // 
            this.leftRaftingContainer.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftRaftingContainer.Location = new System.Drawing.Point(0, 0);
            this.leftRaftingContainer.Name = "leftRaftingContainer";
            this.leftRaftingContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.leftRaftingContainer.RowMargin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.leftRaftingContainer.Size = new System.Drawing.Size(0, 502);
            // 
            // rightRaftingContainer
            // 
            this.rightRaftingContainer.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightRaftingContainer.Location = new System.Drawing.Point(672, 0);
            this.rightRaftingContainer.Name = "rightRaftingContainer";
            this.rightRaftingContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.rightRaftingContainer.RowMargin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.rightRaftingContainer.Size = new System.Drawing.Size(0, 502);
            // 
            // topRaftingContainer
            // 
            this.topRaftingContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.topRaftingContainer.Location = new System.Drawing.Point(0, 0);
            this.topRaftingContainer.Name = "topRaftingContainer";
            this.topRaftingContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.topRaftingContainer.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.topRaftingContainer.Size = new System.Drawing.Size(672, 0);
            // 
            // bottomRaftingContainer
            // 
            this.bottomRaftingContainer.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomRaftingContainer.Location = new System.Drawing.Point(0, 502);
            this.bottomRaftingContainer.Name = "bottomRaftingContainer";
            this.bottomRaftingContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.bottomRaftingContainer.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.bottomRaftingContainer.Size = new System.Drawing.Size(672, 0);
            // 
            // attachmentContextStrip
            // 
            this.attachmentContextStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeToolStripMenuItem,
            this.compressToolStripMenuItem,
            this.toolStripSeparator4,
            this.compressAllzipToolStripMenuItem});
            this.attachmentContextStrip.Name = "attachmentContextStrip";
            this.attachmentContextStrip.Size = new System.Drawing.Size(170, 76);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // compressToolStripMenuItem
            // 
            this.compressToolStripMenuItem.Name = "compressToolStripMenuItem";
            this.compressToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.compressToolStripMenuItem.Text = "Compress (zip)";
            this.compressToolStripMenuItem.Click += new System.EventHandler(this.OnCompressAttachment);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(166, 6);
            // 
            // compressAllzipToolStripMenuItem
            // 
            this.compressAllzipToolStripMenuItem.Name = "compressAllzipToolStripMenuItem";
            this.compressAllzipToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.compressAllzipToolStripMenuItem.Text = "Compress all (zip)";
            this.compressAllzipToolStripMenuItem.Click += new System.EventHandler(this.OnCompressAllAttachment);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(32, 32);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.panel1);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.headerPanel);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.attachmentLayoutPanel);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(672, 429);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new System.Drawing.Size(672, 502);
            this.toolStripContainer1.TabIndex = 22;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSpellingStatus,
            this.toolStripStatusMessageSize,
            this.toolStripStatusLabel,
            this.toolStripProgressBar});
            this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStrip1.Location = new System.Drawing.Point(0, 0);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusStrip1.Size = new System.Drawing.Size(672, 24);
            this.statusStrip1.TabIndex = 0;
            // 
            // toolStripSpellingStatus
            // 
            this.toolStripSpellingStatus.AutoSize = false;
            this.toolStripSpellingStatus.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripSpellingStatus.Image = global::MyOE.Properties.Resources.spellCheck_icon;
            this.toolStripSpellingStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripSpellingStatus.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripSpellingStatus.Name = "toolStripSpellingStatus";
            this.toolStripSpellingStatus.Size = new System.Drawing.Size(120, 19);
            this.toolStripSpellingStatus.Text = "English";
            this.toolStripSpellingStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusMessageSize
            // 
            this.toolStripStatusMessageSize.Name = "toolStripStatusMessageSize";
            this.toolStripStatusMessageSize.Size = new System.Drawing.Size(99, 19);
            this.toolStripStatusMessageSize.Text = "Message Size: 1 Kb";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(11, 19);
            this.toolStripStatusLabel.Spring = true;
            this.toolStripStatusLabel.Text = "-";
            this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolStripStatusLabel.DoubleClick += new System.EventHandler(this.toolStripStatusLabel_DoubleClick);
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripProgressBar.AutoSize = false;
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(120, 15);
            this.toolStripProgressBar.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.Content);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 127);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(672, 302);
            this.panel1.TabIndex = 22;
            // 
            // Content
            // 
            this.Content.DictionaryPath = null;
            this.Content.Dirty = false;
            this.Content.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Content.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Content.Location = new System.Drawing.Point(0, 0);
            this.Content.Name = "Content";
            this.Content.SelectedHTML = null;
            this.Content.Size = new System.Drawing.Size(672, 302);
            this.Content.SpellCheckingEnabled = true;
            this.Content.TabIndex = 5;
            this.Content.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnHtmlDragDrop);
            this.Content.DragOver += new System.Windows.Forms.DragEventHandler(this.OnHtmlDragOver);
            // 
            // headerPanel
            // 
            this.headerPanel.AutoSize = true;
            this.headerPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.headerPanel.BackColor = System.Drawing.Color.Transparent;
            this.headerPanel.Controls.Add(this.bccField);
            this.headerPanel.Controls.Add(this.ccField);
            this.headerPanel.Controls.Add(this.toField);
            this.headerPanel.Controls.Add(this.subjectField);
            this.headerPanel.Controls.Add(this.fromField);
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Location = new System.Drawing.Point(0, 0);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(672, 127);
            this.headerPanel.TabIndex = 16;
            // 
            // bccField
            // 
            this.bccField.AutoSize = true;
            this.bccField.BackColor = System.Drawing.Color.Transparent;
            this.bccField.Caption = "BCC";
            this.bccField.ContactDisplayType = MyOE.UI.Controls.Field.ContactField.ContactDisplayTypes.FullID;
            this.bccField.Dock = System.Windows.Forms.DockStyle.Top;
            this.bccField.Location = new System.Drawing.Point(0, 102);
            this.bccField.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.bccField.Menu = null;
            this.bccField.Name = "bccField";
            this.bccField.Picture = null;
            this.bccField.SelectedContact = new MailAddress[0];
            this.bccField.SelectItem = null;
            this.bccField.ShowField = true;
            this.bccField.Size = new System.Drawing.Size(672, 25);
            this.bccField.TabIndex = 4;
            this.bccField.TabStop = false;
            this.bccField.Visible = false;
            // 
            // ccField
            // 
            this.ccField.AutoSize = true;
            this.ccField.BackColor = System.Drawing.Color.Transparent;
            this.ccField.Caption = "CC";
            this.ccField.ContactDisplayType = MyOE.UI.Controls.Field.ContactField.ContactDisplayTypes.FullID;
            this.ccField.Dock = System.Windows.Forms.DockStyle.Top;
            this.ccField.Location = new System.Drawing.Point(0, 77);
            this.ccField.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.ccField.Menu = null;
            this.ccField.Name = "ccField";
            this.ccField.Picture = null;
            this.ccField.SelectedContact = new MailAddress[0];
            this.ccField.SelectItem = null;
            this.ccField.ShowField = true;
            this.ccField.Size = new System.Drawing.Size(672, 25);
            this.ccField.TabIndex = 3;
            this.ccField.TabStop = false;
            this.ccField.Visible = false;
            // 
            // toField
            // 
            this.toField.AutoSize = true;
            this.toField.BackColor = System.Drawing.Color.Transparent;
            this.toField.Caption = "To";
            this.toField.ContactDisplayType = MyOE.UI.Controls.Field.ContactField.ContactDisplayTypes.FullID;
            this.toField.Dock = System.Windows.Forms.DockStyle.Top;
            this.toField.Location = new System.Drawing.Point(0, 52);
            this.toField.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.toField.Menu = null;
            this.toField.Name = "toField";
            this.toField.Picture = null;
            this.toField.SelectedContact = new MailAddress[0];
            this.toField.SelectItem = null;
            this.toField.ShowField = true;
            this.toField.Size = new System.Drawing.Size(672, 25);
            this.toField.TabIndex = 2;
            // 
            // subjectField
            // 
            this.subjectField.BackColor = System.Drawing.Color.Transparent;
            this.subjectField.Caption = "Subject";
            this.subjectField.Dock = System.Windows.Forms.DockStyle.Top;
            this.subjectField.Location = new System.Drawing.Point(0, 26);
            this.subjectField.Menu = null;
            this.subjectField.Name = "subjectField";
            this.subjectField.Picture = null;
            this.subjectField.SelectItem = null;
            this.subjectField.ShowField = true;
            this.subjectField.Size = new System.Drawing.Size(672, 26);
            this.subjectField.TabIndex = 1;
            // 
            // fromField
            // 
            this.fromField.BackColor = System.Drawing.Color.Transparent;
            this.fromField.Caption = "From";
            this.fromField.Dock = System.Windows.Forms.DockStyle.Top;
            this.fromField.Location = new System.Drawing.Point(0, 0);
            this.fromField.Menu = null;
            this.fromField.Name = "fromField";
            this.fromField.Picture = null;
            this.fromField.SelectedItem = null;
            this.fromField.SelectItem = null;
            this.fromField.ShowField = true;
            this.fromField.Size = new System.Drawing.Size(672, 26);
            this.fromField.TabIndex = 10;
            this.fromField.TabStop = false;
            this.fromField.SelectedItemChange += new System.EventHandler(this.OnSelectedIdentityChanged);
            // 
            // attachmentLayoutPanel
            // 
            this.attachmentLayoutPanel.AutoSize = true;
            this.attachmentLayoutPanel.BackColor = System.Drawing.SystemColors.Window;
            this.attachmentLayoutPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.attachmentLayoutPanel.Location = new System.Drawing.Point(0, 429);
            this.attachmentLayoutPanel.Name = "attachmentLayoutPanel";
            this.attachmentLayoutPanel.Size = new System.Drawing.Size(672, 0);
            this.attachmentLayoutPanel.TabIndex = 23;
            // 
            // menuStrip
            // 
            this.menuStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.insertToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(672, 24);
            this.menuStrip.TabIndex = 1;
            this.menuStrip.Text = "menuStrip";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendToolStripMenuItem,
            this.sendLaterToolStripMenuItem,
            this.xToolStripSeparator,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.toolStripSeparator2,
            this.printToolStripMenuItem,
            this.toolStripSeparator1,
            this.closeToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // sendToolStripMenuItem
            // 
            this.sendToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sendToolStripMenuItem.Name = "sendToolStripMenuItem";
            this.sendToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.sendToolStripMenuItem.Text = "&Send";
            this.sendToolStripMenuItem.Click += new System.EventHandler(this.fileSend_Click);
            // 
            // sendLaterToolStripMenuItem
            // 
            this.sendLaterToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.sendLaterToolStripMenuItem.Name = "sendLaterToolStripMenuItem";
            this.sendLaterToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.sendLaterToolStripMenuItem.Text = "Send &Later";
            this.sendLaterToolStripMenuItem.Click += new System.EventHandler(this.fileSendLater_Click);
            // 
            // xToolStripSeparator
            // 
            this.xToolStripSeparator.Name = "xToolStripSeparator";
            this.xToolStripSeparator.Size = new System.Drawing.Size(134, 6);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.fileSave_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.saveAsToolStripMenuItem.Text = "Save &as...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.fileSaveAs_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(134, 6);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.printToolStripMenuItem.Text = "Print";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(134, 6);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.aToolStripMenuItem,
            this.showFieldToolStripMenuItem,
            this.aToolStripMenuItem1,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.aToolStripMenuItem2,
            this.selectAllToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.undoToolStripMenuItem.Text = "Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.OnEditUndo);
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.redoToolStripMenuItem.Text = "Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.OnEditRedo);
            // 
            // aToolStripMenuItem
            // 
            this.aToolStripMenuItem.Name = "aToolStripMenuItem";
            this.aToolStripMenuItem.Size = new System.Drawing.Size(133, 6);
            // 
            // showFieldToolStripMenuItem
            // 
            this.showFieldToolStripMenuItem.Name = "showFieldToolStripMenuItem";
            this.showFieldToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.showFieldToolStripMenuItem.Text = "Show Field";
            // 
            // aToolStripMenuItem1
            // 
            this.aToolStripMenuItem1.Name = "aToolStripMenuItem1";
            this.aToolStripMenuItem1.Size = new System.Drawing.Size(133, 6);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.cutToolStripMenuItem.Text = "Cut";
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.OnEditCut);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.OnEditCopy);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.OnEditPaste);
            // 
            // aToolStripMenuItem2
            // 
            this.aToolStripMenuItem2.Name = "aToolStripMenuItem2";
            this.aToolStripMenuItem2.Size = new System.Drawing.Size(133, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.selectAllToolStripMenuItem.Text = "Select All";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAll_Click);
            // 
            // insertToolStripMenuItem
            // 
            this.insertToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.spellcheckingToolStripMenuItem,
            this.toolStripSeparator6,
            this.attachmentsToolStripMenuItem,
            this.clipboardAsAttachmentToolStripMenuItem,
            this.toolStripSeparator5,
            this.compressAttachmentToolStripMenuItem});
            this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            this.insertToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.insertToolStripMenuItem.Text = "Tools";
            this.insertToolStripMenuItem.DropDownOpened += new System.EventHandler(this.OnToolsMenuOpening);
            // 
            // spellcheckingToolStripMenuItem
            // 
            this.spellcheckingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            dummyToolStripMenuItem});
            this.spellcheckingToolStripMenuItem.Name = "spellcheckingToolStripMenuItem";
            this.spellcheckingToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.spellcheckingToolStripMenuItem.Text = "Spellchecking";
            this.spellcheckingToolStripMenuItem.DropDownOpening += new System.EventHandler(this.spellcheckingToolStripMenuItem_DropDownOpening);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(207, 6);
            // 
            // attachmentsToolStripMenuItem
            // 
            this.attachmentsToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.attachmentsToolStripMenuItem.Name = "attachmentsToolStripMenuItem";
            this.attachmentsToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.attachmentsToolStripMenuItem.Text = "Insert Attachments...";
            this.attachmentsToolStripMenuItem.Click += new System.EventHandler(this.OnInsertAttachment);
            // 
            // clipboardAsAttachmentToolStripMenuItem
            // 
            this.clipboardAsAttachmentToolStripMenuItem.Name = "clipboardAsAttachmentToolStripMenuItem";
            this.clipboardAsAttachmentToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.clipboardAsAttachmentToolStripMenuItem.Text = "Clipboard as attachment";
            this.clipboardAsAttachmentToolStripMenuItem.Click += new System.EventHandler(this.OnAddClipboardAsAttachment);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(207, 6);
            // 
            // compressAttachmentToolStripMenuItem
            // 
            this.compressAttachmentToolStripMenuItem.Name = "compressAttachmentToolStripMenuItem";
            this.compressAttachmentToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.compressAttachmentToolStripMenuItem.Text = "Compress All Attachments";
            this.compressAttachmentToolStripMenuItem.Click += new System.EventHandler(this.OnCompressAttachment);
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendToolStripButton,
            this.saveToolStripButton,
            this.printToolStripButton,
            this.toolStripSeparator,
            this.cutToolStripButton1,
            this.copyToolStripButton1,
            this.pasteToolStripButton1,
            this.attachToolStripSeparator,
            this.ToolStripattach,
            this.toolStripSeparator3,
            this.toolStripButtonLowImportance,
            this.toolStripButtonHighImportance});
            this.toolStrip.Location = new System.Drawing.Point(0, 24);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(672, 25);
            this.toolStrip.Stretch = true;
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "Cut";
            // 
            // sendToolStripButton
            // 
            this.sendToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("sendToolStripButton.Image")));
            this.sendToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sendToolStripButton.Name = "sendToolStripButton";
            this.sendToolStripButton.Size = new System.Drawing.Size(51, 22);
            this.sendToolStripButton.Text = "Send";
            this.sendToolStripButton.Click += new System.EventHandler(this.fileSend_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveToolStripButton.Text = "&Save";
            this.saveToolStripButton.Click += new System.EventHandler(this.fileSave_Click);
            // 
            // printToolStripButton
            // 
            this.printToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.printToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("printToolStripButton.Image")));
            this.printToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.printToolStripButton.Name = "printToolStripButton";
            this.printToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.printToolStripButton.Text = "&Print";
            this.printToolStripButton.Click += new System.EventHandler(this.printToolStripButton_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // cutToolStripButton1
            // 
            this.cutToolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cutToolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("cutToolStripButton1.Image")));
            this.cutToolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cutToolStripButton1.Name = "cutToolStripButton1";
            this.cutToolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.cutToolStripButton1.Text = "C&ut";
            this.cutToolStripButton1.Click += new System.EventHandler(this.OnEditCut);
            // 
            // copyToolStripButton1
            // 
            this.copyToolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyToolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripButton1.Image")));
            this.copyToolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripButton1.Name = "copyToolStripButton1";
            this.copyToolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.copyToolStripButton1.Text = "&Copy";
            this.copyToolStripButton1.Click += new System.EventHandler(this.OnEditCopy);
            // 
            // pasteToolStripButton1
            // 
            this.pasteToolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pasteToolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("pasteToolStripButton1.Image")));
            this.pasteToolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pasteToolStripButton1.Name = "pasteToolStripButton1";
            this.pasteToolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.pasteToolStripButton1.Text = "&Paste";
            this.pasteToolStripButton1.Click += new System.EventHandler(this.OnEditPaste);
            // 
            // attachToolStripSeparator
            // 
            this.attachToolStripSeparator.Name = "attachToolStripSeparator";
            this.attachToolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // ToolStripattach
            // 
            this.ToolStripattach.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripattach.Image")));
            this.ToolStripattach.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ToolStripattach.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripattach.Name = "ToolStripattach";
            this.ToolStripattach.Size = new System.Drawing.Size(59, 22);
            this.ToolStripattach.Text = "Attach";
            this.ToolStripattach.Click += new System.EventHandler(this.OnInsertAttachment);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonLowImportance
            // 
            this.toolStripButtonLowImportance.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLowImportance.Image")));
            this.toolStripButtonLowImportance.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonLowImportance.ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButtonLowImportance.Name = "toolStripButtonLowImportance";
            this.toolStripButtonLowImportance.Size = new System.Drawing.Size(41, 22);
            this.toolStripButtonLowImportance.Text = "Low";
            this.toolStripButtonLowImportance.ToolTipText = "Low importance";
            this.toolStripButtonLowImportance.Click += new System.EventHandler(this.toolStripButtonLowImportance_Click);
            // 
            // toolStripButtonHighImportance
            // 
            this.toolStripButtonHighImportance.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonHighImportance.Image")));
            this.toolStripButtonHighImportance.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonHighImportance.ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButtonHighImportance.Name = "toolStripButtonHighImportance";
            this.toolStripButtonHighImportance.Size = new System.Drawing.Size(43, 22);
            this.toolStripButtonHighImportance.Text = "High";
            this.toolStripButtonHighImportance.ToolTipText = "High importance";
            this.toolStripButtonHighImportance.Click += new System.EventHandler(this.toolStripButtonHighImportance_Click);
            // 
            // ComposeMessageDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(672, 502);
            this.Controls.Add(this.bottomRaftingContainer);
            this.Controls.Add(this.toolStripContainer1);
            this.Controls.Add(this.leftRaftingContainer);
            this.Controls.Add(this.rightRaftingContainer);
            this.Controls.Add(this.topRaftingContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ComposeMessageDialog";
            this.Text = "Compose Mail";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
            this.attachmentContextStrip.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.PerformLayout();
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Handles data dropped on the editor. Files in a drop list are either sent to the image
        /// dialog or attached; other data formats insert nothing here.
        /// </summary>
        private void OnHtmlDragDrop(object sender, DragEventArgs e)
        {
            // The drop data is read as a DataObject to use its ContainsImage and
            // ContainsFileDropList helpers.
            DataObject data = e.Data as DataObject;

            if (data.ContainsImage())
            {
                MessageBox.Show("dropped image!");
            }

            if (data.ContainsFileDropList())
            {
                // The drop list holds full paths of the dropped files.
                var list = data.GetFileDropList();
                // Files are handled in the order the drop list gives them.
                foreach (var s in list)
                {
                    var extension = Path.GetExtension(s);
                    // An image file goes to the image dialog only when it is the only file
                    // dropped. In a multi-file drop every file is attached. The extension match is
                    // case-sensitive, so ".JPG" is attached.
                    if (Array.IndexOf(_imageExtension, extension) >= 0 && list.Count == 1)
                    {
                        // The image dialog opens with this file preloaded, and its OK inserts the
                        // image into the body instead of attaching the file.
                        AddImage(s, false);
                    }
                    else
                    {
                        // Reads the whole file into a MimeEntry and lists it in the attachment
                        // panel.
                        AddAttachment(MimeEntry.FromFile(s));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the drag cursor effect while data is over the editor, so that a drop is offered for
        /// the formats OnHtmlDragDrop looks at.
        /// </summary>
        void OnHtmlDragOver(object sender, DragEventArgs e)
        {
            // The same DataObject helpers as in the drop handler decide the effect.
            DataObject data = e.Data as DataObject;
            if (data.ContainsImage())
            {
                e.Effect = DragDropEffects.Copy;
            }

            // The Copy effect is offered for bitmaps or file lists. Any other data leaves the
            // effect unchanged.
            if (data.ContainsFileDropList())
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Reached from the designer's single-item "Compress (zip)" entry and the Tools menu's
        /// "Compress All Attachments" item. Both zip every attachment in the panel into one
        /// archive.
        /// </summary>
        void OnCompressAttachment(object sender, EventArgs e)
        {
            CompressAllAttachment();
        }

        /// <summary>
        /// Enables the sender menu item when the clipboard holds text or a bitmap, the two formats
        /// OnAddClipboardAsAttachment can turn into a file.
        /// </summary>
        void OnUpdateAddClipboardAsAttachment(object sender, EventArgs e)
        {
            MenuItemEx item = sender as MenuItemEx;
            // Text is checked before bitmap, the same order OnAddClipboardAsAttachment uses when
            // it picks what to attach.
            if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
            {
                item.Enabled = true;
            }
            else if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap))
            {
                item.Enabled = true;
            }
            else
            {
                item.Enabled = false;
            }
        }

        /// <summary>
        /// Adds one regular attachment: it goes into the field list, gets its own AttachmentItem
        /// with a context menu, and the panel becomes visible.
        /// </summary>
        public void AddAttachment(MimeEntry m)
        {
            // The list and the panel are kept in step; RemoveAttachment undoes both of these
            // additions.
            _attachments.Add(m);
               

            AttachmentItem attachment = new AttachmentItem();
            // The panel item wraps the MimeEntry. Uploading and compressing later read the bytes
            // back through item.Attachment.
            attachment.Attachment = m;

            // Each attachment gets its own context menu, and the delegates capture that item and
            // its MimeEntry.
            ContextMenuStrip contextmenu = new ContextMenuStrip();
            ToolStripMenuItem removeAttachmentMenuItem = new ToolStripMenuItem("Remove");
            contextmenu.Items.Add(removeAttachmentMenuItem);
            // Removing drops the entry from the list and the item from the panel.
            removeAttachmentMenuItem.Click += delegate(object s, EventArgs e) { RemoveAttachment(attachment); };

            ToolStripMenuItem compressAttachmentMenuItem = new ToolStripMenuItem("Compress (Zip)");
            contextmenu.Items.Add(compressAttachmentMenuItem);
            // Zips only this attachment into a temp file and replaces it with the archive.
            compressAttachmentMenuItem.Click += delegate(object s, EventArgs e) { CompressAttachment(attachment); };

            ToolStripMenuItem uploadAttachment = new ToolStripMenuItem("Upload Attachment");
            contextmenu.Items.Add(uploadAttachment);
               
            // Fills the upload submenu now, from the FTP servers configured at this moment.
            BuildUploadAttachmentMenu(attachment, uploadAttachment);
            contextmenu.Items.Add(new ToolStripSeparator());

            // Labelled like the entry above, but this one compresses every attachment in the panel
            // into one archive.
            ToolStripMenuItem compressAllZip = new ToolStripMenuItem("Compress (Zip)");
            contextmenu.Items.Add(compressAllZip);
            compressAllZip.Click += delegate(object s, EventArgs e) { CompressAllAttachment(); };

            // Each item gets its own context menu, separate from the designer's
            // attachmentContextStrip.
            attachment.ContextMenuStrip = contextmenu;
            // Double-click opens the attachment's content through the text editor's attachment
            // opener, using the MimeEntry captured here.
            attachment.DoubleClick += delegate(object s, EventArgs e) { global::MyOE.Data.Messages.Controls.TextEditor.OpenAttachment(m); };
                
            attachmentLayoutPanel.Controls.Add(attachment);
            // The first attachment turns on the panel's border and shows it; RemoveAttachment
            // hides the panel again when it empties.
            attachmentLayoutPanel.BorderStyle = BorderStyle.FixedSingle;
            attachmentLayoutPanel.Visible = true;
        }

        /// <summary>
        /// Fills an attachment's upload submenu with one entry per FTP server plus a configure
        /// entry. Picking a server starts a background upload of that attachment.
        /// </summary>
        private void BuildUploadAttachmentMenu(AttachmentItem item, ToolStripMenuItem upload)
        {
            // Only FTP servers are offered. With none configured, the submenu holds just the
            // configure entry. The menu is built once, so servers added later do not appear on
            // existing attachments.
            ArrayList list = global::GlobalRepositories.Servers.FindAllChildMatchingValue("servertype", "ftp");
            // The configure entry is shared: it is the whole submenu with no servers and the last
            // entry otherwise.
            ToolStripMenuItem configure = new ToolStripMenuItem("Configure FTP servers...");
            // Opens the server configuration dialog owned by this window. The submenu is not
            // rebuilt after it closes.
            configure.Click += delegate(object s, EventArgs e) { Adapter.ServerAdapter.ConfigureServerDialog(this); };

            if (list.Count == 0)
            {
                upload.DropDownItems.Add(configure);
                return;
            }
            else
            {
                foreach (var i in list)
                {
                   
                    // The entry text is the server item's caption.
                    ToolStripMenuItem svr = new ToolStripMenuItem((i as MyOE.UI.Controls.Item).Caption);
                    // theserver is declared inside the loop, so each click handler captures its
                    // own server.
                    ServerItem theserver = i as ServerItem;
                    svr.Click += delegate(object sender, EventArgs e)
                    {
                        UploadAttachment(item, theserver);
                    };
                    upload.DropDownItems.Add(svr);
                }

                // A separator keeps the configure entry apart from the server list.
                upload.DropDownItems.Add(new ToolStripSeparator());
                upload.DropDownItems.Add(configure);
            }
        }

        /// <summary>
        /// Takes an attachment out of both the field list and the panel, so it is no longer sent as
        /// a MIME part.
        /// </summary>
        void RemoveAttachment(AttachmentItem item)
        {
            // List.Remove returns false when the entry is not present, so calling this for an item
            // already removed leaves the list unchanged.
            _attachments.Remove(item.Attachment);
            attachmentLayoutPanel.Controls.Remove(item);
            // The panel is hidden once its last attachment is gone.
            if (attachmentLayoutPanel.Controls.Count==0)
            {
                attachmentLayoutPanel.Visible = false;
            }
        }
 
         /// <summary>
         /// The upload itself, run on a thread-pool thread. It connects, changes to the remote
         /// folder, picks a name not yet on the server, uploads the bytes and then swaps the
         /// attachment for a link in the body.
         /// </summary>
         void UploadAttachment(AttachmentItem item, ServerItem svr, IProgressNotification notification)
        {
            // Any failure is caught below, and the finally block lowers the upload count whatever
            // happens.
            try
            {
                // The FTP connection is disposed when the upload ends, on success or failure.
                using (var conn = new MyOE.Net.FTP.FTPConnection())
                {
                    // This counter is read by OnClosing, which refuses to close the window while
                    // it is above zero. The finally block decrements it.
                    _uploadInProgress++;

                    // A null notification turns all status and progress reporting off; the rest of
                    // the upload runs the same way.
                    if (notification != null)
                    {
                        // Setting a bound also makes this form's progress bar visible.
                        notification.Minimum = 0;
                        notification.StatusText = "Connecting to " + svr.ServerDNS;
                    }
                    // The connection takes its settings from the server item before Connect is
                    // called.
                    conn.FromServerParameter(svr);
                    conn.Connect();
                    if (notification != null)
                    {
                        notification.StatusText = "Connected to " + svr.ServerDNS;
                    }
                    // With no remote path the files go to the folder the login lands in.
                    if (!String.IsNullOrEmpty(svr.RemotePath))
                    {
                        conn.ChDir(svr.RemotePath);
                    }

                    // The remote listing is taken once; the clash check below compares names
                    // against this snapshot only.
                    string[] files = conn.GetFileList("*");
                    if (notification != null)
                    {
                        notification.StatusText = "Detect attachment name for " + Path.GetFileName(item.FileName);
                    }
                    // Counts attempts; the first clash produces the suffix " (1)".
                    int count = 0;
                    // The original name is kept so every new candidate is built from it.
                    string prevname = item.FileName;
                    // Each clash tries the next numbered name built from the unchanged original
                    // name, so suffixes never stack. Example: if "report.pdf" and "report (1).pdf"
                    // are both on the server, the upload goes out as "report (2).pdf". Matching is
                    // exact and case-sensitive against the listing.
                    while (Array.IndexOf(files, item.FileName) >= 0)
                    {
                        count++;
                        // item.FileName is changed in place, so the panel item, the uploaded file
                        // and the link text later all use the new name.
                        item.FileName = Path.GetFileNameWithoutExtension(prevname) + " (" + count + ")" + Path.GetExtension(prevname);
                    }
                    if (notification != null)
                    {
                        notification.StatusText = "Uploading " + Path.GetFileName(item.FileName);
                    }
                    // Sends the in-memory bytes under the chosen remote name and reports progress
                    // to the notification.
                    conn.UploadByte(item.Attachment.Attachment, item.FileName, false, notification);

                    // Runs only after a successful upload. It marshals itself to the UI thread.
                    ReplaceAttachmentWithUrl(item, svr);
                }
            }
            catch (Exception e)
            {
                // Any failure in connecting, listing or uploading ends here. No link is inserted
                // and the attachment stays in the panel.
                MessageBox.Show("Error uploading attachment: " + e.Message);
            }
            finally
            {
                // Clears this form's progress bar and status text through the notification.
                if (notification!=null)
                {
                    notification.TaskTerminated();
                    notification.Remove();
                }
                // Lowered on every path, so OnClosing lets the window close once all uploads have
                // finished or failed.
                _uploadInProgress--;

            }
        }

          /// <summary>
          /// Replaces an uploaded attachment with an HTML link in the body, adding it to the single
          /// attached-files box that is created on first use.
          /// </summary>
          void ReplaceAttachmentWithUrl(AttachmentItem item, ServerItem svr)
        {
            // Called from the upload worker thread, so the call is re-entered on the UI thread
            // before it touches controls or the editor DOM.
            if (InvokeRequired)
            {
                MethodInvoker action = delegate
                {
                    ReplaceAttachmentWithUrl(item, svr);
                };

                // Invoke blocks the upload thread until the UI thread has finished the call.
                Invoke(action);
                return;
            }

            // If the attachment was removed or compressed while uploading, it is no longer in the
            // panel and no link is inserted.
            if (attachmentLayoutPanel.Controls.Contains(item))
            {
                // The attachment leaves the list and the panel, so the message carries only the
                // link and not the file.
                RemoveAttachment(item);
                // Uses the possibly renamed file name. Example: "report (2).pdf" on the server is
                // also the name in the link.
                string fileUrl = svr.GetPublicUrl(item.FileName);
                // Example result: <a href="URL">report.pdf</a>, where URL is the server's public
                // address for that file name.
                string linkString = "<a href=\"" + fileUrl + "\">" + item.FileName + "</a>";

                // OnEditorReady has renamed any box that came in with the loaded message, so this
                // finds only a box created during this compose.
                var linkElement = Content.Editor.GetElementById("attachlink");

                // The first upload prepends a single "attachlink" box to the body, and later
                // uploads append a line to that same box. OnEditorReady renames boxes that came in
                // with a loaded message, so each compose gets its own box.
                if (linkElement == null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<div id=\"attachlink\" style=\"font-family: 'Segoe UI'; float:right; right: 3px; top: 3px; display:block; border: solid 1px rgb(140,140,140); background-color: rgb(220,220,220); padding: 5px;\">");
                    sb.Append("Attached files:<br/>");
                    sb.Append(linkString);
                    sb.Append("</div>");
                    // The box is put ahead of all existing content by rewriting the body's HTML as
                    // one string.
                    var doc = Content.Editor.GetBody();
                    doc.innerHTML = sb.ToString() + doc.innerHTML;
                }
                else
                {
                    // Each later upload adds a line break and its link to the end of the same box.
                    linkElement.innerHTML = linkElement.innerHTML + "<br/>" + linkString;
                }               
            }
        }

        /// <summary>
        /// Entry point for uploads from the attachment menus and from AddImage. It returns at once,
        /// while the work runs in the three-argument overload.
        /// </summary>
        void UploadAttachment(AttachmentItem item, ServerItem svr)
        {
            try
            {
                // This form serves as the progress notification for the upload.
                IProgressNotification buble = this as IProgressNotification;
                // Status text is set on the UI thread before the work moves to the background.
                buble.StatusText = "Uploading " + item.FileName;

                // The captured item and server are the ones used once the delegate runs on the
                // pool thread.
                var invokeLater = new MethodInvoker(delegate
                                                        { UploadAttachment(item, svr, buble); });
                // BeginInvoke on a delegate runs the upload on a thread-pool thread. That is why
                // the progress setters and ReplaceAttachmentWithUrl marshal back to the UI thread
                // with Invoke.
                invokeLater.BeginInvoke(null, null);
           
            }
            catch (Exception ex)
            {
                // Catches only failures while starting the upload; failures during the transfer
                // are shown by the three-argument overload.
                MessageBox.Show(ex.Message);
            }
        }

      /// <summary>
      /// Replaces one attachment with a zip archive that holds only it.
      /// </summary>
      void CompressAttachment(AttachmentItem item)
        {
            // The zip is named after the attachment in the temp folder. Example: "photo.jpg"
            // becomes "photo.zip", and File.Create overwrites an existing file of that name.
            string zippedfilename = Path.GetTempPath() + "\\" + Path.GetFileNameWithoutExtension(item.FileName) + ".zip";
            // The single item is wrapped in a list so the shared multi-item routine can be used.
            List<AttachmentItem> items = new List<AttachmentItem>();
            items.Add(item);
            // The original attachment is removed and the archive added in its place.
            CompressAttachments(zippedfilename, items);
        }

        /// <summary>
        /// Writes the given attachments into one zip file, removes them from the message and
        /// attaches the archive instead.
        /// </summary>
        void CompressAttachments(string zippedfilename, List<AttachmentItem> items)
        {
            // File.Create overwrites any existing file at this path, and the stream is closed when
            // this block ends.
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zippedfilename)))
            {
                // Level 9 is the strongest SharpZipLib compression level.
                zipStream.SetLevel(9);

                // Each source is removed from the panel and the list before its bytes are written.
                // The finished archive then returns as one attachment whose entry names are bare
                // file names.
                foreach (var item in items)
                {
                    RemoveAttachment(item);
                    // Only the file name is stored, so the archive has no folder paths.
                    ZipEntry entry = new ZipEntry(Path.GetFileName(item.FileName));
                    // Every entry is stamped with the current time, not the source file's own
                    // date.
                    entry.DateTime = DateTime.Now;
                    zipStream.PutNextEntry(entry);
                    // Writes the attachment's in-memory bytes, so the original file on disk is not
                    // needed.
                    zipStream.Write(item.Attachment.Attachment, 0, item.Attachment.Attachment.Length);
                }

                // Finish writes the zip's closing directory before the using block closes the
                // file.
                zipStream.Finish();
            }

            // The archive is read only after the using block, when the file is complete and
            // closed. Without that order the attachment would hold a truncated zip.
            AddAttachment(MimeEntry.FromFile(zippedfilename));
        }

         /// <summary>
         /// Zips every attachment in the panel into one archive named "attachment.zip". With an
         /// empty panel the archive has no entries and is still attached.
         /// </summary>
         void CompressAllAttachment()
        {
            // Each control in the panel is treated as an AttachmentItem.
            List<AttachmentItem> items = new List<AttachmentItem>();

            // Store all the item before
            foreach (AttachmentItem item in attachmentLayoutPanel.Controls)
            {
                // The items are copied first because CompressAttachments removes each one from the
                // panel's control collection, which cannot be changed while a foreach walks it.
                items.Add(item);
            }

            // This relative name resolves against the process working directory.
            CompressAttachments("attachment.zip", items);
        }



        /// <summary>
        /// Turns clipboard text or a clipboard bitmap into a file and attaches it. When both are
        /// present, text wins.
        /// </summary>
        void OnAddClipboardAsAttachment(object sender, EventArgs e)
        {

            // The text branch is tried first, so a clipboard holding both text and an image
            // attaches the text.
            if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
            {
                // The clipboard text is read as a string.
                var text = Clipboard.GetDataObject().GetData(DataFormats.Text) as string;

                // A fixed temp file name is reused on every call. The file is deleted right after
                // the entry is created from it.
                string tempfilename = Path.GetTempPath() + "clipboard.txt";
                // The file is written with StreamWriter's default UTF-8 encoding.
                StreamWriter f = new StreamWriter(tempfilename);
                f.Write(text);
                f.Close();

                // The entry is created from the file before the file is deleted, so its content
                // has already been read.
                MimeEntry m = MimeEntry.FromFile(tempfilename);
                AddAttachment(m);

                // The temp file is deleted once its content sits in the attachment.
                if (File.Exists(tempfilename))
                {
                    File.Delete(tempfilename);
                }

            }
            else if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap))
            {
                // The bitmap is taken from the clipboard and saved below under a fixed name.
                Bitmap image = Clipboard.GetDataObject().GetData(DataFormats.Bitmap) as Bitmap;

                // Every call writes to this same path, overwriting the previous file.
                string tempfilename = Path.GetTempPath() + "\\clipboard.jpg";
                // Clipboard bitmaps are always attached as JPEG.
                image.Save(tempfilename, ImageFormat.Jpeg);
                // The bitmap is released after it is saved and before the file is read back.
                image.Dispose();

                // The attachment takes the JPEG bytes just written.
                MimeEntry m = MimeEntry.FromFile(tempfilename);
                AddAttachment(m);

                // The temp image is deleted after the attachment has been created from it.
                if (File.Exists(tempfilename))
                {
                    File.Delete(tempfilename);
                }
            }
        }

        /// <summary>
        /// Enables the sender menu item only while at least one regular attachment is listed.
        /// </summary>
        void OnUpdateCompressAttachment(object sender, EventArgs e)
        {
            MenuItemEx item = sender as MenuItemEx;
            item.Enabled = _attachments.Count > 0;
        }

        /// <summary>
        /// Queues the message as pending without the recipient and subject checks of Send. On
        /// success the window stays hidden but is not closed.
        /// </summary>
        void fileSendLater_Click(object sender, EventArgs e)
        {
            try
            {
                // AddMessageToOutbox shows the window again before any error reaches this catch.
                AddMessageToOutbox();
            }
            catch
            {
                // Any failure is reduced to this fixed message; the error details are not shown.
                MessageBox.Show("Error while sending!");
            }

        }

        /// <summary>
        /// Fixed at HtmlOnly for this window.
        /// </summary>
        private ItemContentFormat ContentFormat
        {
            get
            {
                return ItemContentFormat.HtmlOnly;
            }
        }

        /// <summary>
        /// Builds the complete message source from the current fields and editor content. Each call
        /// is independent, so a draft save and a send produce separate sources with different IDs.
        /// </summary>
        public string GenerateMessage()
        {
            // The writer gathers headers and MIME parts, and FullMessage returns the assembled
            // source.
            MessageWriter writer = new MessageWriter();
            // From is the current identity's mail address, so an identity must have been set
            // before this runs.
            writer.From = new MailAddress(CurrentPosterIdentity.MailAddress);
            writer.Content = "";
            // Recipient lists are passed as the fields' MailAddress arrays.
            writer.To = toField.SelectedContact;
            writer.CC = ccField.SelectedContact;
            writer.BCC = bccField.SelectedContact;
            // The subject is taken as typed, without trimming.
            writer.Subject = subjectField.Text;
            // A new GUID is produced on every call, so each draft save and the final send carry a
            // different MessageID.
            writer.MessageID = Guid.NewGuid().ToString();
            // Replies go to the same address the message is sent from.
            writer.ReplyTo = writer.From;

            // Low is assigned first and can be overridden by High below.
            if (toolStripButtonLowImportance.Checked)
            {
                writer.Importance = MessageImportance.Low;
            }

            // If both buttons were checked, High would win because it is assigned last. The button
            // handlers keep them exclusive, and with neither checked this method sets no
            // importance.
            if (toolStripButtonHighImportance.Checked)
            {
                writer.Importance = MessageImportance.High;
            }

            // Collects one MIME part for each local image file found in the body.
            List<MimeEntry> inlineImages = new List<MimeEntry>();

            // The same lenient parser settings as in the constructor.
            HtmlDomainTreeParser parser = new HtmlDomainTreeParser();
            parser.IgnoreUnbalancedClosing = true;
            parser.IgnoreErrors = true;

            // Parses the editor's current HTML, so unsaved edits are included.
            HtmlDocument doc = parser.Parse(Content.GetDocumentSource());

            HtmlNodeCollection nodes = new HtmlNodeCollection();
            // All img elements, however deeply nested.
            GetImageNodes(doc.Nodes, ref nodes);

            // The counter is incremented before use, so the first inline image gets cid 10001.
            // Only file URIs become inline parts. A src that Uri cannot parse throws and is left
            // untouched by the empty catch.
            var cid = 10000;
            // Each image is handled on its own, so one bad src does not stop the others.
            foreach (HtmlElement n in nodes)
            {
                // The raw src value, such as a file URI left by the constructor or an http
                // address.
                var imageName = n.Attributes["src"].Value;
                try
                {
                    var u = new Uri(imageName);
                    imageName = u.LocalPath;
                    // Only local files become inline parts; web images stay as links.
                    if (u.IsFile)
                    {
                        cid++;
                        // Reads the image file into a part tagged with this cid number.
                        var i = MimeEntry.InlineImage(imageName, cid);
                        inlineImages.Add(i);
                        // Example: with images file, http, file, the two files become "cid:10001"
                        // and "cid:10002" and the http source is unchanged.
                        n.Attributes["src"].Value = "cid:" + cid;
                    }
                }
                catch (Exception)
                {

                }
            }

          
            // The HTML part is serialized after the src rewrite, so it refers to the cid parts.
            MimeEntry htmlPart = MimeEntry.HtmlPart(doc.HTML);

            // The plain-text alternative is derived from the same rewritten HTML.
            MimeEntry plainTextpart = MimeEntry.TextPart(MyOE.Utils.Util.ConvertHtmlToText(doc.HTML));

            // The two alternatives hold the same content in text and HTML form.
            MimeEntry multiAlternative = MimeEntry.MultipartAlternative();
            // Text alternative always goes first
            multiAlternative.MimeEntries.Add(plainTextpart);
            // HTML follows the text part inside the alternative.
            multiAlternative.MimeEntries.Add(htmlPart);


            // multipart/related wraps the text/HTML alternative together with the inline images so
            // the HTML can refer to them by cid. Regular attachments sit beside it at the top
            // level.
            MimeEntry multipartrelated = MimeEntry.MultipartRelated();
            // The alternative comes first inside multipart/related, followed by the inline images.
            multipartrelated.MimeEntries.Add(multiAlternative);
            multipartrelated.MimeEntries.AddRange(inlineImages);

            // Top-level parts: first the related group, then each regular attachment.
            List<MimeEntry> multipart = new List<MimeEntry>();
            multipart.Add(multipartrelated);
            // Attachments are added in the order they were added to the list.
            multipart.AddRange(_attachments);
            writer.Attachments = multipart;
            // The source is returned as one string; AddMessage rebuilds the stored item from it.
            return writer.FullMessage;
        }

        /// <summary>
        /// A depth-first walk that collects img elements at any nesting level. The tag name is
        /// compared case-insensitively.
        /// </summary>
        void GetImageNodes(HtmlNodeCollection nodes, ref HtmlNodeCollection imageNodes)
        {
            // Nodes that are not elements, such as text, are skipped.
            foreach (HtmlNode node in nodes)
            {
                HtmlElement elem = node as HtmlElement;

                if (elem!=null)
                {
                    // Example: "IMG" and "Img" both match after ToLower.
                    if (elem.Name.ToLower() == "img")
                    {
                        imageNodes.Add(elem);
                    }

                    if (elem.Nodes.Count > 0)
                    {
                        // An img element is searched too, in case it has child nodes.
                        GetImageNodes(elem.Nodes, ref imageNodes);
                    }
                }
            }
        }


        /// <summary>
        /// The identity whose address becomes From and which PrepareSend receives.
        /// </summary>
        public PosterIdentityItem CurrentPosterIdentity
        {
            get { return _poster; }
            // Null is ignored, so the property keeps the last real identity.
            set
            {
                if (value != null)
                    _poster = value;
            }
        }

        /// <summary>
        /// Set-only property that writes the message size in Kb to the status strip.
        /// </summary>
        public int MessageSizeStatus
        {
            set 
            {
                // Re-enters on the UI thread when set from another thread.
                if (InvokeRequired)
                {
                    MethodInvoker action = delegate
                                               {
                                                   MessageSizeStatus = value;
                                               };

                    Invoke(action);
                    return;
                }

                // This uses integer division on the character count. Example: 5000 characters
                // gives 5000 / 1024 = 4, so the label shows "Message size: 4 Kb".
                toolStripStatusMessageSize.Text = "Message size: " + value /1024 + " Kb";
            }
        }

        /// <summary>
        /// Stores the current content as a draft or as pending. Each call regenerates the source,
        /// so Save, autosave and Send all store what the editor shows at that moment.
        /// </summary>
        private void AddMessage(ItemMessageState state)
        {
            // The reply repository is disposed once the store is finished.
            using (ReplyRepository replyQueue = new ReplyRepository(""))
            {
                // Generated fresh on every call, with a new message ID.
                string message = GenerateMessage();
                // The same item is rebuilt from the new source instead of a new item being
                // created.
                CurrentMessage.RecreateMailMessageFromSource(message);
                // BCC is copied onto the item after the rebuild.
                CurrentMessage.BCC = bccField.SelectedContact;
                // Shows the source length in Kb, counting characters rather than encoded bytes.
                MessageSizeStatus = message.Length;

                // Sending preparation is given the identity chosen in From.
                CurrentMessage.PrepareSend(CurrentPosterIdentity);

                // Draft or Pending, depending on the caller.
                CurrentMessage.MessageState = state;

                // An ID of "-1" marks a message not yet stored. It is added to the reply
                // repository and counted in its folder, while a stored message is fully committed
                // to its owner instead.
                if (CurrentMessage.ID == "-1")
                {
                    // With this flag set, OnClosing still offers the keep-or-discard prompt for a
                    // message this dialog created, whatever ID it has after being stored.
                    _messageIsNew = true;
                    // The chained assignment sets folder, category and isspam all to "0".
                    CurrentMessage.Properties["folder"] = CurrentMessage.Properties["category"] = CurrentMessage.Properties["isspam"] = "0";
                    // The repository stores the item, which is how a new message first gets saved.
                    replyQueue.Add(CurrentMessage);
                    // The folder's item count is raised for the newly stored message.
                    global::GlobalRepositories.Folders.AddItemToFolderCount(CurrentMessage,true);
                }
                else
                {
                    (CurrentMessage.Owner as MessageRepository).FullCommit(CurrentMessage);
                }

                // Links the reply and the message it answers in both directions.
                if (CurrentMessage.OriginalMessage != null)
                {
                    // Recorded on every save, so the original lists the reply under the reply's
                    // current ID.
                    CurrentMessage.OriginalMessage.AddReply(CurrentMessage.ID);
                    CurrentMessage.AddReply(CurrentMessage.OriginalMessage.ID);
                    // Only the original message is committed here; the reply was stored just
                    // above.
                    CurrentMessage.OriginalMessage.Commit();
                }
            }
        }

        /// <summary>
        /// Stores the message as a draft; used by Save, autosave and closing.
        /// </summary>
        private void AddMessageToDraft()
        {
            AddMessage(ItemMessageState.Draft);
        }

        /// <summary>
        /// Stores the message as pending. Callers handle the window afterwards: Send closes it,
        /// while Send Later leaves it hidden.
        /// </summary>
        private void AddMessageToOutbox()
        {
            // The window is hidden before the message is generated and queued, and shown again if
            // that fails.
            Hide();
            // On failure the window is shown again before the error is passed on.
            try
            {
                AddMessage(ItemMessageState.Pending);
            }
            catch
            {
                // Brings back the window hidden above so the user can retry.
                Show();
                // Rethrowing lets the caller show its error message.
                throw;
            }
        }

        /// <summary>
        /// Validates, queues and closes. Example: no To, one CC and no BCC gives 0 + 1 + 0 = 1
        /// recipient, so the check passes.
        /// </summary>
        private void fileSend_Click(object sender, System.EventArgs e)
        {
            try
            {
                // At least one recipient is needed across To, CC and BCC together. An empty or
                // whitespace-only subject only asks for confirmation.
                bool fromset = toField.SelectedContact.Length + ccField.SelectedContact.Length + bccField.SelectedContact.Length > 0;

                // The message box returns before anything is stored.
                if (!fromset)
                {
                    MessageBox.Show("You must specify at least one recipient", "No recipient", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Trim makes a subject of only spaces count as empty.
                if (subjectField.Text.Trim() == "")
                {
                    if (MessageBox.Show("Are you sure you want to send this mail with an empty subject?", "Empty subject", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                        DialogResult.No)
                    {
                        return;
                    }
                }

                // A failure here jumps to the catch, so the window is neither marked OK nor
                // closed.
                AddMessageToOutbox();
                // DialogResult is set to OK before Close, so OnClosing returns early without the
                // draft prompt.
                DialogResult = DialogResult.OK;
                // Closing raises OnClosing, which sees DialogResult OK and skips the draft prompt.
                Close();

                // The outbox is registered after the window has closed.
                MyOE.UI.Progress.ProgressManager.AddOutbox();
            }
            catch
            {
                // The window stays open after this error because Close was not reached.
                MessageBox.Show("Error while sending!");
            }


        }

        /// <summary>
        /// Selects the whole body in the editor.
        /// </summary>
        private void selectAll_Click(object sender, System.EventArgs e)
        {
            Content.SelectAll();
        }

        /// <summary>
        /// Saves a draft and leaves the window open.
        /// </summary>
        private void fileSave_Click(object sender, System.EventArgs e)
        {
            AddMessageToDraft();
        }

        private void fileSaveAs_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show("Todo!!!");
        }

        /// <summary>
        /// Undo, redo and clipboard commands from menus and toolbar all go straight to the editor.
        /// </summary>
        protected void OnEditUndo(object sender, EventArgs e)
        {
            Content.Undo();
        }

        protected void OnEditRedo(object sender, EventArgs e)
        {
            Content.Redo();
        }

        protected void OnEditCut(object sender, EventArgs e)
        {
            Content.Cut();
        }

        protected void OnEditCopy(object sender, EventArgs e)
        {
            Content.Copy();
        }

        protected void OnEditPaste(object sender, EventArgs e)
        {
            Content.Paste();
        }


        /// <summary>
        /// Attaches one or more files chosen in an open-file dialog.
        /// </summary>
        void OnInsertAttachment(object sender, EventArgs e)
        {
            // Opens with all files shown and several selectable at once.
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = "All files (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.DereferenceLinks = true;
            // Several files can be attached in one pass.
            dialog.Multiselect = true;
            // RestoreDirectory puts the working directory back after the dialog, so relative
            // paths, such as the "attachment.zip" written by CompressAllAttachment, keep resolving
            // where they did before.
            dialog.RestoreDirectory = true;
            // Cancel attaches nothing.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Each selected file is read whole and attached in the order the dialog returns
                // them.
                foreach (var file in dialog.FileNames)
                {
                    AddAttachment(MimeEntry.FromFile(file));
                }
            }
        }

        /// <summary>
        /// Shows or hides the field tagged on the clicked item and saves the choice.
        /// </summary>
        void OnShowFieldMenuClick(object sender, EventArgs e)
        {
            // The sender is one of the items UpdateFieldMenu created.
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // UpdateFieldMenu stores the field itself in Tag.
            Field field = item.Tag as Field;
            // The visibility flips on every click.
            field.ShowField = !field.ShowField;
            // Visibility is stored per caption as "1" or "0" and read back by UpdateFieldMenu.
            Global.Parameter["showfieldcompose." + field.Caption] = field.ShowField ? "1" : "0";
        }

        private void OnShowFieldMenuUpdate(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // Check marks are refreshed from each field's current visibility every time the menu
            // opens.
            foreach (ToolStripMenuItem menu in item.DropDownItems)
            {
                // Each submenu entry carries its field in Tag.
                Field field = menu.Tag as Field;
                menu.Checked = field.ShowField;
            }
        }

        /// <summary>
        /// Hashtable.Add throws on a duplicate key, so this must run once per dialog. Only the
        /// message constructor calls it. Both entries trigger Send.
        /// </summary>
        public void InitAcceleratorMap()
        {
            // Control+S is bound to Send here, not to Save.
            _acceleratorMap.Add(Keys.Control | Keys.S, new EventHandler(this.fileSend_Click));
            _acceleratorMap.Add(Keys.Control | Keys.LButton  | Keys.MButton | Keys.Back, new EventHandler(this.fileSend_Click));
        }

        /// <summary>
        /// KeyPreview lets the form see keys before the editor does. Lookup uses the full KeyData
        /// including modifiers, and a missing key yields null. A match is consumed and never
        /// reaches base.OnKeyDown, and EventHandler entries receive null EventArgs.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            MethodInvoker methodCaller = _acceleratorMap[e.KeyData] as MethodInvoker;
            if (methodCaller != null)
            {
                // A MethodInvoker entry is called with no arguments.
                methodCaller();

                return;
            }

            EventHandler handler = _acceleratorMap[e.KeyData] as EventHandler;
            if (handler != null)
            {
                // Handlers are called with this form as sender.
                handler(this, null);

                return;
            }

            // Only unmapped keys reach the base handler and the rest of the form.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Application idle handler that performs the draft autosave. It runs on the UI thread
        /// between messages.
        /// </summary>
        void OnApplicationIdle(object sender, EventArgs e)
        {
            // Autosave runs at most once per 2000 ms, and only while the window is visible and the
            // editor is dirty. Dirty is cleared before the save starts, so edits made during the
            // save trigger the next one.
            if ((DateTime.Now - _lastActiveIdle).TotalMilliseconds > 2000 && Visible && Content.Dirty)
            {
                // Cleared before the save, so edits made while saving set it again.
                Content.Dirty = false;

                // The draft is saved on the UI thread, which reads the fields and the editor and
                // also sends. A failed save goes to the trace log, and typing goes on.
                try
                {
                    // The same store as the Save command, so each autosave regenerates and commits
                    // the message.
                    AddMessageToDraft();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Exception while saving the draft: " + ex);
                }
                // Set even when the save failed, so the next attempt waits another 2000 ms.
                // Example: a save ending at t means the next can run after t + 2000 ms.
                _lastActiveIdle = DateTime.Now;
            }
        }

        /// <summary>
        /// Builds the Show Field submenu and applies each field's remembered visibility. It runs
        /// once, from the message constructor.
        /// </summary>
        void UpdateFieldMenu()
        {
            // Controls docked Top are added in reverse, so walking backwards lists the fields in
            // on-screen order: From, Subject, To, CC, BCC.
            for (int i = headerPanel.Controls.Count - 1; i >= 0; i--)
            {
                // Non-field controls in the header panel are skipped.
                Field field = headerPanel.Controls[i] as Field;
                if (field != null)
                {
                    // An empty stored value is treated as never saved, and the current visibility
                    // is recorded. A shown field that already has text stays shown. Otherwise the
                    // saved "1"/"0" value decides.
                    if (String.IsNullOrEmpty(Global.Parameter["showfieldcompose." + field.Caption]))
                    {
                        // Example key: the CC field is stored under "showfieldcompose.CC".
                        Global.Parameter["showfieldcompose." + field.Caption] = field.ShowField ? "1" : "0";
                    }
                    else if (field.Text != "" && field.ShowField)
                    {
                        // A field already shown with text in it stays shown whatever was saved.
                        field.ShowField = true;
                    }
                    else
                    {
                        // Otherwise the stored setting decides: only "1" shows the field.
                        field.ShowField = Global.Parameter["showfieldcompose." + field.Caption] == "1";
                    }

                    // The menu item's text is the field caption.
                    ToolStripMenuItem item = new ToolStripMenuItem(field.Caption);
                    item.Click += OnShowFieldMenuClick;
                    // Tag links the item to its field for the click and open handlers.
                    item.Tag = field;
                    showFieldToolStripMenuItem.DropDownItems.Add(item);
                }
            }

            // Check marks are refreshed each time the submenu opens.
            showFieldToolStripMenuItem.DropDownOpening += OnShowFieldMenuUpdate;
        }

        /// <summary>
        /// Close raises OnClosing, which may prompt, save a draft or cancel.
        /// </summary>
        void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Puts the given signature HTML into the body's live signature element.
        /// </summary>
        public void UpdateSignature(string signaturetext)
        {
            // Finds only the element OnEditorReady renamed to "signature".
            var signature = Content.Editor.GetElementById("signature");
            // Has no effect unless the body has an element with id "signature", which
            // OnEditorReady sets up.
            if (signature!=null)
            {
                // Replaces the whole content, so switching identity removes the previous
                // signature.
                signature.innerHTML = signaturetext;
            }
        }

        /// <summary>
        /// Handles a new choice in the From combo: either a real identity, or the "Edit
        /// identities..." command.
        /// </summary>
        void OnSelectedIdentityChanged(object sender, EventArgs e)
        {
            // The command entry is a string, so this cast yields null for it.
            PosterIdentityItem item = fromField.SelectedItem as PosterIdentityItem;
            // The signature is replaced only once the editor has a document.
            if (item != null && Content.GetDocumentSource() != null)
            {
                UpdateSignature(item.Signature);
                CurrentPosterIdentity = item;
            }
            // Picking "Edit identities..." yields no PosterIdentityItem. The list is then rebuilt
            // after the dialog, the previous identity is reselected by ID, and the first item is
            // used otherwise.
            if (item == null) // SHOW IDENTITY DM
            {
                // Opens the identity editor modally.
                MyOE.Data.Identities.Dialog.IdentityListDialog dlg = new MyOE.Data.Identities.Dialog.IdentityListDialog();
                // Blocks until the identity editor closes.
                dlg.ShowDialog();
                // Rebuilds the combo from the repository, including identities added or removed in
                // the dialog.
                InitList();

                // The bound stops before the last item, which is the "Edit identities..." string
                // added by InitList.
                for (int index = 0; index < fromField.Items.Count - 1; index++)
                {
                    PosterIdentityItem it = fromField.Items[index] as PosterIdentityItem;
                    // Identities are matched by ID because the rebuilt list holds the repository's
                    // current objects.
                    if (it.ID == CurrentPosterIdentity.ID)
                    {
                        CurrentPosterIdentity = it;
                        // Reselects the same identity in its new list entry.
                        fromField.SelectedItem = it;
                    }
                }
                // Example: if no identities are left, Items[0] is the "Edit identities..." string.
                if (fromField.SelectedItem == null) fromField.SelectedItem = fromField.Items[0];
                // In that example the cast gives null and the setter keeps the previous identity.
                CurrentPosterIdentity = fromField.SelectedItem as PosterIdentityItem;
            }
        }

        /// <summary>
        /// Rebuilds the From combo: all identities in repository order, then the command entry.
        /// </summary>
        void InitList()
        {
            // Clears old entries, including the previous command string.
            fromField.Items.Clear();
            // Every item in the identity repository is added as is.
            foreach (PosterIdentityItem item in global::GlobalRepositories.Identities)
            {
                fromField.Items.Add(item);
            }
            // This trailing string entry is how the identity editor is reached from the From
            // field.
            fromField.Items.Add("Edit identities...");
        }

        void toolStripButtonLowImportance_Click(object sender, EventArgs e)
        {
            // Low and High are exclusive. Clicking a checked button clears it, leaving neither
            // set.
            toolStripButtonLowImportance.Checked = !toolStripButtonLowImportance.Checked;
            if (toolStripButtonLowImportance.Checked)
            {
                toolStripButtonHighImportance.Checked = false;
            }
        }

        /// <summary>
        /// Mirror of the Low handler: checking High clears Low, and a second click clears High.
        /// </summary>
        void toolStripButtonHighImportance_Click(object sender, EventArgs e)
        {
            // The checked state flips on each click.
            toolStripButtonHighImportance.Checked = !toolStripButtonHighImportance.Checked;
            if (toolStripButtonHighImportance.Checked)
            {
                toolStripButtonLowImportance.Checked = false;
            }
        }


        /// <summary>
        /// Decides whether the window may close and what happens to the message. Uploads block
        /// closing, system exits save silently, a sent message closes directly, and otherwise the
        /// user is asked or the draft is saved.
        /// </summary>
        void OnClosing(object sender, FormClosingEventArgs e)
        {

            // Closing is blocked outright while any upload is running, before any draft handling.
            if (_uploadInProgress>0)
            {
                MessageBox.Show("An file upload is in progress, please wait for the end of the upload","Upload in progress",MessageBoxButtons.OK);
               e.Cancel=true;
               return;
            }

            // On shutdown, Task Manager or application exit, the draft is saved without asking and
            // the close goes ahead.
            if (e.CloseReason == CloseReason.WindowsShutDown || e.CloseReason == CloseReason.TaskManagerClosing || e.CloseReason == CloseReason.ApplicationExitCall)
            {
                AddMessageToDraft();
                return;
            }

            // Set by Send after queuing, so no prompt or draft save follows.
            if (DialogResult == DialogResult.OK)
            {
                return;
            }

            // Holds the user's answer, or Yes when no question is asked.
            DialogResult d;
            // Only a message this dialog created is asked about. An already stored message is
            // saved as a draft silently, "No" deletes it from the database, and "Cancel" keeps the
            // window open.
            if (_messageIsNew || CurrentMessage.ID == "-1")
            {
                // Yes keeps a draft, No discards, Cancel keeps the window open.
                d = MessageBox.Show("This message won't be send.\r\nDo you want to keep a copy of this message in your draft folder?", "Message not sent", MessageBoxButtons.YesNoCancel);
            }
            else
            {
                // An existing stored message is treated as a Yes answer and saved as a draft.
                d = DialogResult.Yes;
            }

            // Cancel stops the close and skips the ignore-word save.
            if (d == DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            else if (d == DialogResult.Yes)
            {
                // Regenerates and stores the message as a draft before the window closes.
                AddMessageToDraft();
            }
            else
            {
                // Removes the stored message, including any copy that autosave or Save wrote.
                CurrentMessage.Owner.DeleteItemFromDB(CurrentMessage);
            }

            // The ignore-word list is stored only on this path. The upload, shutdown and OK exits
            // return before it.
            Global.Parameter["spellechecker.ignorewords"] = String.Join(",", Content.IgnoreWords.ToArray());

        }

        void printToolStripButton_Click(object sender, EventArgs e)
        {

        }

        void OnCompressAllAttachment(object sender, EventArgs e)
        {
            CompressAllAttachment();
        }

        void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Progress value of the status bar; the setter marshals to the UI thread.
        /// </summary>
        public long CurrentValue
        {
            get
            {
                // The getter reads the bar directly.
                return toolStripProgressBar.Value;
            }
            set
            {
                // Re-enters on the UI thread when set from the upload thread.
                if (InvokeRequired)
                {
                    MethodInvoker action = delegate
                    {
                        CurrentValue = value;
                    };

                    Invoke(action);
                    return;
                }

                // Only the upper bound is clamped. Example: with Maximum 100, a reported 150 shows
                // as 100. The value must not fall below Minimum, and the cast keeps only the low
                // 32 bits of the long.
                toolStripProgressBar.Value = Math.Min(toolStripProgressBar.Maximum, (int)value);
                
            }
        }

        /// <summary>
        /// Upper bound of the status progress bar.
        /// </summary>
        public long Maximum
        {
            get
            {
                return toolStripProgressBar.Maximum;
            }
            set
            {
                if (InvokeRequired)
                {
                    MethodInvoker action = delegate
                                               {
                                                   Maximum = value;
                                               };

                    Invoke(action);
                    return;
                }

                // Setting either bound makes the bar visible, and Remove hides it again.
                toolStripProgressBar.Maximum = (int)value;
                // A hidden bar is shown on the first bound set.
                if (!toolStripProgressBar.Visible)
                {
                    toolStripProgressBar.Visible = true;
                }
            }
        }

        /// <summary>
        /// Lower bound of the status progress bar.
        /// </summary>
        public long Minimum
        {
            get
            {
                return toolStripProgressBar.Minimum;
            }
            set
            {
                if (InvokeRequired)
                {
                    MethodInvoker action = delegate
                    {
                        Minimum = value;
                    };

                    Invoke(action);
                    return;
                }

                // The long is cast to int.
                toolStripProgressBar.Minimum = (int)value;
                if (!toolStripProgressBar.Visible)
                {
                    toolStripProgressBar.Visible = true;
                }
            }
        }

        public string StatusText
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                if (InvokeRequired)
                {
                    MethodInvoker action = delegate
                    {
                        StatusText = value;
                    };

                    Invoke(action);
                    return;
                }

                // Writes the status label shown at the right of the status strip.
                toolStripStatusLabel.Text = value;
            }
        }

       
        public string ReportError(string htmlerror, LinkClickedHandler handler)
        {
            return "";
        }

        /// <summary>
        /// Does nothing here; the upload's finally block calls Remove right after it.
        /// </summary>
        public void TaskTerminated()
        {
        }

        /// <summary>
        /// Child progress is not reported, and assignments are ignored.
        /// </summary>
        public bool ReportChildProgressValue
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// The cancel request is consumed: one call returns false and the next returns true again.
        /// The flag is set by double-clicking the status label.
        /// </summary>
        public bool ContinueTask()
        {
            if (bCancel)
            {
                bCancel = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// No task name is kept; it reads as empty and assignments are ignored.
        /// </summary>
        public string TaskName
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// Hides the progress bar and clears the status text after an upload.
        /// </summary>
        public void Remove()
        {
            if (InvokeRequired)
            {
                MethodInvoker action = delegate
                {
                    Remove();
                };

                Invoke(action);
                return;
            }

            // Hiding the bar also means the next bound set shows it again.
            toolStripProgressBar.Visible = false;
            // Clears text such as "Uploading report.pdf".
            toolStripStatusLabel.Text = "";
        }

        public event ProgressNotificationEvent MinimumChange;

        public event ProgressNotificationEvent MaximumChange;

        public event ProgressNotificationEvent CurrentValueChange;

        /// <summary>
        /// This form tracks no named tasks, so every lookup returns false.
        /// </summary>
        public bool ContainsTask(string name)
        {
            return false;
        }

        public event EventHandler AllTaskFinished;

        /// <summary>
        /// No subtasks are created; callers get null.
        /// </summary>
        public IProgressNotification CreateSubTask(string taskname)
        {
            return null;
        }

        /// <summary>
        /// Subtask display is off and assignments are ignored.
        /// </summary>
        public bool ShowSubTask
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        private void spellcheckingToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e)
        {
            // The designer's placeholder item only gives the submenu something to open. It is
            // cleared and rebuilt on every opening.
            FillDictionaryMenu(spellcheckingToolStripMenuItem.DropDownItems);
        }

        /// <summary>
        /// Rebuilds a spell-checking menu from the dictionaries found on disk. Both the Tools
        /// submenu and the editor's context menu use it.
        /// </summary>
        void FillDictionaryMenu(ToolStripItemCollection toolStripItemCollection )
        {
            // Dictionaries are any .dic files under the executable's folder, subfolders included.
            string[] dictionaries = Directory.GetFiles(Path.GetDirectoryName(Application.ExecutablePath), "*.dic", SearchOption.AllDirectories);

            // Removes the designer placeholder and any items from the previous opening.
            toolStripItemCollection.Clear();

            // The first entry is always the enable toggle.
            ToolStripMenuItem enableMenu = new ToolStripMenuItem("Spell Check");
            // The check mark shows the current spell-check state.
            enableMenu.Checked = Content.SpellCheckingEnabled;
            // The click saves the new state and refreshes the status label.
            enableMenu.Click += delegate(object s, EventArgs e)
            {
                // Checked holds the state from when the menu was built, so negating it toggles
                // spell checking.
                Content.SpellCheckingEnabled = !enableMenu.Checked;
                Global.Parameter["spellchecker.enabled"] = Content.SpellCheckingEnabled ? "1" : "0";
                UpdateLanguageStatusPanel();
            };
            // Added before the separator and the dictionary entries.
            toolStripItemCollection.Add(enableMenu);

            // A separator appears only when there are dictionaries to list below it.
            if (dictionaries.Length > 0)
            {
                toolStripItemCollection.Add(new ToolStripSeparator());
            }
            else
            {
                // With no dictionary found, the toggle is disabled.
                toolStripItemCollection[0].Enabled = false;
            }
            // One entry for each dictionary file found.
            foreach (var dic in dictionaries)
            {
                // Example: "en_US.dic" is listed as "en_US".
                ToolStripMenuItem item = new ToolStripMenuItem(Path.GetFileNameWithoutExtension(dic));
                // A separate copy of the path for this entry's click handler.
                string path = dic;
                // The click selects this dictionary for the editor.
                item.Click += delegate(object s, EventArgs e)
                                  {
                                      // Choosing a dictionary also turns spell checking on and
                                      // stores the path for the next dialog.
                                      Content.SpellCheckingEnabled = true;
                                      Content.DictionaryPath = path;
                                      Global.Parameter["spellchecker.dictionary"] = path;
                                      UpdateLanguageStatusPanel();
                                  };
                // An exact string comparison, so the stored path must match the found path
                // character for character.
                if (Content.DictionaryPath == path)
                {
                    item.Checked = true;
                }

                // Entries appear in the order Directory.GetFiles returned them.
                toolStripItemCollection.Add(item);
            }
        }

        /// <summary>
        /// Shows the active dictionary's name in the status strip, or hides the label when spell
        /// checking is off.
        /// </summary>
        void UpdateLanguageStatusPanel()
        {
            // Reflects the editor's current setting.
            if (Content.SpellCheckingEnabled)
            {
                // Shows the dictionary file name without its extension, for example "en_US.dic"
                // becomes "en_US".
                toolStripSpellingStatus.Text = Path.GetFileNameWithoutExtension(Content.DictionaryPath);
                toolStripSpellingStatus.Visible = true;
            }
            else
            {
                // The text is set even though the label is hidden right after.
                toolStripSpellingStatus.Text = "No spell checking";
                // The label is hidden while spell checking is off.
                toolStripSpellingStatus.Visible = false;
            }
        }

        /// <summary>
        /// Refreshes the clipboard item's enabled state each time the Tools menu opens.
        /// </summary>
        private void OnToolsMenuOpening(object sender, EventArgs e)
        {
            // The item is enabled when the clipboard holds an image or text.
            if (!Clipboard.ContainsImage() && !Clipboard.ContainsText())
            {
                clipboardAsAttachmentToolStripMenuItem.Enabled = false;
            }
            else
            {
                clipboardAsAttachmentToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Double-clicking the status label offers to cancel the running operation.
        /// </summary>
        private void toolStripStatusLabel_DoubleClick(object sender, EventArgs e)
        {
            if (MessageBox.Show("Cancel operation?", "Cancel", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The next ContinueTask call returns false once and clears the flag.
                bCancel = true;
            }
        }
    }
}
