/*
 * A form that hosts a preview control for one item inside a toolbar container. The constructor
 * keeps both the raw item and, when it is one, its MessageItem view, and every action handler
 * works only on the latter. Toolbar clicks reach the handlers, and so do Ctrl+R and Ctrl+F once
 * InitAcceleratorMap has run. Reply and forward hand off to a compose dialog placed over this
 * window and then close it. Read toggles are committed at once, while spam toggles wait for the
 * commit in the Closed handler.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using MyOE.UI.Controls;
using MyOE.UI;
using MyOE.Adapter;
using MyOE.Properties;
namespace MyOE.Data.Messages.Dialog
{
	/// <summary>
	/// Shows one message with toolbar and key shortcuts for reply, forward, read state and spam;
	/// changes to the message are committed when the window closes.
	/// </summary>
	public class ViewMessageDialog : System.Windows.Forms.Form
	{
        private MyOE.UI.Controls.MessagePreviewControl messagePreviewControl1;
        /// <summary>
        /// Required designer variable. 
        /// </summary>
        private System.ComponentModel.Container components ;
        private ToolStrip toolStrip;
        private ToolStripButton toolStripButton1;
        private ToolStripSeparator aToolStripButton;
        private ToolStripButton replyToolStripButton;
        private ToolStripButton forwardToolStripButton;
        private ToolStripSeparator nextmessageToolStripSeparator;
        private ToolStripButton nextmessageToolStripButton;
        private ToolStripSeparator spamToolStripSeparator;
        private ToolStripButton readToolStripButton;
        private ToolStripSeparator aToolStripButton1;
        private ToolStripButton spamToolStripButton;
        private ToolStripContainer toolStripContainer1;

        MessageItem    _currentMessage;
        IPreviewItem   _currentPreview;
        /// <summary>
        /// Keys values, with modifiers, mapped to delegates. KeyDown looks them up by exact match
        /// against KeyData, so Ctrl+Shift+R does not hit the Ctrl+R entry.
        /// </summary>
        private Hashtable                _acceleratorMap = new Hashtable();

		public ViewMessageDialog(IPreviewItem msg)
		{
            // Null when the item is not a MessageItem. The preview still shows it, but reply,
            // forward, read and spam handlers then do nothing.
            _currentMessage = msg as MessageItem;
            _currentPreview = msg;
            this.Closed += new EventHandler(ViewMessageDialog_Closed);
		    InitializeComponent();
            // Must follow InitializeComponent, which sets a default Text that this line replaces.
            // Any preview item works here, because Subject comes from IPreviewItem.
            this.Text = "Message - " + msg.Subject;
		}

        /// <summary>
        /// Only the strip's visibility changes. Ctrl shortcuts keep working while it is hidden,
        /// because the form's KeyDown handles them.
        /// </summary>
        public bool ShowToolbar
        {
            get { return this.toolStrip.Visible;}
            set { this.toolStrip.Visible = value;}
        }

        protected override void OnActivated(EventArgs e)
        {
            // The preview is reassigned every time the window is activated, not only on first
            // show.
            messagePreviewControl1.Message = this._currentPreview;
        }

        private void OnSaveMessage(object sender, EventArgs e)
        {
        }

        private void OnNextUnread(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Uses MessageAdapter.ComposeNewReply with false as its second argument. For a non-message
        /// item the click does nothing and the window stays open.
        /// </summary>
        private void OnReplyMessage(object sender, EventArgs e)
        {
            if (_currentMessage!=null)
            {
                // The compose window takes this window's place. Bounds are set again after Show
                // because showing a form can apply its own start position over a Location set
                // beforehand. Hide comes first so both windows are never visible together.
                ComposeMessageDialog ccd = MessageAdapter.ComposeNewReply(_currentMessage,false);
                ccd.Location = this.Location;
                ccd.Size = this.Size;
                Hide();
                ccd.Show();
                ccd.Location = this.Location;
                ccd.Size = this.Size;
                // Closing raises Closed, which commits the message.
                Close();
            }
        }

        /// <summary>
        /// Same hand-off as reply, but through ComposeNewForward with false and null as its extra
        /// arguments.
        /// </summary>
        private void OnForwardMessage(object sender, EventArgs e)
        {
            if (_currentMessage!=null)
            {
                ComposeMessageDialog ccd = MessageAdapter.ComposeNewForward(_currentMessage,false,null);
                ccd.Location = this.Location;
                ccd.Size = this.Size;
                Hide();
                ccd.Show();
                ccd.Location = this.Location;
                ccd.Size = this.Size;
                Close();
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewMessageDialog));
            this.messagePreviewControl1 = new MyOE.UI.Controls.MessagePreviewControl();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.aToolStripButton = new System.Windows.Forms.ToolStripSeparator();
            this.replyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.forwardToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.nextmessageToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.nextmessageToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.spamToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.readToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.aToolStripButton1 = new System.Windows.Forms.ToolStripSeparator();
            this.spamToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // messagePreviewControl1
            // 
            this.messagePreviewControl1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.messagePreviewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messagePreviewControl1.Location = new System.Drawing.Point(0, 0);
            this.messagePreviewControl1.Message = null;
            this.messagePreviewControl1.Name = "messagePreviewControl1";
            this.messagePreviewControl1.Size = new System.Drawing.Size(632, 426);
            this.messagePreviewControl1.TabIndex = 0;
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.aToolStripButton,
            this.replyToolStripButton,
            this.forwardToolStripButton,
            this.nextmessageToolStripSeparator,
            this.nextmessageToolStripButton,
            this.spamToolStripSeparator,
            this.readToolStripButton,
            this.aToolStripButton1,
            this.spamToolStripButton});
            this.toolStrip.Location = new System.Drawing.Point(3, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(411, 25);
            this.toolStrip.Stretch = true;
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = global::MyOE.Properties.Resources.save;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton1.Click += new System.EventHandler(this.OnSaveMessage);
            // 
            // aToolStripButton
            // 
            this.aToolStripButton.Name = "aToolStripButton";
            this.aToolStripButton.Size = new System.Drawing.Size(6, 25);
            // 
            // replyToolStripButton
            // 
            this.replyToolStripButton.Image = global::MyOE.Properties.Resources.reply;
            this.replyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.replyToolStripButton.Name = "replyToolStripButton";
            this.replyToolStripButton.Size = new System.Drawing.Size(54, 22);
            this.replyToolStripButton.Text = "Reply";
            this.replyToolStripButton.Click += new System.EventHandler(this.OnReplyMessage);
            // 
            // forwardToolStripButton
            // 
            this.forwardToolStripButton.Image = global::MyOE.Properties.Resources.forward;
            this.forwardToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.forwardToolStripButton.Name = "forwardToolStripButton";
            this.forwardToolStripButton.Size = new System.Drawing.Size(67, 22);
            this.forwardToolStripButton.Text = "Forward";
            this.forwardToolStripButton.Click += new System.EventHandler(this.OnForwardMessage);
            // 
            // nextmessageToolStripSeparator
            // 
            this.nextmessageToolStripSeparator.Name = "nextmessageToolStripSeparator";
            this.nextmessageToolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // nextmessageToolStripButton
            // 
            this.nextmessageToolStripButton.Image = global::MyOE.Properties.Resources.next;
            this.nextmessageToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.nextmessageToolStripButton.Name = "nextmessageToolStripButton";
            this.nextmessageToolStripButton.Size = new System.Drawing.Size(95, 22);
            this.nextmessageToolStripButton.Text = "Next message";
            this.nextmessageToolStripButton.Click += new System.EventHandler(this.OnNextUnread);
            // 
            // spamToolStripSeparator
            // 
            this.spamToolStripSeparator.Name = "spamToolStripSeparator";
            this.spamToolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // readToolStripButton
            // 
            this.readToolStripButton.Image = global::MyOE.Properties.Resources.edit;
            this.readToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.readToolStripButton.Name = "readToolStripButton";
            this.readToolStripButton.Size = new System.Drawing.Size(52, 22);
            this.readToolStripButton.Text = "Read";
            this.readToolStripButton.Click += new System.EventHandler(this.OnMarkAsRead);
            // 
            // aToolStripButton1
            // 
            this.aToolStripButton1.Name = "aToolStripButton1";
            this.aToolStripButton1.Size = new System.Drawing.Size(6, 25);
            // 
            // spamToolStripButton
            // 
            this.spamToolStripButton.Image = global::MyOE.Properties.Resources.cancel;
            this.spamToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.spamToolStripButton.Name = "spamToolStripButton";
            this.spamToolStripButton.Size = new System.Drawing.Size(53, 22);
            this.spamToolStripButton.Text = "Spam";
            this.spamToolStripButton.Click += new System.EventHandler(this.OnMarkAsSpam);
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.messagePreviewControl1);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(632, 426);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(632, 451);
            this.toolStripContainer1.TabIndex = 1;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // ToolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip);
            // 
            // ViewMessageDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(632, 451);
            this.Controls.Add(this.toolStripContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "ViewMessageDialog";
            this.Text = "View message...";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ViewMessageDialog_KeyDown);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// The map is empty until this runs, so KeyDown ignores every key before then.
        /// Hashtable.Add throws on a duplicate key, so a second call throws.
        /// </summary>
        public void InitAcceleratorMap()
        {
            // Keys.R | Keys.Control equals the KeyData a Ctrl+R press reports. Both entries are
            // EventHandler delegates, so KeyDown reaches them through its second lookup and passes
            // this form as sender.
            _acceleratorMap.Add(System.Windows.Forms.Keys.R | System.Windows.Forms.Keys.Control, new System.EventHandler(OnReplyMessage));
            _acceleratorMap.Add(System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control, new System.EventHandler(OnForwardMessage));
        }

        private void ViewMessageDialog_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // The Hashtable indexer gives null for an unmapped key. Entries may be either
            // MethodInvoker or EventHandler, and EventHandler entries get null EventArgs.
            // KeyPreview lets the form see keys before child controls.
            MethodInvoker method = _acceleratorMap[e.KeyData] as MethodInvoker;        
            // An entry matches at most one of the two casts, so a mapped key fires its delegate
            // once.
            if (method != null)	{
                method();
            }
            EventHandler method2 = _acceleratorMap[e.KeyData] as EventHandler;        
            if (method2 != null) {
                method2(this,null);
            }
        }

        /// <summary>
        /// Persists read or spam changes made while the window was open.
        /// </summary>
        private void ViewMessageDialog_Closed(object sender, EventArgs e)
        {
            // A non-message item is never committed. The cast to Item is what exposes Commit here.
            if (_currentMessage!=null)
            {
                ((Item)_currentMessage).Commit();
            }
        }

        private void OnMarkAsSpam(object sender, System.EventArgs e)
        {
            if (_currentMessage!=null)
            {
                // Unlike OnMarkAsRead, this does not commit on the spot. The new spam state is
                // saved when the window closes.
                _currentMessage.ToggleSpamStatus();
            }          
        }

        private void OnMarkAsRead(object sender, System.EventArgs e)
        {
            if (_currentMessage!=null)
            {
                // Only Unread and Read swap. Any other state is left as is but still committed.
                if (_currentMessage.MessageState == ItemMessageState.Unread)
                {
                    // Example: an Unread message becomes Read, is committed here, and is committed
                    // again when the window closes.
                    _currentMessage.MessageState = ItemMessageState.Read;
                }
                else if (_currentMessage.MessageState == ItemMessageState.Read)
                {
                    _currentMessage.MessageState = ItemMessageState.Unread;
                }
                ((Item)_currentMessage).Commit();
            }          
        }
        private void OnUpdateMarkAsSpam(object sender, EventArgs e)
        {
            // Copies IsSpam into the check mark. Unlike the read variant, it does not check for a
            // current message first, and it expects the sender to be a MenuItemEx.
            MenuItemEx item = sender as MenuItemEx;
            item.Checked = _currentMessage.IsSpam;
        }

        /// <summary>
        /// Checked means unread. Any state other than Read or Unread disables the menu item.
        /// </summary>
        private void OnUpdateMarkAsRead(object sender, EventArgs e)
        {            
            // Skips everything for a non-message item, leaving the menu item as it was.
            if (_currentMessage!=null)
            {
                MenuItemEx item = sender as MenuItemEx;
                if (_currentMessage.MessageState == ItemMessageState.Unread)
                {
                    item.Checked = true;
                }
                else if (_currentMessage.MessageState == ItemMessageState.Read)
                {
                    item.Checked = false;
                }
                else
                {
                    // This handler never sets Enabled back to true. A later Read or Unread state
                    // therefore only updates Checked.
                    item.Enabled = false;
                }
            }
        }
    }
}
