/*
 * Implements a filter action that sets a message's category. The target is stored only as a
 * category ID in the Parameter store and resolved through PluginHelper.Categories on each read of
 * TargetCategory. FromIItem and the Pane picker write that ID, while Apply and ApplyToItem compare
 * against it.
 */
using System;
using MyOE.Plugins;
using MyOE.Data.Messages;
using System.Windows.Forms;
using MyOE.Data.Messages.Categories;
using MyOE.Data;
using MyOE.UI.Controls;

namespace FilterEffects
{
	public class CategoryFilterEffect : FilterAction, MyOE.Plugins.IPaneGUIProvider
	{
		public override string GetDescription()
		{
			if (TargetCategory == null)
				return "Change the category of the message to a given category";
			return "Change the category of the message to: " + TargetCategory.Name;
		}

		public ICategoryItem TargetCategory
		{
			get
			{
				// Resolves the stored ID again on every read, so later changes to the category
				// collection are seen on the next access.
				return PluginHelper.Categories[Parameter["categoryaction.category"]];
			}
			set
			{
				Parameter["categoryaction.category"] = value.ID;
			}
		}

		public override bool FromIItem(MyOE.UI.Controls.IItem item)
		{
			if (item is ICategoryItem)
			{
				TargetCategory = item as ICategoryItem;
				return true;
			}

			return false;
		}

		public override bool ApplyToItem(IItem item)
		{
			if (item is ICategoryItem)
			{
				// Reports whether this action targets the given category item, by comparing IDs.
				if (TargetCategory != null && TargetCategory.ID == item.ID)
				{
					return true;
				}

				return false;
			}

			return false;
		}

		#region IActionGUIProvider Members

		public override bool Apply(IMessageItem msg)
		{
			// Returns false when no category is stored or the message already has it, so no change is reported.
			if (TargetCategory == null)
				return false;
			if (msg.Category.ID == TargetCategory.ID)
				return false;

			msg.Category = TargetCategory;
			return true;
		}

		#region IPaneGUIProvider Members

		public event EventHandler PaneChange;
		public UserControl Pane
		{
			get
			{
				CategoryChooseControl ctl = new CategoryChooseControl();
				ctl.CurrentItem = TargetCategory;
				ctl.SelectedIndexChanged += delegate
				{
					// A selection writes the chosen category's ID and then notifies listeners.
					TargetCategory = ctl.CurrentItem;
					if (PaneChange != null)
						PaneChange(this, EventArgs.Empty);
				};
				ctl.cmbCategories.GotFocus += delegate(object sender, EventArgs e)
				{
					if (PaneChange != null)
						PaneChange(this, EventArgs.Empty);
				};
				return ctl;
			}
		}

		#endregion


		#endregion
	}
}
