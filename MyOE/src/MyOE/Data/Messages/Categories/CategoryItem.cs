using System;
using System.Collections;
using System.Drawing;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages.Categories
{
	/// <summary>
	/// A category row (id, name, invisible, color); the colour -1 (white) means no colour.
	/// </summary>
	public class CategoryItem : RepositoryItem, ICategoryItem, IImageComboBoxItem
	{
		public CategoryItem(Hashtable table, Repository parent) : base(table, parent)
		{
		}

		public string Name
		{
			get { return Properties["name"] as string; }
			set { Properties["name"] = value; }
		}

		public Color Color
		{
			get { return Color.FromArgb(int.Parse(Properties["color"] as string ?? "-1")); }
			set { Properties["color"] = value.ToArgb().ToString(); }
		}

		public bool ColorVisible
		{
			get { return Color.ToArgb() != -1; }
		}

		/// <summary>
		/// Messages of an invisible category are left out of the message lists.
		/// </summary>
		public bool Invisible
		{
			get { string s = Properties["invisible"] as string; return s != null && s != "0"; }
			set { Properties["invisible"] = value ? "1" : "0"; }
		}

		/// <summary>
		/// A 16x16 swatch of the colour.
		/// </summary>
		public Image Image
		{
			get
			{
				Bitmap bmp = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(bmp))
				using (Brush b = new SolidBrush(Color))
					g.FillRectangle(b, 0, 0, 16, 16);
				return bmp;
			}
		}

		public string Text
		{
			get { return Name; }
		}
	}
}
