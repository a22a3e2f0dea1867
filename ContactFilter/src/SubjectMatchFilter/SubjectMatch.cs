/*
 * Matches messages whose subject fits a wildcard pattern kept in the Parameter store; Pane shows
 * an edit box that writes each text change back to the pattern.
 */
using System;
using MyOE.Plugins;
using MyOE.Data.Messages;
using System.Windows.Forms;


namespace SubjectMatchFilter
{
	public class SubjectMatch : MatchFilter, IPaneGUIProvider
	{
		public SubjectMatch()
			: base()
		{
		}

		public override string Description
		{
			get {
				return "Message with \"" + MatchingText + "\" in the subject";
			}
		}

		public override bool Match(IMessageItem item)
		{
			// Uses the case-insensitive overload and treats a missing subject as empty. Example:
			// pattern "re: *" lowercases to itself, matches the prefix, reaches the trailing star
			// and accepts "RE: Hello".
			return Common.Wildcard.Match(MatchingText, item.Subject ?? string.Empty);
		}

		#region IItemFilterProvider Members

		public override string Title
		{
			get { return Description; }
		}

		public string MatchingText
		{
			get
			{
				return Parameter["matchingtext"];
			}
			set
			{
				Parameter["matchingtext"] = value;
			}
		}
		#endregion
		#region IPaneGUIProvider Members

		public System.Windows.Forms.UserControl Pane
		{
			get
			{
				Common.MatchEditBoxPanel pane = new Common.MatchEditBoxPanel();
				pane.Label = "Message with the following subject: (wildcards)";
				pane.Text = MatchingText;
				pane.Content.TextChanged += new EventHandler(Content_TextChanged);
				pane.Content.GotFocus += delegate(object sender, EventArgs e)
				{
					if (PaneChange != null)
						PaneChange(this, EventArgs.Empty);
				};
				return pane;
			}
		}

		public event EventHandler PaneChange;

		/// <summary>
		/// Stores the box text as the pattern on each change and notifies listeners.
		/// </summary>
		private void Content_TextChanged(object sender, EventArgs e)
		{
			System.Windows.Forms.TextBox ctl = sender as System.Windows.Forms.TextBox;

			MatchingText = ctl.Text;

			if (PaneChange != null)
				PaneChange(this, EventArgs.Empty);
		}
		#endregion

	}
}
