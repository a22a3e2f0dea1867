/*
 * A preferences dialog that shows settings as a tree of property panes. It uses the designer-built
 * panes and adds one pane for each configuration plugin, grouped under a folder pane. The
 * constructor must run InitializeComponent first. It then loads every Parameter-tagged field, of
 * this form and of each plugin pane, from stored settings through ParameterAttribute.GetAllValues.
 * It also fills the encoding priority list and the spam filter list. btnOk_Click writes the same
 * fields back with SetAllValues and stores the encoding list. The per-server sync interval is
 * different: it is committed to its ServerItem as soon as txtSyncValue changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;

using WRM.Windows.Forms;

using MyOE.Data;
using MyOE.UI.Controls;
using MyOE.Data.Property;
using MyOE.Data.Servers;
using MyOE.Plugins;


namespace MyOE.UI.Dialog
{
    /// <summary>
    /// Summary description for ConfigurationDialog.
    /// </summary>
    public class ConfigurationDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;

        /// <summary>
        /// The Parameter attribute ties this field to the setting key "syncmailvalue". The
        /// GetAllValues call in the constructor loads it, and the SetAllValues call in btnOk_Click
        /// writes it back.
        /// </summary>
        [Plugins.Parameter("syncmailvalue")]
        private System.Windows.Forms.TextBox txtSyncMailValue;

        [Plugins.Parameter("syncmail")]
        private System.Windows.Forms.CheckBox chkSynchronizeMail;

        [Plugins.Parameter("syncnews")]
        private System.Windows.Forms.CheckBox chkSynchronizeNews;

        [Plugins.Parameter("syncnewsvalue")]
        private System.Windows.Forms.TextBox txtSyncRssValue;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;

        /// <summary>
        /// The constructor registers this list as a view of a ServerRepository. Its selection
        /// drives chkSyncUseDefault and txtSyncValue.
        /// </summary>
        private UI.Controls.ListCtrl lstServerList;		
        private System.Windows.Forms.CheckBox chkSyncUseDefault;
        /// <summary>
        /// This box is not Parameter-tagged. Its value belongs to the selected ServerItem and is
        /// saved only by txtSyncValue_TextChanged.
        /// </summary>
        private System.Windows.Forms.TextBox txtSyncValue;
        private System.Windows.Forms.Button btnCompressDatabase;
        private System.Windows.Forms.TextBox txtCurrentDatabase;
        private System.Windows.Forms.Button btnMoveDatabase;
        private System.Windows.Forms.Button btnBrowseForDatabase;
        private System.Windows.Forms.Button btnBackupDatabase;
        private System.Windows.Forms.Button btnImportDatabase;

        [Plugins.Parameter("detectspam")]
        private System.Windows.Forms.CheckBox chkDetectSpam;

        [Plugins.Parameter("markspamasread")]
        private System.Windows.Forms.CheckBox chkMarkSpamAsRead;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TabPage pgpConfigPage;
        private System.Windows.Forms.Button btnKeyManager;
        private MyOE.UI.Controls.DoubleListBox lstEncodings;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;

        [Plugins.Parameter("content.allow.all")]
        private System.Windows.Forms.CheckBox chkBlockImage;
        private WRM.Windows.Forms.PropertyTree propertyTree;
        private WRM.Windows.Forms.PropertyPane spamAndPrivacyPane;
        private WRM.Windows.Forms.PropertyPane newsPane;
        private WRM.Windows.Forms.PropertyPane synchroPane;
        private WRM.Windows.Forms.PropertyPane encodingPane;
        private WRM.Windows.Forms.PropertyPane htmlMailPane;
        private WRM.Windows.Forms.PropertyPane databasePane;
        private WRM.Windows.Forms.PropertyPane mailPane;
        private WRM.Windows.Forms.PropertyPane spamPane;
        private WRM.Windows.Forms.PropertyPane messagePane;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label11;

        [Plugins.Parameter("content.allow.spam")]
        private System.Windows.Forms.CheckBox chkBlockContentForSpam;
        private System.Windows.Forms.Label label16;
        
        private System.Windows.Forms.ListBox lstSpamFilterPlugins;

		/// <summary>
		/// Holds each plugin's UserControl, in the order PluginManager.ConfigurationPlugins yielded
		/// them. btnOk_Click walks this list to save their Parameter fields.
		/// </summary>
		private ArrayList _usercontrollist = new ArrayList();

        public ConfigurationDialog()
        {
			//
			// Required for Windows Form Designer support
			//
            this.InitializeComponent();

            // Each plugin gets its own child pane, titled with its Caption, under a top-level
            // folder pane named by its Folder.
            foreach (ConfigurationPlugin plugin in PluginManager.ConfigurationPlugins)
            {
                PropertyPane configpane = null;
                // Only propertyTree.PaneNodes is searched. That is the collection
                // InitializeComponent filled with the three top-level panes, so a Folder equal to
                // a nested caption such as "Mail" gets a new top-level pane.
                foreach (PaneNode captpane in propertyTree.PaneNodes)
                {
                    // Plugins sharing a Folder caption share one top-level pane. The match is on
                    // the pane's visible Text, so a plugin whose Folder equals a built-in caption
                    // such as "Synchronization" is nested under that built-in pane.
                    if (captpane.PropertyPane.Text == plugin.Folder)
                    {
                        configpane = captpane.PropertyPane;
                        break;
                    }
                }

                // With no match, a folder pane is created and appended. Because it joins PaneNodes
                // at once, a later plugin with the same Folder finds it and nests beside the
                // first.
                if (configpane == null)
                {
                    configpane = new PropertyPane();
                    configpane.Text = plugin.Folder;
                    propertyTree.PaneNodes.Add(configpane);
                }

                PropertyPane pp = new PropertyPane();
                pp.Text = plugin.Caption;

                UserControl pluginpane = plugin.Pane;
                // The plugin pane's Parameter fields are loaded before it is shown. Keeping it in
                // _usercontrollist is what lets btnOk_Click write those fields back.
                ParameterAttribute.GetAllValues(pluginpane);

				// Fill docking sizes the plugin control to the whole child pane.
				pluginpane.Dock = DockStyle.Fill;
				pp.Controls.Add(pluginpane);
				_usercontrollist.Add(pluginpane);

                configpane.PaneNodes.Add(pp);
            }

            // This loads every Parameter-tagged field of this dialog. It runs after
            // InitializeComponent, so stored values replace the designer placeholders such as
            // "textBox1".
            ParameterAttribute.GetAllValues(this);

            // The repository is built with "pop", and lstServerList is added as its view. That is
            // how the server list gets its entries.
            ServerRepository srep =
                new ServerRepository("pop");

            srep.AddView(this.lstServerList);

            // These display names have the same form that ParseEncodingList returns, which is what
            // makes the Array.IndexOf comparison below work.
            EncodingConverter econv = new EncodingConverter();
            ICollection standardEncodings = econv.GetStandardValues();

            // A null setting, or one with any entry that cannot be resolved, yields an empty
            // array. Then every standard encoding starts on the left, the right list is empty, and
            // pressing Ok stores an empty string.
            string[] longNames = ParseEncodingList((string) global::Global.Parameter["encodings"]);
            // Encodings not yet in the priority list go on the left. Those already chosen stay
            // only on the right, so no encoding is listed twice.
            foreach (string encoding in standardEncodings)
            {
                // The "None" entry from the converter is never offered in the left list.
                if (encoding == "None")
                {
                    continue;
                }
                if (Array.IndexOf(longNames, encoding) == -1)
                {
                    this.lstEncodings.SourceItems.Add(encoding);
                }
            }

            // The right-hand list keeps the stored order, which is the priority order used when
            // sending.
            foreach (string encoding in longNames)
            {
                this.lstEncodings.DestItems.Add(encoding);
            }

            // Each spam filter plugin contributes its PluginInfo object, and the ListBox shows
            // that object's text form.
            lstSpamFilterPlugins.Items.Clear();
            foreach (SpamFilter sf in PluginManager.SpamFiltersManager.SpamFilterPlugins)
            {
                lstSpamFilterPlugins.Items.Add(sf.PluginInfo);
            }
        }

        /// <summary>
        /// Turns the stored ';'-separated list into the display names EncodingConverter uses. A
        /// null setting gives an empty list. If any one entry cannot be resolved, the whole list
        /// comes back empty, not just that entry.
        /// </summary>
        private string[] ParseEncodingList(string encList)
        {
            try
            {
                if (encList == null)
                {
                    return new string[0];
                }
                // For example, "utf-8;us-ascii" splits into two names. Each is resolved with
                // Encoding.GetEncoding and then turned into its converter display name, in the
                // same order.
                string[] longNames = encList.Split(';');
                string[] encoding = new string[longNames.Length];
                EncodingConverter enc = new EncodingConverter();
                int i;
                for (i = 0; i != longNames.Length; i++)
                {
                    encoding[i] = enc.ConvertToString(
                        System.Text.Encoding.GetEncoding(longNames[i]));
                }

                return encoding;
            }
            catch 
            {
            }
            // Reached only when the conversion loop threw.
            return new string[0];
        }

        /// <summary>
        /// This is the reverse of ParseEncodingList. Each display name becomes its
        /// Encoding.HeaderName, and the names are joined with ';' in list order.
        /// </summary>
        private string BuildEncodingList(string[] longNames)
        {
            // Every entry must be a name that ConvertFromString accepts. There is no catch here,
            // so a failure propagates out through SaveEncodingList and btnOk_Click. An empty array
            // joins to an empty string.
            string[] shortNames = new string[longNames.Length];

            EncodingConverter enc =
                    new EncodingConverter();

            for (int i = 0; i != longNames.Length; i++)
            {
                shortNames[i] =
                    ((System.Text.Encoding)enc.
                    ConvertFromString(longNames[i])).
                    HeaderName;
            }

            return String.Join(";", shortNames);

        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        #region Code généré par le Concepteur Windows Form
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationDialog));
            this.lstEncodings = new MyOE.UI.Controls.DoubleListBox();
            this.label10 = new System.Windows.Forms.Label();
            this.lstServerList = new MyOE.UI.Controls.ListCtrl();
            this.chkSyncUseDefault = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSyncValue = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkSynchronizeMail = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSyncMailValue = new System.Windows.Forms.TextBox();
            this.chkSynchronizeNews = new System.Windows.Forms.CheckBox();
            this.txtSyncRssValue = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.chkBlockImage = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.chkDetectSpam = new System.Windows.Forms.CheckBox();
            this.chkMarkSpamAsRead = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.txtCurrentDatabase = new System.Windows.Forms.TextBox();
            this.btnCompressDatabase = new System.Windows.Forms.Button();
            this.btnMoveDatabase = new System.Windows.Forms.Button();
            this.btnBrowseForDatabase = new System.Windows.Forms.Button();
            this.btnBackupDatabase = new System.Windows.Forms.Button();
            this.btnImportDatabase = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.pgpConfigPage = new System.Windows.Forms.TabPage();
            this.btnKeyManager = new System.Windows.Forms.Button();
            this.propertyTree = new WRM.Windows.Forms.PropertyTree();
            this.spamAndPrivacyPane = new WRM.Windows.Forms.PropertyPane();
            this.spamPane = new WRM.Windows.Forms.PropertyPane();
            this.lstSpamFilterPlugins = new System.Windows.Forms.ListBox();
            this.label16 = new System.Windows.Forms.Label();
            this.htmlMailPane = new WRM.Windows.Forms.PropertyPane();
            this.chkBlockContentForSpam = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.synchroPane = new WRM.Windows.Forms.PropertyPane();
            this.mailPane = new WRM.Windows.Forms.PropertyPane();
            this.newsPane = new WRM.Windows.Forms.PropertyPane();
            this.messagePane = new WRM.Windows.Forms.PropertyPane();
            this.encodingPane = new WRM.Windows.Forms.PropertyPane();
            this.databasePane = new WRM.Windows.Forms.PropertyPane();
            ((System.ComponentModel.ISupportInitialize)(this.propertyTree)).BeginInit();
            this.propertyTree.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spamAndPrivacyPane)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spamPane)).BeginInit();
            this.spamPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.htmlMailPane)).BeginInit();
            this.htmlMailPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.synchroPane)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mailPane)).BeginInit();
            this.mailPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.newsPane)).BeginInit();
            this.newsPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.messagePane)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.encodingPane)).BeginInit();
            this.encodingPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.databasePane)).BeginInit();
            this.databasePane.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstEncodings
            // 
            this.lstEncodings.Location = new System.Drawing.Point(8, 56);
            this.lstEncodings.Name = "lstEncodings";
            this.lstEncodings.Size = new System.Drawing.Size(424, 280);
            this.lstEncodings.TabIndex = 0;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 8);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(424, 48);
            this.label10.TabIndex = 1;
            this.label10.Text = "Encoding priority list: when automatic encoding is selected, each encoding of thi" +
                "s list (on the right) will be tried against the outgoing message. The first sui" +
                "table encoding will be used.";
            // 
            // lstServerList
            // 
            this.lstServerList.AllowDrop = true;
            this.lstServerList.CausesValidation = false;
            this.lstServerList.HighlightedItem = null;
            this.lstServerList.ImeMode = ImeMode.NoControl;
            this.lstServerList.Location = new System.Drawing.Point(8, 80);
            this.lstServerList.MovableItem = true;
            this.lstServerList.Name = "lstServerList";
            this.lstServerList.NDrawColumn = 1;
            this.lstServerList.Size = new System.Drawing.Size(256, 256);
            this.lstServerList.TabIndex = 3;
            this.lstServerList.SelectionChanged += new MyOE.UI.Controls.ItemHandler(this.lstServerList_SelectionChanged);
            this.lstServerList.Load += new System.EventHandler(this.lstServerList_Load);
            // 
            // chkSyncUseDefault
            // 
            this.chkSyncUseDefault.Enabled = false;
            this.chkSyncUseDefault.FlatStyle = FlatStyle.System;
            this.chkSyncUseDefault.Location = new System.Drawing.Point(280, 80);
            this.chkSyncUseDefault.Name = "chkSyncUseDefault";
            this.chkSyncUseDefault.Size = new System.Drawing.Size(88, 24);
            this.chkSyncUseDefault.TabIndex = 2;
            this.chkSyncUseDefault.Text = "use default";
            this.chkSyncUseDefault.CheckedChanged += new System.EventHandler(this.chkSyncUseDefault_CheckedChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(288, 104);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(112, 16);
            this.label3.TabIndex = 1;
            this.label3.Text = "Synchronize every:";
            // 
            // txtSyncValue
            // 
            this.txtSyncValue.Enabled = false;
            this.txtSyncValue.Location = new System.Drawing.Point(304, 120);
            this.txtSyncValue.Name = "txtSyncValue";
            this.txtSyncValue.Size = new System.Drawing.Size(80, 21);
            this.txtSyncValue.TabIndex = 0;
            this.txtSyncValue.Text = "textBox1";
            this.txtSyncValue.TextAlign = HorizontalAlignment.Right;
            this.txtSyncValue.TextChanged += new System.EventHandler(this.txtSyncValue_TextChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(392, 123);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 16);
            this.label4.TabIndex = 1;
            this.label4.Text = "seconds";
            // 
            // chkSynchronizeMail
            // 
            this.chkSynchronizeMail.FlatStyle = FlatStyle.System;
            this.chkSynchronizeMail.Location = new System.Drawing.Point(16, 16);
            this.chkSynchronizeMail.Name = "chkSynchronizeMail";
            this.chkSynchronizeMail.Size = new System.Drawing.Size(216, 16);
            this.chkSynchronizeMail.TabIndex = 2;
            this.chkSynchronizeMail.Text = "Synchronize Mail Account every";
            this.chkSynchronizeMail.CheckedChanged += new System.EventHandler(this.chkSynchronizeMail_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(192, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "seconds";
            // 
            // txtSyncMailValue
            // 
            this.txtSyncMailValue.Location = new System.Drawing.Point(88, 40);
            this.txtSyncMailValue.Name = "txtSyncMailValue";
            this.txtSyncMailValue.Size = new System.Drawing.Size(104, 21);
            this.txtSyncMailValue.TabIndex = 0;
            this.txtSyncMailValue.Text = "textBox1";
            this.txtSyncMailValue.TextAlign = HorizontalAlignment.Right;
            // 
            // chkSynchronizeNews
            // 
            this.chkSynchronizeNews.FlatStyle = FlatStyle.System;
            this.chkSynchronizeNews.Location = new System.Drawing.Point(16, 16);
            this.chkSynchronizeNews.Name = "chkSynchronizeNews";
            this.chkSynchronizeNews.Size = new System.Drawing.Size(216, 16);
            this.chkSynchronizeNews.TabIndex = 2;
            this.chkSynchronizeNews.Text = "Synchronize RSS every";
            this.chkSynchronizeNews.CheckedChanged += new System.EventHandler(this.chkSynchronizeNews_CheckedChanged);
            // 
            // txtSyncRssValue
            // 
            this.txtSyncRssValue.Location = new System.Drawing.Point(88, 40);
            this.txtSyncRssValue.Name = "txtSyncRssValue";
            this.txtSyncRssValue.Size = new System.Drawing.Size(104, 21);
            this.txtSyncRssValue.TabIndex = 0;
            this.txtSyncRssValue.Text = "textBox1";
            this.txtSyncRssValue.TextAlign = HorizontalAlignment.Right;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(192, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(112, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "seconds";
            // 
            // chkBlockImage
            // 
            this.chkBlockImage.FlatStyle = FlatStyle.System;
            this.chkBlockImage.Location = new System.Drawing.Point(24, 56);
            this.chkBlockImage.Name = "chkBlockImage";
            this.chkBlockImage.Size = new System.Drawing.Size(328, 24);
            this.chkBlockImage.TabIndex = 0;
            this.chkBlockImage.Text = "Allow external content to be displayed";
            this.chkBlockImage.CheckedChanged += new System.EventHandler(this.chkBlockImage_CheckedChanged);
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(8, 8);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(424, 40);
            this.label13.TabIndex = 2;
            this.label13.Text = resources.GetString("label13.Text");
            // 
            // chkDetectSpam
            // 
            this.chkDetectSpam.FlatStyle = FlatStyle.System;
            this.chkDetectSpam.Location = new System.Drawing.Point(24, 64);
            this.chkDetectSpam.Name = "chkDetectSpam";
            this.chkDetectSpam.Size = new System.Drawing.Size(224, 16);
            this.chkDetectSpam.TabIndex = 1;
            this.chkDetectSpam.Text = "Detect spam message";
            this.chkDetectSpam.CheckedChanged += new System.EventHandler(this.chkDetectSpam_CheckedChanged);
            // 
            // chkMarkSpamAsRead
            // 
            this.chkMarkSpamAsRead.FlatStyle = FlatStyle.System;
            this.chkMarkSpamAsRead.Location = new System.Drawing.Point(48, 88);
            this.chkMarkSpamAsRead.Name = "chkMarkSpamAsRead";
            this.chkMarkSpamAsRead.Size = new System.Drawing.Size(240, 17);
            this.chkMarkSpamAsRead.TabIndex = 1;
            this.chkMarkSpamAsRead.Text = "Mark spam as read";
            this.chkMarkSpamAsRead.CheckedChanged += new System.EventHandler(this.chkMarkSpamAsRead_CheckedChanged);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(8, 8);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(424, 56);
            this.label12.TabIndex = 2;
            this.label12.Text = resources.GetString("label12.Text");
            this.label12.Click += new System.EventHandler(this.label12_Click);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(24, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(192, 16);
            this.label5.TabIndex = 2;
            this.label5.Text = "Current DatabaseHelper:";
            // 
            // txtCurrentDatabase
            // 
            this.txtCurrentDatabase.Location = new System.Drawing.Point(16, 24);
            this.txtCurrentDatabase.Name = "txtCurrentDatabase";
            this.txtCurrentDatabase.Size = new System.Drawing.Size(328, 20);
            this.txtCurrentDatabase.TabIndex = 1;
            this.txtCurrentDatabase.Text = "textBox4";
            // 
            // btnCompressDatabase
            // 
            this.btnCompressDatabase.Enabled = false;
            this.btnCompressDatabase.FlatStyle = FlatStyle.System;
            this.btnCompressDatabase.Location = new System.Drawing.Point(16, 216);
            this.btnCompressDatabase.Name = "btnCompressDatabase";
            this.btnCompressDatabase.Size = new System.Drawing.Size(88, 24);
            this.btnCompressDatabase.TabIndex = 0;
            this.btnCompressDatabase.Text = "Compress";
            // 
            // btnMoveDatabase
            // 
            this.btnMoveDatabase.Enabled = false;
            this.btnMoveDatabase.FlatStyle = FlatStyle.System;
            this.btnMoveDatabase.Location = new System.Drawing.Point(16, 152);
            this.btnMoveDatabase.Name = "btnMoveDatabase";
            this.btnMoveDatabase.Size = new System.Drawing.Size(88, 24);
            this.btnMoveDatabase.TabIndex = 0;
            this.btnMoveDatabase.Text = "Move";
            this.btnMoveDatabase.Click += new System.EventHandler(this.button2_Click);
            // 
            // btnBrowseForDatabase
            // 
            this.btnBrowseForDatabase.Enabled = false;
            this.btnBrowseForDatabase.FlatStyle = FlatStyle.System;
            this.btnBrowseForDatabase.Location = new System.Drawing.Point(344, 24);
            this.btnBrowseForDatabase.Name = "btnBrowseForDatabase";
            this.btnBrowseForDatabase.Size = new System.Drawing.Size(32, 20);
            this.btnBrowseForDatabase.TabIndex = 0;
            this.btnBrowseForDatabase.Text = "...";
            // 
            // btnBackupDatabase
            // 
            this.btnBackupDatabase.Enabled = false;
            this.btnBackupDatabase.FlatStyle = FlatStyle.System;
            this.btnBackupDatabase.Location = new System.Drawing.Point(16, 72);
            this.btnBackupDatabase.Name = "btnBackupDatabase";
            this.btnBackupDatabase.Size = new System.Drawing.Size(88, 24);
            this.btnBackupDatabase.TabIndex = 0;
            this.btnBackupDatabase.Text = "Backup to...";
            // 
            // btnImportDatabase
            // 
            this.btnImportDatabase.Enabled = false;
            this.btnImportDatabase.FlatStyle = FlatStyle.System;
            this.btnImportDatabase.Location = new System.Drawing.Point(16, 264);
            this.btnImportDatabase.Name = "btnImportDatabase";
            this.btnImportDatabase.Size = new System.Drawing.Size(88, 24);
            this.btnImportDatabase.TabIndex = 0;
            this.btnImportDatabase.Text = "Import...";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(112, 72);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(264, 72);
            this.label6.TabIndex = 2;
            this.label6.Text = resources.GetString("label6.Text");
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(112, 152);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(264, 40);
            this.label7.TabIndex = 2;
            this.label7.Text = "Move the DatabaseHelper to another MessageType";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(112, 216);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(264, 40);
            this.label8.TabIndex = 2;
            this.label8.Text = "Compress the DatabaseHelper so that it takes less space on disk and optimize it.";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(112, 264);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(264, 40);
            this.label9.TabIndex = 2;
            this.label9.Text = "Import a backuped data in MyOE.NET";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.FlatStyle = FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(512, 384);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnOk.FlatStyle = FlatStyle.System;
            this.btnOk.Location = new System.Drawing.Point(424, 384);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 24);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "Ok";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pgpConfigPage
            // 
            this.pgpConfigPage.Location = new System.Drawing.Point(0, 0);
            this.pgpConfigPage.Name = "pgpConfigPage";
            this.pgpConfigPage.Size = new System.Drawing.Size(200, 100);
            this.pgpConfigPage.TabIndex = 0;
            // 
            // btnKeyManager
            // 
            this.btnKeyManager.Location = new System.Drawing.Point(0, 0);
            this.btnKeyManager.Name = "btnKeyManager";
            this.btnKeyManager.Size = new System.Drawing.Size(75, 23);
            this.btnKeyManager.TabIndex = 0;
            // 
            // propertyTree
            // 
            this.propertyTree.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.propertyTree.AutoNavigate = true;
            this.propertyTree.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.propertyTree.ImageIndex = 0;
            this.propertyTree.Indent = 19;
            this.propertyTree.Location = new System.Drawing.Point(8, 8);
            this.propertyTree.Name = "propertyTree";
            this.propertyTree.ShowLines = false;
            this.propertyTree.ShowPlusMinus = false;
            this.propertyTree.ShowRootLines = false;
            this.propertyTree.Size = new System.Drawing.Size(592, 368);
            this.propertyTree.SplitterColor = System.Drawing.SystemColors.AppWorkspace;
            this.propertyTree.SplitterLeft = 148;
            this.propertyTree.TabIndex = 2;
            // 
            // propertyTree.PaneNodes
            // 
            this.propertyTree.PaneNodes.Add(this.spamAndPrivacyPane, 0, 3, -1);
            this.propertyTree.PaneNodes.Add(this.synchroPane, 1, 3, -1);
            this.propertyTree.PaneNodes.Add(this.messagePane, 2, 3, -1);
            // 
            // spamAndPrivacyPane
            // 
            this.spamAndPrivacyPane.ImageIndex = 3;
            this.spamAndPrivacyPane.Name = "spamAndPrivacyPane";
            this.spamAndPrivacyPane.SelectedImageIndex = -1;
            this.spamAndPrivacyPane.Text = "Spam and privacy";
            // 
            // spamAndPrivacyPane.PaneNodes
            // 
            this.spamAndPrivacyPane.PaneNodes.Add(this.spamPane, 0, -1, -1);
            this.spamAndPrivacyPane.PaneNodes.Add(this.htmlMailPane, 1, -1, -1);
            // 
            // spamPane
            // 
            this.spamPane.Controls.Add(this.lstSpamFilterPlugins);
            this.spamPane.Controls.Add(this.label16);
            this.spamPane.Controls.Add(this.chkMarkSpamAsRead);
            this.spamPane.Controls.Add(this.chkDetectSpam);
            this.spamPane.Controls.Add(this.label12);
            this.spamPane.ImageIndex = -1;
            this.spamPane.Name = "spamPane";
            this.spamPane.SelectedImageIndex = -1;
            this.spamPane.Text = "Spam filter";
            // 
            // lstSpamFilterPlugins
            // 
            this.lstSpamFilterPlugins.Location = new System.Drawing.Point(16, 136);
            this.lstSpamFilterPlugins.Name = "lstSpamFilterPlugins";
            this.lstSpamFilterPlugins.Size = new System.Drawing.Size(408, 199);
            this.lstSpamFilterPlugins.TabIndex = 4;
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(16, 120);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(264, 16);
            this.label16.TabIndex = 3;
            this.label16.Text = "Available spam filters:";
            // 
			// htmlMailPane
            // 
            this.htmlMailPane.Controls.Add(this.chkBlockImage);
            this.htmlMailPane.Controls.Add(this.label13);
            this.htmlMailPane.Controls.Add(this.chkBlockContentForSpam);
            this.htmlMailPane.Controls.Add(this.label11);
            this.htmlMailPane.ImageIndex = -1;
            this.htmlMailPane.Name = "htmlMailPane";
            this.htmlMailPane.SelectedImageIndex = -1;
            this.htmlMailPane.Text = "HTML mail";
            // 
            // chkBlockContentForSpam
            // 
            this.chkBlockContentForSpam.FlatStyle = FlatStyle.System;
            this.chkBlockContentForSpam.Location = new System.Drawing.Point(40, 80);
            this.chkBlockContentForSpam.Name = "chkBlockContentForSpam";
            this.chkBlockContentForSpam.Size = new System.Drawing.Size(328, 24);
            this.chkBlockContentForSpam.TabIndex = 0;
            this.chkBlockContentForSpam.Text = "...even for message marked as spam";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(8, 120);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(424, 56);
            this.label11.TabIndex = 2;
            this.label11.Text = resources.GetString("label11.Text");
            // 
            // synchroPane
            // 
            this.synchroPane.ImageIndex = 3;
            this.synchroPane.Name = "synchroPane";
            this.synchroPane.SelectedImageIndex = -1;
            this.synchroPane.Text = "Synchronization";
            // 
            // synchroPane.PaneNodes
            // 
            this.synchroPane.PaneNodes.Add(this.mailPane, 0, -1, -1);
            this.synchroPane.PaneNodes.Add(this.newsPane, 1, -1, -1);
            // 
            // mailPane
            // 
            this.mailPane.Controls.Add(this.chkSynchronizeMail);
            this.mailPane.Controls.Add(this.label1);
            this.mailPane.Controls.Add(this.txtSyncMailValue);
            this.mailPane.Controls.Add(this.lstServerList);
            this.mailPane.Controls.Add(this.chkSyncUseDefault);
            this.mailPane.Controls.Add(this.label3);
            this.mailPane.Controls.Add(this.txtSyncValue);
            this.mailPane.Controls.Add(this.label4);
            this.mailPane.ImageIndex = -1;
            this.mailPane.Name = "mailPane";
            this.mailPane.SelectedImageIndex = -1;
            this.mailPane.Text = "Mail";
            // 
            // newsPane
            // 
            this.newsPane.Controls.Add(this.chkSynchronizeNews);
            this.newsPane.Controls.Add(this.txtSyncRssValue);
            this.newsPane.Controls.Add(this.label2);
            this.newsPane.ImageIndex = -1;
            this.newsPane.Name = "newsPane";
            this.newsPane.SelectedImageIndex = -1;
            this.newsPane.Text = "RSS";
            // 
			// messagePane
            // 
            this.messagePane.ImageIndex = 3;
            this.messagePane.Name = "messagePane";
            this.messagePane.SelectedImageIndex = -1;
            this.messagePane.Text = "Message";
            // 
            // messagePane.PaneNodes
            // 
            this.messagePane.PaneNodes.Add(this.encodingPane, 0, -1, -1);
            // 
            // encodingPane
            // 
            this.encodingPane.Controls.Add(this.lstEncodings);
            this.encodingPane.Controls.Add(this.label10);
            this.encodingPane.ImageIndex = -1;
            this.encodingPane.Name = "encodingPane";
            this.encodingPane.SelectedImageIndex = -1;
            this.encodingPane.Text = "Encoding";
            // 
            // databasePane
            // 
            this.databasePane.Controls.Add(this.label5);
            this.databasePane.Controls.Add(this.txtCurrentDatabase);
            this.databasePane.Controls.Add(this.btnCompressDatabase);
            this.databasePane.Controls.Add(this.btnMoveDatabase);
            this.databasePane.Controls.Add(this.btnBrowseForDatabase);
            this.databasePane.Controls.Add(this.btnBackupDatabase);
            this.databasePane.Controls.Add(this.btnImportDatabase);
            this.databasePane.Controls.Add(this.label6);
            this.databasePane.Controls.Add(this.label7);
            this.databasePane.Controls.Add(this.label8);
            this.databasePane.Controls.Add(this.label9);
            this.databasePane.ImageIndex = -1;
            this.databasePane.Name = "databasePane";
            this.databasePane.SelectedImageIndex = -1;
            this.databasePane.Text = "Database";
            // 
            // ConfigurationDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(602, 415);
            this.Controls.Add(this.propertyTree);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationDialog";
            this.Text = "Preferences...";
            this.Load += new System.EventHandler(this.ConfigurationDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.propertyTree)).EndInit();
            this.propertyTree.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spamAndPrivacyPane)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spamPane)).EndInit();
            this.spamPane.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.htmlMailPane)).EndInit();
            this.htmlMailPane.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.synchroPane)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mailPane)).EndInit();
            this.mailPane.ResumeLayout(false);
            this.mailPane.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.newsPane)).EndInit();
            this.newsPane.ResumeLayout(false);
            this.newsPane.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.messagePane)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.encodingPane)).EndInit();
            this.encodingPane.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.databasePane)).EndInit();
            this.databasePane.ResumeLayout(false);
            this.databasePane.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private void ConfigurationDialog_Load(object sender, System.EventArgs e)
        {
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // The dialog's own parameters are written first, then each plugin pane's, then the
            // encoding list. Nothing is persisted through this path on Cancel.
            ParameterAttribute.SetAllValues(this);

			// Plugin panes are saved in the order they were added in the constructor, after the
			// dialog's own fields.
			foreach (object o in _usercontrollist)
			{
				ParameterAttribute.SetAllValues(o);
			}

            // If BuildEncodingList throws, the parameters above are already written but Close is
            // not reached.
            this.SaveEncodingList();
            this.Close();
        }
    
        private void SaveEncodingList()
        {
            // The right-hand items are strings, because the constructor only ever adds strings to
            // either list. The typed ToArray call below needs that to succeed.
            ArrayList connames = new ArrayList(this.lstEncodings.DestItems.Count);

            foreach (object connam in this.lstEncodings.DestItems)
            {
                connames.Add(connam);
            }

            // The right-hand list is stored in its displayed order, which becomes the encoding
            // priority.
            global::Global.Parameter["encodings"] = 
                    this.BuildEncodingList(
                            (string[]) connames.ToArray(typeof(string))
                    );
        }

        private void chkSynchronizeMail_CheckedChanged(object sender, System.EventArgs e)
        {
            // The interval box is editable only while its checkbox is checked.
            this.txtSyncMailValue.Enabled =
                this.chkSynchronizeMail.Checked;
        }

        private void chkSynchronizeNews_CheckedChanged(object sender, System.EventArgs e)
        {
            this.txtSyncRssValue.Enabled = 
                this.chkSynchronizeNews.Checked;
        }


        private void lstServerList_SelectionChanged(object sender, MyOE.UI.Controls.ListCtrlEventArgs e)
        {
            // This box is enabled on the first selection. Nothing in this dialog disables it
            // again.
            this.chkSyncUseDefault.Enabled = true;

            // Only the first selected server is shown. The per-server interval lives on the
            // ServerItem, not in Global.Parameter.
            ServerItem item = e.Selection[0] as ServerItem;
            // A selection that is not a ServerItem leaves both controls as they were.
            if (item != null)
            {

                // "use default" is inferred by comparing the server's interval, as text, with the
                // current mail interval box. A value of 300 matches only the text "300", not
                // "0300".
                if (item.CheckServerEveryNthSeconds.ToString() ==
                    this.txtSyncMailValue.Text)
                {
                    // Setting Text raises txtSyncValue_TextChanged, which writes the same value
                    // back to the server item and the database.
                    this.txtSyncValue.Text = item.CheckServerEveryNthSeconds.ToString();
                    // If this changes Checked, chkSyncUseDefault_CheckedChanged runs and disables
                    // txtSyncValue. For example, with a mail box of "300" and a server interval of
                    // 300, the box ends up showing 300 and locked.
                    this.chkSyncUseDefault.Checked = true;
                }
                else
                {
                    // This also raises txtSyncValue_TextChanged, which commits the unchanged
                    // interval back to the server.
                    this.txtSyncValue.Text = item.CheckServerEveryNthSeconds.ToString();
                    // Unchecking leaves txtSyncValue enabled, so this server's own interval can be
                    // edited.
                    this.chkSyncUseDefault.Checked = false;
                }
            }
        }

        /// <summary>
        /// Unchecking "use default" only unlocks the box. It does not copy the default interval
        /// into it.
        /// </summary>
        private void chkSyncUseDefault_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.chkSyncUseDefault.Checked)
            {
                // Copying the text commits the default to the selected server through
                // txtSyncValue_TextChanged. For example, a mail box of "600" on a server set to
                // 300 changes that server to 600 and saves it. This holds only if the text parses
                // as an integer.
                this.txtSyncValue.Text = this.txtSyncMailValue.Text;
                this.txtSyncValue.Enabled = false;
            }
            else
            {
                this.txtSyncValue.Enabled = true;
            }
                
        }

        /// <summary>
        /// Each valid edit is saved to the database at once, not on Ok, so Cancel does not undo it.
        /// Non-numeric text or the lack of a ServerItem throws inside the try, and nothing is
        /// saved.
        /// </summary>
        private void txtSyncValue_TextChanged(object sender, System.EventArgs e)
        {
                // This runs on every text change, including the copies made by the selection and
                // checkbox handlers.
                ServerItem item = this.lstServerList.Selection[0] as ServerItem;

                try
                {
                    // Any integer is accepted, so "0" or "-5" are committed as they are. Text like
                    // "12a" makes Parse throw, and the catch skips the commit.
                    int value = int.Parse(txtSyncValue.Text);
                    item.CheckServerEveryNthSeconds = value;
                    item.Commit();
                }
                catch 
                {}
        }
        #region Spam stuff

        /// <summary>
        /// Marking spam as read only applies while detection is on, so its box follows
        /// chkDetectSpam.
        /// </summary>
        private void chkDetectSpam_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only Enabled is toggled. The Checked state of chkMarkSpamAsRead stays as it was
            // while the box is disabled.
            if (this.chkDetectSpam.Checked)
            {
                this.chkMarkSpamAsRead.Enabled = true;
            }
            else
            {
                this.chkMarkSpamAsRead.Enabled = false;
            }
        }

        private void chkMarkSpamAsRead_CheckedChanged(object sender, System.EventArgs e)
        {
        
        }
		#endregion


        private void lstServerList_Load(object sender, System.EventArgs e)
        {
        }

        private void label12_Click(object sender, System.EventArgs e)
        {
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show(this, "Not yet implemented... key generation is still buggy! :(");
        }

        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// This box is bound to "content.allow.all", so checked means external content is allowed.
        /// The spam exception is offered only while content is allowed.
        /// </summary>
        private void chkBlockImage_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only the enabled state follows. The Checked value of chkBlockContentForSpam is left
            // unchanged when external content is disallowed.
            chkBlockContentForSpam.Enabled = chkBlockImage.Checked;
        }
    }
}
