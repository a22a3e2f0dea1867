/*
 * Edits the categories of one repository in a list drawn with a colour swatch per row. Each button
 * acts on the selected category; Add, Rename and Remove then rebuild the list from the
 * repository's items, while Colour only redraws it, and the repository is invalidated after each
 * change.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace MyOE.Data.Messages.Categories.Dialog
{
	/// <summary>
	/// Lists the categories of a category repository (messages' or contacts') and adds, renames,
	/// colours and removes them; each change goes to the database at once.
	/// </summary>
	public class CategoryEdit : Form
	{
		Repository _repository;
		ListBox list = new ListBox { Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, IntegralHeight = false };
		TextBox name = new TextBox { Dock = DockStyle.Top };

		public CategoryEdit(Repository repository)
		{
			_repository = repository;
			DialogLayout.Setup(this, "Categories", 420, 300);
			// The Fill-docked list is added before the Top-docked text box so it takes the space
			// below the box.
			Controls.Add(list);
			Controls.Add(name);
			FlowLayoutPanel foot = DialogLayout.Foot(this);
			CancelButton = DialogLayout.Button(foot, "Close", delegate { Close(); });
			DialogLayout.Button(foot, "Remove", OnRemove);
			DialogLayout.Button(foot, "Colour...", OnColor);
			DialogLayout.Button(foot, "Rename", OnRename);
			AcceptButton = DialogLayout.Button(foot, "Add", OnAdd);
			list.DrawItem += OnDrawItem;
			// Selecting a category copies its name into the box, which Rename then reads.
			list.SelectedIndexChanged += delegate { if (Selected != null) name.Text = Selected.Name; };
			Fill();
		}

		CategoryItem Selected
		{
			get { return list.SelectedItem as CategoryItem; }
		}

		void Fill()
		{
			list.Items.Clear();
			foreach (CategoryItem c in _repository.Items)
				list.Items.Add(c);
			_repository.Invalidate();
		}

		void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index < 0)
				return;
			CategoryItem c = (CategoryItem)list.Items[e.Index];
			// The swatch is a square inset by 2 pixels: with a 16-pixel row it is 12 by 12, and
			// the name starts 4 pixels right of it, at X + 18.
			Rectangle r = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, e.Bounds.Height - 4, e.Bounds.Height - 4);
			// A colour whose ARGB value is -1 (opaque white) counts as none, so only the gray
			// outline is drawn; picking white with Colour has the same effect.
			if (c.ColorVisible)
				using (Brush b = new SolidBrush(c.Color))
					e.Graphics.FillRectangle(b, r);
			e.Graphics.DrawRectangle(Pens.Gray, r);
			TextRenderer.DrawText(e.Graphics, c.Name, e.Font, new Point(r.Right + 4, e.Bounds.Y), e.ForeColor);
		}

		/// <summary>
		/// A new category is stored as the template's "None" row is: visible, without colour.
		/// </summary>
		void OnAdd(object sender, System.EventArgs e)
		{
			if (name.Text.Trim() == "")
				return;
			Hashtable h = new Hashtable();
			h["name"] = name.Text.Trim();
			h["invisible"] = "0";
			h["color"] = "-1";
			CategoryItem c = new CategoryItem(h, _repository);
			_repository.Add(c);
			_repository.AddChild(c);
			Fill();
		}

		void OnRename(object sender, System.EventArgs e)
		{
			if (Selected == null || name.Text.Trim() == "")
				return;
			Selected.Name = name.Text.Trim();
			Selected.Commit();
			Fill();
		}

		void OnColor(object sender, System.EventArgs e)
		{
			if (Selected == null)
				return;
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.Color = Selected.Color;
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				Selected.Color = dlg.Color;
			}
			// Redrawing the list is enough here because the names in it are unchanged.
			Selected.Commit();
			list.Invalidate();
			_repository.Invalidate();
		}

		void OnRemove(object sender, System.EventArgs e)
		{
			if (Selected == null)
				return;
			_repository.DeleteItemFromDB(Selected);
			Fill();
		}
	}
}
