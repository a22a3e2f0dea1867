using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MyOE.UI.Controls;

namespace FilterEffects
{
	/// <summary>
	/// A caption over a drop-down list of items (folders, contacts or categories) for a filter pane.
	/// </summary>
	public class ItemChooseControl : UserControl
	{
		private System.Windows.Forms.Label lblCaption = new System.Windows.Forms.Label();
		public ComboBox cmbFolders = new ImageComboBox();

		public event EventHandler SelectedIndexChanged;

		public ItemChooseControl(List<IItem> items)
		{
			lblCaption.Text = "Move messages to folder:";
			lblCaption.SetBounds(0, 0, 300, 20);
			cmbFolders.SetBounds(0, 24, 300, 21);
			lblCaption.Anchor = cmbFolders.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cmbFolders.Items.AddRange(items.ToArray());
			cmbFolders.SelectedIndexChanged += delegate(object sender, EventArgs e)
			{
				if (SelectedIndexChanged != null)
					SelectedIndexChanged(this, e);
			};
			Controls.Add(lblCaption);
			Controls.Add(cmbFolders);
			Size = new System.Drawing.Size(300, 48);
		}

		public string Label
		{
			get { return lblCaption.Text; }
			set { lblCaption.Text = value; }
		}

		/// <summary>
		/// The chosen item; set selects the listed item of the same ID, or none.
		/// </summary>
		public IItem CurrentItem
		{
			get { return cmbFolders.SelectedItem as IItem; }
			set
			{
				cmbFolders.SelectedIndex = -1;
				foreach (IItem item in cmbFolders.Items)
					if (value != null && item.ID == value.ID)
						cmbFolders.SelectedItem = item;
			}
		}
	}
}
