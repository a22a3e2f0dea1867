using System.Drawing;
using System.Windows.Forms;

namespace MyOE.Data
{
	/// <summary>
	/// Lays out the dialogs built in code: labelled rows down a panel and a strip of buttons at the
	/// foot of the form.
	/// </summary>
	internal static class DialogLayout
	{
		/// <summary>
		/// Puts a label and the control on the row at y, the control stretched to the panel's
		/// right edge, and moves y below it.
		/// </summary>
		public static T Row<T>(Control panel, string label, T c, ref int y) where T : Control
		{
			panel.Controls.Add(new Label { Text = label, Left = 8, Top = y + 3, Width = 100 });
			c.SetBounds(112, y, panel.ClientSize.Width - 120, c.Height);
			c.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			panel.Controls.Add(c);
			y += c.Height + 6;
			return c;
		}

		public static TextBox Text(bool multiline)
		{
			return new TextBox { Multiline = multiline, Height = multiline ? 70 : 20, ScrollBars = multiline ? ScrollBars.Vertical : ScrollBars.None, AcceptsReturn = multiline };
		}

		/// <summary>
		/// The form's button strip; buttons run from its right edge.
		/// </summary>
		public static FlowLayoutPanel Foot(Form f)
		{
			FlowLayoutPanel p = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
			f.Controls.Add(p);
			return p;
		}

		public static Button Button(Control strip, string text, System.EventHandler click)
		{
			Button b = new Button { Text = text, AutoSize = true };
			if (click != null)
				b.Click += click;
			strip.Controls.Add(b);
			return b;
		}

		/// <summary>
		/// OK runs save, then closes the form with DialogResult.OK, shown modal or not; Cancel
		/// closes it without saving.
		/// </summary>
		public static void OkCancel(Form f, MethodInvoker save)
		{
			FlowLayoutPanel p = Foot(f);
			f.CancelButton = Button(p, "Cancel", delegate { f.DialogResult = DialogResult.Cancel; f.Close(); });
			f.AcceptButton = Button(p, "OK", delegate { save(); f.DialogResult = DialogResult.OK; f.Close(); });
		}

		/// <summary>
		/// The number shown, as typed or chosen: Mono's NumericUpDown drops the first edit after the
		/// program sets its value, so its text, not its Value, holds what the user typed.
		/// </summary>
		public static int Number(NumericUpDown n)
		{
			int value;
			int.TryParse(n.Text, out value);
			return value;
		}

		public static void Setup(Form f, string title, int width, int height)
		{
			f.Text = title;
			f.ClientSize = new Size(width, height);
			f.StartPosition = FormStartPosition.CenterParent;
			f.ShowInTaskbar = false;
			f.MinimizeBox = false;
		}
	}
}
