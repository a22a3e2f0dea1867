/*
 * Filters mail by one address in a chosen header field. The address and the field number live in
 * the Parameter store, and Match hands the comparison to Util.Match. Pane shows an edit box whose
 * text is written straight back as the address.
 */
using System;
using MyOE.Plugins;
using MyOE.Data.Messages;
using System.Windows.Forms;
using Common;

namespace MailListFilter
{
	public class MailListFilter : MatchFilter, IPaneGUIProvider
	{
		public MailListFilter()
			: base()
		{
		}

		public string MatchingMail
		{
			get
			{
				return Parameter["message.mailaddress"];
			}
			set
			{
				Parameter["message.mailaddress"] = value;
			}
		}

		public Common.Util.MatchField MatchField
		{
			get
			{
				try
				{
					// An unparsable stored number falls back to From without rewriting the stored
					// value.
					return (Common.Util.MatchField)int.Parse(Parameter["mail.matchfield"]);
				}
				catch (Exception)
				{
					return Common.Util.MatchField.From;
				}
			}
			set
			{
				Parameter["mail.matchfield"] = ((int)value).ToString();
			}
		}

		public override string Description
		{
			get
			{
				return "Message " + Util.GetMatchFieldDescription(MatchField) + " "+ MatchingMail;
			}
		}

		public override bool Match(IMessageItem item)
		{
			// Non-mail items never match, whatever the address.
			if (!item.IsMail) return false;
			// Reads the same key that MatchingMail wraps.
			if (Util.Match(item, MatchField, Parameter["message.mailaddress"]))
				return true;
			
			return false;
		}

		#region IItemFilterProvider Members

		public override string Title
		{
			get { return "Message " + Util.GetMatchFieldDescription(MatchField) + " " + MatchingMail; }
		}

		#endregion

		#region IPaneGUIProvider Members

		public UserControl Pane
		{
			get
			{
				MatchEditBoxPanel pane = new MatchEditBoxPanel();
				pane.Label = "Message " + Util.GetMatchFieldDescription(MatchField) + ":";
				pane.Text = MatchingMail;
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
		/// Every text change stores the new text and raises PaneChange, so the filter follows the
		/// box's current contents.
		/// </summary>
		private void Content_TextChanged(object sender, EventArgs e)
		{
			System.Windows.Forms.TextBox ctl = sender as System.Windows.Forms.TextBox;

			MatchingMail = ctl.Text;

			if (PaneChange != null)
				PaneChange(this, EventArgs.Empty);
		}

		#endregion

	}
}
