using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QuickHtml
{
	/// <summary>
	/// Tooltips for regions of one control: the tip shown is the one of the region under the mouse.
	/// </summary>
	public class ToolTipEx
	{
		private ToolTip _tip = new ToolTip();
		private List<KeyValuePair<Rectangle, string>> _regions = new List<KeyValuePair<Rectangle, string>>();
		private string _current;

		public ToolTipEx(Control control)
		{
			control.MouseMove += delegate(object sender, MouseEventArgs e)
			{
				string text = null;
				foreach (KeyValuePair<Rectangle, string> region in _regions)
					if (region.Key.Contains(e.Location))
						text = region.Value;
				if (text != _current)
				{
					_current = text;
					_tip.SetToolTip(control, text);
				}
			};
		}

		public void ClearTooltips()
		{
			_regions.Clear();
		}

		public void AddTooltip(Control control, Rectangle rect, string text)
		{
			_regions.Add(new KeyValuePair<Rectangle, string>(rect, text));
		}
	}
}
