/*
 * Implements a filter action that moves a message to a folder. The folder is stored as its Data
 * string under a Parameter key. TargetFolder turns that string back into a folder by scanning the
 * flat folder list, and Apply writes it into the message's FolderString. FromIItem and ApplyToItem
 * accept only plain mail folders, while the Pane picker also lists inbox folders.
 */
using System;
using System.Collections.Generic;
using MyOE.Plugins;
using MyOE.Data.Messages;
using MyOE.Data.Folders;
using MyOE.UI.Controls;
using MyOE.Data;
using System.Windows.Forms;

namespace FilterEffects
{
	public class FolderFilterEffect : FilterAction, MyOE.Plugins.IPaneGUIProvider
	{
		#region IItemActionProvider Members

		public override bool ApplyToItem(IItem item)
		{
			if (item is IFolderItem)
			{
				IFolderItem folder = item as IFolderItem;
				// Only folders whose class name is the plain mail folder type count as this
				// action's target; inbox folders are not matched here.
				if (folder.ClassName == "MyOE.Data.Messages.MailMessageFolder")
				{
					if (TargetFolderID == folder.Data)
					{
						return true;
					}
				}
			}
			return false;
		}

		public override bool FromIItem(IItem item)
		{
			if (item is IFolderItem)
			{
				IFolderItem folder = item as IFolderItem;
				if (folder.ClassName == "MyOE.Data.Messages.MailMessageFolder")
				{
					TargetFolderID = folder.Data;
					return true;
				}
				return false;
			}

			return false;
		}

		public override bool Apply(IMessageItem msg)
		{
			// Resolving TargetFolder first means a stored ID with no folder left in the list never
			// moves the message.
			if (TargetFolder == null)
			{
				return false;
			}

			if (msg.FolderString == TargetFolderID)
			{
				return false;
			}

			msg.FolderString = TargetFolderID;
			return true;
		}

		public string TargetFolderID
		{
			get
			{
				return Parameter["target.folder"];
			}
			set
			{
				Parameter["target.folder"] = value;
			}
		}

		public IFolderItem TargetFolder
		{
			get
			{
				// Linear scan returning the first folder whose Data equals the stored ID, or null
				// when none does.
				foreach(IFolderItem folder in PluginHelper.Folders.GetFlatList())
				{
					if (folder.Data == TargetFolderID)
					{
						return folder;
					}
				}

				return null;
			}
			set
			{
				// A null assignment is ignored, keeping the previous folder ID.
				if (value != null)
					TargetFolderID = value.Data;
			}
		}

		public override string GetDescription()
		{
			if (TargetFolder == null)
				return "Move message to a given folder";
			return "Move messages to folder: " + TargetFolder.Caption;
		}

		#endregion

		#region IActionGUIProvider Members

		#region IPaneGUIProvider Members


		public UserControl Pane
		{
			get
			{
				List<IItem> itemlist = new List<IItem>();
				foreach (IFolderItem folder in PluginHelper.Folders.GetFlatList())
				{
					if (folder.ClassName == "MyOE.Data.Messages.MailMessageInboxFolder" ||
						folder.ClassName == "MyOE.Data.Messages.MailMessageFolder")
					{
						itemlist.Add(folder);
					}
				}

				ItemChooseControl ctl = new ItemChooseControl(itemlist);
				ctl.CurrentItem = TargetFolder;
				ctl.SelectedIndexChanged += delegate
				{
					TargetFolder = ctl.CurrentItem as IFolderItem;
					if (PaneChange != null)
						PaneChange(this, EventArgs.Empty);
				};
				ctl.cmbFolders.GotFocus += delegate(object sender, EventArgs e)
				{
					if (PaneChange != null)
						PaneChange(this, EventArgs.Empty);
				};

		        return ctl;
			}
		}


		public event EventHandler PaneChange;

		#endregion
		#endregion
	}
}
