using System;
using System.Collections;
using System.Windows.Forms;
using MyOE.UI.Controls;
using MyOE.Utils;

namespace MyOE.Data.Folders
{
	/// <summary>
	/// A row of the folder table: the repository class it opens (class) with its argument (data).
	/// </summary>
	public class FolderItem : RepositoryItem, IFolderItem
	{
		public FolderItem(Hashtable properties, Repository owner) : base(properties, owner) { }

		public string ClassName { get { return (string)Properties["class"]; } set { Properties["class"] = value; } }
		public string Caption { get { return (string)Properties["caption"]; } set { Properties["caption"] = value; } }
		public string Data { get { return (string)Properties["data"]; } set { Properties["data"] = value; } }
		public XMLParam Param { get { return null; } }
		public string Icon { get { return null; } set { } }
		public bool DisplaySpam { get { return false; } set { } }
		public bool Archivable { get { return false; } set { } }
		public DisplayMode ItemsDisplayMode { get { return default(DisplayMode); } set { } }
		public GroupingType ItemsGroupingType { get { return default(GroupingType); } set { } }
		public SortOrder ItemsSortOrder { get { return SortOrder.None; } set { } }
		public int ItemCount { get { return 0; } set { } }
		public int UnreadItemCount { get { return 0; } set { } }
		public bool HightLighted { get { return false; } set { } }
		public bool ShowWarning { get { return false; } set { } }
		public string WarningMessage { get { return ""; } }
		public Repository CreateRepository() { return null; }
		public Repository CreateTestRepository() { return null; }
		public FolderItem CreateNewChildFolderItem(string classname, string caption, string data) { return null; }
		public void UpdateDisplayName() { }
	}
}
