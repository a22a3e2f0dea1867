/*
 * Offers the flat list of message categories in the inherited drop-down, under a caption about
 * changing a message's category.
 */
using System.Windows.Forms;
using MyOE.Plugins;
using MyOE.Data.Messages.Categories;

namespace FilterEffects
{
	/// <summary>
	/// Chooses one of the message categories.
	/// </summary>
	public class CategoryChooseControl : ItemChooseControl
	{
		public ComboBox cmbCategories;

		public CategoryChooseControl() : base(PluginHelper.Categories.GetFlatList())
		{
			cmbCategories = cmbFolders;
			Label = "Change the category of the message to:";
		}

		public new ICategoryItem CurrentItem
		{
			// The as cast gives null when nothing is chosen or the chosen entry is not an
			// ICategoryItem.
			get { return base.CurrentItem as ICategoryItem; }
			set { base.CurrentItem = value; }
		}
	}
}
