// Stands in for the CristiPotlog.Controls wizard that MyOE's filter generation wizard uses: pages
// shown one at a time with Back, Next, Finish and Cancel; Finish ends the form with DialogResult.OK.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CristiPotlog.Controls
{
	public enum WizardPageStyle
	{
		Standard,
		Finish
	}

	/// <summary>A page: a header with title, description and header image, or, for the Finish
	/// style, the welcome image at the left with the title and description beside it.</summary>
	public class WizardPage : Panel
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public WizardPageStyle Style { get; set; }

		public WizardPage()
		{
			ResizeRedraw = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Wizard w = Parent as Wizard;
			if (Style == WizardPageStyle.Finish)
			{
				g.FillRectangle(Brushes.White, ClientRectangle);
				if (w != null && w.WelcomeImage != null)
					g.DrawImage(w.WelcomeImage, 0, 0, 164, Height);
				using (Font f = new Font(Font.FontFamily, 12, FontStyle.Bold))
					g.DrawString(Title, f, Brushes.Black, new RectangleF(176, 12, Width - 188, 48));
				g.DrawString(Description, Font, Brushes.Black, new RectangleF(176, 64, Width - 188, Height - 76));
				return;
			}
			g.FillRectangle(Brushes.White, 0, 0, Width, 64);
			ControlPaint.DrawBorder3D(g, 0, 62, Width, 2, Border3DStyle.Etched, Border3DSide.Top);
			if (w != null && w.HeaderImage != null)
				g.DrawImage(w.HeaderImage, Width - 60, 6, 52, 52);
			using (Font f = new Font(Font, FontStyle.Bold))
				g.DrawString(Title, f, Brushes.Black, 12, 8);
			g.DrawString(Description, Font, Brushes.Black, new RectangleF(24, 26, Width - 92, 36));
		}
	}

	public class Wizard : Control
	{
		List<WizardPage> pages = new List<WizardPage>();
		Panel bar = new Panel();
		Button back = new Button(), next = new Button(), finish = new Button(), cancel = new Button();
		int current = -1;

		public Wizard()
		{
			bar.Dock = DockStyle.Bottom;
			bar.Height = 48;
			int x = 0;
			foreach (Button b in new Button[] { cancel, finish, next, back })
			{
				b.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				b.Size = new Size(75, 23);
				x += b == back ? 75 : 83;
				b.Location = new Point(bar.Width - 8 - x, 14);
				bar.Controls.Add(b);
			}
			back.Text = "< &Back";
			next.Text = "&Next >";
			finish.Text = "&Finish";
			cancel.Text = "Cancel";
			back.Click += delegate { ShowPage(current - 1); };
			next.Click += delegate { ShowPage(current + 1); };
			finish.Click += delegate { FindForm().DialogResult = DialogResult.OK; };
			cancel.Click += delegate { FindForm().DialogResult = DialogResult.Cancel; };
			Controls.Add(bar);
		}

		public List<WizardPage> Pages
		{
			get { return pages; }
		}

		/// <summary>Drawn at the right of the standard pages' header.</summary>
		public Image HeaderImage { get; set; }

		/// <summary>Drawn at the left of the Finish pages.</summary>
		public Image WelcomeImage { get; set; }

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if (current < 0 && pages.Count > 0)
				ShowPage(0);
		}

		void ShowPage(int index)
		{
			current = index;
			foreach (WizardPage p in pages)
				p.Visible = false;
			WizardPage page = pages[index];
			page.Dock = DockStyle.Fill;
			page.Visible = true;
			page.BringToFront();
			back.Enabled = index > 0;
			next.Enabled = index < pages.Count - 1;
			finish.Enabled = !next.Enabled;
			(next.Enabled ? next : finish).Focus();
		}
	}
}
