/*
 * A Windows Forms settings panel of five checkboxes, each field tagged with a ParameterAttribute
 * key string; the panel itself neither loads nor saves any value. Its only behavior is that the
 * new-mail checkbox enables or disables the spam sub-option.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MyOE.Plugins;

namespace NotificationPlugins
{
	public class NotificationSettings : System.Windows.Forms.UserControl
	{
		[ParameterAttribute("notification.formail")]
		private System.Windows.Forms.CheckBox chkShowPopup;
		[ParameterAttribute("notification.forspam")]
		private System.Windows.Forms.CheckBox chkShowPopupForSpam;
		[ParameterAttribute("notification.end")]
		private System.Windows.Forms.CheckBox chkShowSynchronizePopup;

		/// <summary> 
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.Container components = null;
		[ParameterAttribute("notification.post")]
		private System.Windows.Forms.CheckBox chkShowPopupForPost;
		[ParameterAttribute("notification.end.nomessage")]
		private System.Windows.Forms.CheckBox chkShowSynchronizePopupNoMessage;

		public NotificationSettings()
		{
			// Cet appel est requis par le Concepteur Windows Form.
			InitializeComponent();
		}

		/// <summary> 
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent never assigns components, so it stays null; the checkboxes are
			// disposed by the base control as its children.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Code généré par le Concepteur de composants
		/// <summary> 
		/// Méthode requise pour la prise en charge des fonctionnalités du Concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkShowPopupForSpam = new System.Windows.Forms.CheckBox();
			this.chkShowPopup = new System.Windows.Forms.CheckBox();
			this.chkShowSynchronizePopup = new System.Windows.Forms.CheckBox();
			this.chkShowPopupForPost = new System.Windows.Forms.CheckBox();
			this.chkShowSynchronizePopupNoMessage = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// chkShowPopupForSpam
			// 
			this.chkShowPopupForSpam.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowPopupForSpam.Location = new System.Drawing.Point(32, 40);
			this.chkShowPopupForSpam.Name = "chkShowPopupForSpam";
			this.chkShowPopupForSpam.Size = new System.Drawing.Size(320, 24);
			this.chkShowPopupForSpam.TabIndex = 4;
			this.chkShowPopupForSpam.Text = "... even for spam message";
			// 
			// chkShowPopup
			// 
			this.chkShowPopup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowPopup.Location = new System.Drawing.Point(8, 16);
			this.chkShowPopup.Name = "chkShowPopup";
			this.chkShowPopup.Size = new System.Drawing.Size(336, 24);
			this.chkShowPopup.TabIndex = 3;
			this.chkShowPopup.Text = "Show popup on new mail";
			this.chkShowPopup.CheckedChanged += new System.EventHandler(this.chkShowPopup_CheckedChanged);
			// 
			// chkShowSynchronizePopup
			// 
			this.chkShowSynchronizePopup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowSynchronizePopup.Location = new System.Drawing.Point(8, 88);
			this.chkShowSynchronizePopup.Name = "chkShowSynchronizePopup";
			this.chkShowSynchronizePopup.Size = new System.Drawing.Size(336, 24);
			this.chkShowSynchronizePopup.TabIndex = 2;
			this.chkShowSynchronizePopup.Text = "Show popup at then end of synchronization";
			// 
			// chkShowPopupForPost
			// 
			this.chkShowPopupForPost.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowPopupForPost.Location = new System.Drawing.Point(8, 64);
			this.chkShowPopupForPost.Name = "chkShowPopupForPost";
			this.chkShowPopupForPost.Size = new System.Drawing.Size(336, 24);
			this.chkShowPopupForPost.TabIndex = 3;
			this.chkShowPopupForPost.Text = "Show popup on new post (newsgroup)";
			// 
			// chkShowSynchronizePopupNoMessage
			// 
			this.chkShowSynchronizePopupNoMessage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowSynchronizePopupNoMessage.Location = new System.Drawing.Point(32, 112);
			this.chkShowSynchronizePopupNoMessage.Name = "chkShowSynchronizePopupNoMessage";
			this.chkShowSynchronizePopupNoMessage.Size = new System.Drawing.Size(312, 24);
			this.chkShowSynchronizePopupNoMessage.TabIndex = 5;
			this.chkShowSynchronizePopupNoMessage.Text = "... even when no messages were downloaded";
			// 
			// NotificationSettings
			// 
			this.Controls.Add(this.chkShowSynchronizePopupNoMessage);
			this.Controls.Add(this.chkShowPopupForSpam);
			this.Controls.Add(this.chkShowPopup);
			this.Controls.Add(this.chkShowSynchronizePopup);
			this.Controls.Add(this.chkShowPopupForPost);
			this.Name = "NotificationSettings";
			this.Size = new System.Drawing.Size(368, 208);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Fires only when Checked changes, so the spam checkbox stays enabled until the new-mail
		/// box is first toggled.
		/// </summary>
		private void chkShowPopup_CheckedChanged(object sender, System.EventArgs e)
		{
			this.chkShowPopupForSpam.Enabled = this.chkShowPopup.Checked;
		}
	}
}
