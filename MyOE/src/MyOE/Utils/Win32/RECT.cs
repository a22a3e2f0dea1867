using System.Drawing;

namespace MyOE.Utils.Win32
{
	/// <summary>
	/// Structure that mimic RECT structure
	/// </summary>
	public struct RECT
	{
		/// <summary>
		/// Right and bottom are exclusive edges: a rectangle at x 10 with width 5 gives left 10,
		/// right 15.
		/// </summary>
		public void LoadFromRect(Rectangle r) 
		{
			this.left = r.Left;
			this.top = r.Top;
			this.right = r.Right;
			this.bottom = r.Bottom;
		}
		public int left;
		public int top;
		public int right;
		public int bottom;
	};
}
