/*
 * Paints the highlight and background look through two private primitives: Back fills a rectangle
 * with a two-colour vertical gradient, Border outlines it with a one-pixel pen. The public methods
 * only pick the colours, most of them from the shared colour table, and callers pair a back with a
 * border for one item state, back first so the outline lands on top of the fill, as
 * DrawSelectedItem does.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MyOE.UI.Helper
{
	/// <summary>
	/// The program's look: vertical gradients (light at the top) with a darker one-pixel border,
	/// in the toolstrip colours or an item's own colour.
	/// </summary>
	public static class MyOERenderer
	{
		/// <summary>
		/// Public and shared by every method here, so replacing it changes the colours of
		/// everything drawn afterwards.
		/// </summary>
		public static ProfessionalColorTable ColorsTable = new ProfessionalColorTable();

		private static void Back(Graphics g, Rectangle rect, Color top, Color bottom)
		{
			using (LinearGradientBrush brush = new LinearGradientBrush(rect, top, bottom, LinearGradientMode.Vertical))
				g.FillRectangle(brush, rect);
		}

		private static void Border(Graphics g, Rectangle rect, Color color)
		{
			// DrawRectangle covers one pixel more than the width and height it gets, so both are
			// cut by one: a 20×10 rect is outlined from (X,Y) to (X+19,Y+9), exactly over the
			// filled area.
			using (Pen pen = new Pen(color))
				g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
		}

		public static void DrawGradientBack(Graphics g, Rectangle rect, Color color)
		{
			Back(g, rect, ControlPaint.LightLight(color), color);
		}

		public static void DrawGradientBorder(Graphics g, Rectangle rect, Color color)
		{
			Border(g, rect, ControlPaint.Dark(color));
		}

		public static void DrawGradientBackSelected(Graphics g, Rectangle rect)
		{
			DrawGradientBack(g, rect, ColorsTable.ButtonSelectedGradientEnd);
		}

		public static void DrawGradientBorderSelected(Graphics g, Rectangle rect)
		{
			Border(g, rect, ColorsTable.ButtonSelectedBorder);
		}

		public static void DrawGradientBackHighlighted(Graphics g, Rectangle rect)
		{
			Back(g, rect, Color.White, ColorsTable.ButtonSelectedHighlight);
		}

		public static void DrawGradientBorderHighlighted(Graphics g, Rectangle rect)
		{
			Border(g, rect, ColorsTable.ButtonSelectedHighlightBorder);
		}

		public static void DrawGradientBackHighlightSelected(Graphics g, Rectangle rect)
		{
			DrawGradientBack(g, rect, ColorsTable.ButtonPressedGradientEnd);
		}

		public static void DrawGradientBorderHighlightSelected(Graphics g, Rectangle rect)
		{
			Border(g, rect, ColorsTable.ButtonPressedBorder);
		}

		public static void DrawSelectedItem(Graphics g, Rectangle rect)
		{
			DrawGradientBackSelected(g, rect);
			DrawGradientBorderSelected(g, rect);
		}

		public static void DrawBackground(Graphics g, Rectangle rect)
		{
			Back(g, rect, ColorsTable.ToolStripGradientBegin, ColorsTable.ToolStripGradientEnd);
		}
	}
}
