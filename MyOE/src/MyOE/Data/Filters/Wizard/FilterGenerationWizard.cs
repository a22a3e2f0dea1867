/*
 * Builds a form for creating a message filter from plugins. The constructor asks each plugin
 * generator type for match filters built from the given messages, and instantiates each plugin
 * action type, keeping those that accept the given item. Each candidate becomes a radio panel
 * stacked on the match page or the effect page. CurrentMatch and CurrentAction then return the
 * value of the checked panel on each page, or null when none is checked.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using MyOE.Plugins;
using MyOE.Controls;
using MyOE.Data.Messages;
using System.Drawing.Design;

using MyOE.UI.Controls;
namespace MyOE.Data.Filters.Wizard
{
	public class FilterGenerationWizard : System.Windows.Forms.Form
	{
        private CristiPotlog.Controls.Wizard wizard;
        private CristiPotlog.Controls.WizardPage matchPage;
        private CristiPotlog.Controls.WizardPage effectPage;
        private System.Windows.Forms.Panel effectPanel;
        private System.Windows.Forms.Panel matchPanel;
        private CristiPotlog.Controls.WizardPage finishPage;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Scans the match panel's children in order and returns the first checked one's value; a
        /// child that is not a RadioPanel would make the foreach cast throw.
        /// </summary>
        public MatchFilter CurrentMatch
        {
            get 
            {
                foreach (RadioPanel rp in this.matchPanel.Controls)
                {
                    if (rp.Checked)
                    {
                        return (MatchFilter)rp.CurrentValue;
                    }
                }

                return null;
            }
        }

        public FilterAction CurrentAction
        {
            get 
            {
                foreach (RadioPanel rp in this.effectPanel.Controls)
                {
                    if (rp.Checked)
                    {
                        return (FilterAction)rp.CurrentValue;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so matchPanel and effectPanel exist
        /// before panels are added to them.
        /// </summary>
        public FilterGenerationWizard(IMessageItem[] msg, IItem item) : this()
        {
            // All match panels share this CheckManager, while the action panels below share a
            // separate one.
            CheckManager cm = new CheckManager();
            foreach (Type t in Plugins.PluginManager.FilterGeneratorType)
            {
                try
                {
                    // The generator is created with no constructor arguments. The outer catch
                    // means a type that fails to create or generate is skipped and the remaining
                    // types are still tried.
                    IMatchFilterGenerator generator = (IMatchFilterGenerator)t.Assembly.CreateInstance(t.FullName, false, BindingFlags.CreateInstance, null, new object[0], null, null);
                    MatchFilter[] filters = generator.GenerateMatchFilters(msg);
                    foreach (MatchFilter filter in filters)
                    {
                        RadioPanel rp = null;
                        try
                        {
                            // A filter that supplies its own pane is shown with it; any other
                            // filter gets a panel labelled with its Title.
                            if (filter is IPaneGUIProvider)
                            {
                                rp = new RadioPanel((filter as IPaneGUIProvider), filter, cm);
                            }
                            else
                            {
                                rp = new RadioPanel(filter.Title, filter, cm);
                            }
                            rp.Tag = filter;
                            rp.Dock = DockStyle.Top;
                            this.matchPanel.Controls.Add(rp);
                            // The count is taken after the add, so the first panel added
                            // successfully is pre-checked. If the first filter's panel throws, the
                            // next one that succeeds becomes checked instead.
                            if (this.matchPanel.Controls.Count == 1)
                            {
                                rp.Checked = true;
                            }
                        }
                        catch{}
                    }
                }
                catch {}
            }

            CheckManager actionManager = new CheckManager();
            foreach (Type t in Plugins.PluginManager.FilterActionType)
            {
                FilterAction filter = (FilterAction)t.Assembly.CreateInstance(t.FullName, false, BindingFlags.CreateInstance, null, new object[0], null, null);
                // With a null item every action is kept, but FromIItem is still called first. This
                // loop has no catch, so an exception here leaves the constructor.
                if (filter.FromIItem(item) || item == null)
                {
                    RadioPanel rp = null;
                    if (filter is IPaneGUIProvider)
                    {
                        rp = new RadioPanel(filter, filter, actionManager);
                    }
                    else
                    {
                        rp = new RadioPanel(filter.GetDescription(), filter, actionManager);
                    }
                    rp.Text = filter.GetDescription();
                    rp.Tag = filter;
                    rp.Dock = DockStyle.Top;
                    // The count is taken before the add, so a count of zero marks the first action
                    // panel.
                    if (this.effectPanel.Controls.Count == 0)
                    {
                        rp.Checked = true;
                    }
                    this.effectPanel.Controls.Add(rp);
                }
            }
        }


		public FilterGenerationWizard()
		{
			//
			// Required for Windows Form Designer support
			//
            InitializeComponent();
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
            this.wizard = new CristiPotlog.Controls.Wizard();
            this.matchPage = new CristiPotlog.Controls.WizardPage();
            this.matchPanel = new System.Windows.Forms.Panel();
            this.effectPage = new CristiPotlog.Controls.WizardPage();
            this.effectPanel = new System.Windows.Forms.Panel();
            this.finishPage = new CristiPotlog.Controls.WizardPage();
            this.wizard.SuspendLayout();
            this.matchPage.SuspendLayout();
            this.effectPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard
            // 
            this.wizard.Controls.Add(this.matchPage);
            this.wizard.Controls.Add(this.finishPage);
            this.wizard.Controls.Add(this.effectPage);
            this.wizard.HeaderImage = global::MyOE.Properties.Resources.header;
            this.wizard.Location = new System.Drawing.Point(0, 0);
            this.wizard.Name = "wizard";
            this.wizard.Pages.AddRange(new CristiPotlog.Controls.WizardPage[] {
            this.matchPage,
            this.effectPage,
            this.finishPage});
            this.wizard.Size = new System.Drawing.Size(518, 377);
            this.wizard.TabIndex = 0;
            this.wizard.WelcomeImage = global::MyOE.Properties.Resources.welcome;
            // 
            // matchPage
            // 
            this.matchPage.Controls.Add(this.matchPanel);
            this.matchPage.Description = "Please select the message that you want to be impacted by this new message filte" +
                "r";
            this.matchPage.Location = new System.Drawing.Point(0, 0);
            this.matchPage.Name = "matchPage";
            this.matchPage.Size = new System.Drawing.Size(518, 329);
            this.matchPage.TabIndex = 10;
            this.matchPage.Title = "Selection matching rules";
            // 
            // matchPanel
            // 
            this.matchPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.matchPanel.AutoScroll = true;
            this.matchPanel.Location = new System.Drawing.Point(12, 69);
            this.matchPanel.Name = "matchPanel";
            this.matchPanel.Size = new System.Drawing.Size(494, 257);
            this.matchPanel.TabIndex = 0;
            // 
            // effectPage
            // 
            this.effectPage.Controls.Add(this.effectPanel);
            this.effectPage.Description = "Once a mail has matched the rules we need to apply some effect on it...";
            this.effectPage.Location = new System.Drawing.Point(0, 0);
            this.effectPage.Name = "effectPage";
            this.effectPage.Size = new System.Drawing.Size(428, 193);
            this.effectPage.TabIndex = 11;
            this.effectPage.Title = "Choose the effect to apply...";
            // 
            // effectPanel
            // 
            this.effectPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.effectPanel.AutoScroll = true;
            this.effectPanel.Location = new System.Drawing.Point(12, 67);
            this.effectPanel.Name = "effectPanel";
            this.effectPanel.Size = new System.Drawing.Size(404, 123);
            this.effectPanel.TabIndex = 0;
            // 
            // finishPage
            // 
            this.finishPage.Description = "You\'ve now configured a filter for MyOE. You can filter mail from any folder by " +
                "right clicking on the folder. From now incoming mail will be filtered using this" +
                " new rule.";
            this.finishPage.Location = new System.Drawing.Point(0, 0);
            this.finishPage.Name = "finishPage";
            this.finishPage.Size = new System.Drawing.Size(518, 305);
            this.finishPage.Style = CristiPotlog.Controls.WizardPageStyle.Finish;
            this.finishPage.TabIndex = 12;
            this.finishPage.Title = "Congratulations";
            // 
            // FilterGenerationWizard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(518, 377);
            this.Controls.Add(this.wizard);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterGenerationWizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Filter generation";
            this.wizard.ResumeLayout(false);
            this.matchPage.ResumeLayout(false);
            this.effectPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
