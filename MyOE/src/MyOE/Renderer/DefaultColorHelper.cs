using System.Drawing;

namespace MyOE.Renderer
{
	/// <summary>
	/// Palette for items without a colour of their own (calendars pick one by their id).
	/// </summary>
	public static class DefaultColorHelper
	{
		public static Color[] DefaultColors = new Color[] {
			Color.SteelBlue, Color.OliveDrab, Color.Goldenrod, Color.IndianRed,
			Color.MediumPurple, Color.Teal, Color.Chocolate, Color.HotPink };
	}
}
