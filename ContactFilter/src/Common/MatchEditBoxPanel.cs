/*
 * Stacks a caption over a text box in a 300 by 48 pixel control; both stretch with its width.
 */
using System.Windows.Forms;

namespace Common
{
	/// <summary>
	/// A caption over a text box holding the text a filter matches.
	/// </summary>
	public class MatchEditBoxPanel : UserControl
	{
		private System.Windows.Forms.Label lblCaption = new System.Windows.Forms.Label();
		public TextBox Content = new TextBox();

		public MatchEditBoxPanel()
		{
			lblCaption.SetBounds(0, 0, 300, 20);
			Content.SetBounds(0, 24, 300, 20);
			lblCaption.Anchor = Content.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(lblCaption);
			Controls.Add(Content);
			Size = new System.Drawing.Size(300, 48);
		}

		public string Label
		{
			get { return lblCaption.Text; }
			set { lblCaption.Text = value; }
		}

		/// <summary>
		/// Hides the control's own Text, so Text reads and writes the box's contents while Label
		/// holds the caption.
		/// </summary>
		public new string Text
		{
			get { return Content.Text; }
			set { Content.Text = value; }
		}
	}
}
