using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BalloonLibrary
{
	/// <summary>
	/// Side or corner of the owner form that the balloon's pointer aims at.
	/// </summary>
	[Flags]
	public enum AnchorStyles
	{
		Top = 1,
		Bottom = 2,
		Left = 4,
		Right = 8
	}

	/// <summary>
	/// Borderless rounded window with a pointer, placed at a spot of its owner and shown without a
	/// frame; a small close button sits in its top right corner. The pointer is at the bottom
	/// unless the target is on the owner's top edge. Subclasses put their content in InnerRectangle,
	/// which keeps a 7 pixel margin inside the body.
	/// </summary>
	public class BalloonForm : Form
	{
		private const int Border = 7, Pointer = 20, Radius = 16, TipInset = 30;

		private Rectangle _innerRectangle;
		private Size _targetPointOffset;
		private Form _owner;
		private AnchorStyles _anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		private GraphicsPath _outline;
		private EventHandler _follow;
		// Made before the base constructor runs, which may already raise OnSizeChanged.
		private Label _closeButton = new Label();

		public event EventHandler CloseButtonClicked;

		public BalloonForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = SystemColors.Info;
			// Sizes follow InnerRectangle; scaling to the system font would break that link.
			AutoScale = false;
			_closeButton.Text = "x";
			_closeButton.TextAlign = ContentAlignment.MiddleCenter;
			_closeButton.Size = new Size(14, 14);
			_closeButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			_closeButton.Cursor = Cursors.Hand;
			_closeButton.Click += delegate
			{
				if (CloseButtonClicked != null)
					CloseButtonClicked(this, EventArgs.Empty);
			};
			Controls.Add(_closeButton);
		}

		/// <summary>
		/// Content area; setting it sizes the balloon to the rectangle plus the margin and the
		/// pointer, and keeps the pointer on its target.
		/// </summary>
		public Rectangle InnerRectangle
		{
			get { return _innerRectangle; }
			set
			{
				_innerRectangle = value;
				ClientSize = new Size(value.Right + Border, value.Bottom + Border + Pointer);
				UpdatePosition();
			}
		}

		/// <summary>
		/// Shift of the pointer's target from the owner's anchored corner.
		/// </summary>
		public Size TargetPointOffset
		{
			get { return _targetPointOffset; }
			set
			{
				_targetPointOffset = value;
				UpdatePosition();
			}
		}

		/// <summary>
		/// Attaches the balloon to its owner; it follows the owner when it moves or resizes.
		/// </summary>
		public void Create(Form owner, AnchorStyles anchor)
		{
			_owner = owner;
			_anchor = anchor;
			Owner = owner;
			_follow = delegate { UpdatePosition(); };
			owner.Move += _follow;
			owner.Resize += _follow;
			_closeButton.BringToFront();
			CreatePath();
			UpdatePosition();
		}

		/// <summary>
		/// Rebuilds the outline and the window shape for the current size.
		/// </summary>
		public void CreatePath()
		{
			_outline = BuildPath(Width - 1, Height - 1);
			Region = new Region(BuildPath(Width, Height));
			_closeButton.Location = new Point(Width - 16, (_anchor & AnchorStyles.Top) != 0 ? Pointer + 1 : 1);
			Invalidate();
		}

		private bool PointerUp
		{
			get { return (_anchor & AnchorStyles.Top) != 0; }
		}

		private int TipX(int width)
		{
			return (_anchor & AnchorStyles.Right) != 0 ? width - TipInset : TipInset;
		}

		private GraphicsPath BuildPath(int w, int h)
		{
			int top = PointerUp ? Pointer : 0, bottom = PointerUp ? h : h - Pointer, x = TipX(w);
			GraphicsPath path = new GraphicsPath();
			path.AddArc(0, top, Radius, Radius, 180, 90);
			if (PointerUp)
				path.AddLines(new Point[] { new Point(x - 10, top), new Point(x, 0), new Point(x + 10, top) });
			path.AddArc(w - Radius, top, Radius, Radius, 270, 90);
			path.AddArc(w - Radius, bottom - Radius, Radius, Radius, 0, 90);
			if (!PointerUp)
				path.AddLines(new Point[] { new Point(x + 10, bottom), new Point(x, h), new Point(x - 10, bottom) });
			path.AddArc(0, bottom - Radius, Radius, Radius, 90, 90);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Moves the balloon so that its pointer tip lands on the owner's anchored corner (or edge
		/// middle) shifted by TargetPointOffset.
		/// </summary>
		private void UpdatePosition()
		{
			if (_owner == null)
				return;
			Rectangle o = _owner.Bounds;
			int x = (_anchor & AnchorStyles.Right) != 0 ? o.Right : (_anchor & AnchorStyles.Left) != 0 ? o.Left : o.Left + o.Width / 2;
			int y = (_anchor & AnchorStyles.Bottom) != 0 ? o.Bottom : PointerUp ? o.Top : o.Top + o.Height / 2;
			Location = new Point(x + _targetPointOffset.Width - TipX(Width), y + _targetPointOffset.Height - (PointerUp ? 0 : Height));
		}

		protected override void Dispose(bool disposing)
		{
			if (_owner != null)
			{
				_owner.Move -= _follow;
				_owner.Resize -= _follow;
			}
			base.Dispose(disposing);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			CreatePath();
			base.OnSizeChanged(e);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			UpdatePosition();
			base.OnVisibleChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.Clear(BackColor);
			if (_outline != null)
				e.Graphics.DrawPath(SystemPens.ControlDarkDark, _outline);
			base.OnPaint(e);
		}
	}
}
