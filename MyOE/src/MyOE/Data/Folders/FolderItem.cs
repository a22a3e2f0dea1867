using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using MyOE.UI.Controls;
using MyOE.Utils;

namespace MyOE.Data.Folders
{
	/// <summary>
	/// A row of the folder table: the repository class it opens (class) with its argument (data);
	/// display settings live in param, counts only in memory.
	/// </summary>
	public class FolderItem : RepositoryItem, IFolderItem
	{
		XMLParam _param;
		Repository _testRepository;

		public FolderItem(Hashtable properties, Repository owner) : base(properties, owner) { }

		public string ClassName { get { return (string)Properties["class"]; } set { Properties["class"] = value; _testRepository = null; } }
		public string Caption { get { return (string)Properties["caption"]; } set { Properties["caption"] = value; } }
		public string Data { get { return (string)Properties["data"]; } set { Properties["data"] = value; _testRepository = null; } }

		/// <summary>
		/// Parsed from the param column; a value that is not XML reads as no values.
		/// </summary>
		public XMLParam Param
		{
			get
			{
				if (_param == null)
				{
					_param = new XMLParam();
					try { _param.SetXMLString((string)Properties["param"]); } catch (Exception) { }
				}
				return _param;
			}
		}

		public string Icon { get { return Param["icon"]; } set { Param["icon"] = value; } }
		public bool DisplaySpam { get { return Param["displayspam"] == "1"; } set { Param["displayspam"] = value ? "1" : "0"; } }
		public MyOE.Data.Archiving.IArchivable Archivable { get { return CreateRepository() as MyOE.Data.Archiving.IArchivable; } }
		public DisplayMode ItemsDisplayMode { get { return (DisplayMode)ParamInt("displaymode"); } set { Param["displaymode"] = ((int)value).ToString(); } }
		public GroupingType ItemsGroupingType { get { return (GroupingType)ParamInt("groupingtype"); } set { Param["groupingtype"] = ((int)value).ToString(); } }
		public SortOrder ItemsSortOrder { get { return (SortOrder)ParamInt("sortorder"); } set { Param["sortorder"] = ((int)value).ToString(); } }

		int ParamInt(string key)
		{
			int i;
			int.TryParse(Param[key], out i);
			return i;
		}

		public override int Order
		{
			get { int i; int.TryParse((string)Properties["ordering"], out i); return i; }
			set { Properties["ordering"] = value.ToString(); }
		}

		public int ItemCount;
		public int UnreadItemCount;
		public bool HightLighted;
		public bool ShowWarning;
		public string WarningMessage = "";

		public override void Commit(IDbConnection con)
		{
			if (_param != null)
				Properties["param"] = _param.GetXMLString();
			base.Commit(con);
		}

		/// <summary>
		/// A new repository of the folder's class, built with the folder's data.
		/// </summary>
		public Repository CreateRepository()
		{
			Repository r = GlobalRepositories.CreateClassFromName(ClassName, new object[] { Data ?? "" });
			if (r != null)
				r.AssociatedFolderItem = this;
			return r;
		}

		/// <summary>
		/// One repository kept by the folder to ask its type, group and membership; its items are never loaded.
		/// </summary>
		public Repository CreateTestRepository()
		{
			if (_testRepository == null)
				_testRepository = CreateRepository();
			return _testRepository;
		}

		public FolderItem CreateNewChildFolderItem(string classname, string caption, string data)
		{
			return (FolderItem)((FolderRepository)Owner).CreateNewChildFolderItem(this, classname, caption, data);
		}

		/// <summary>
		/// Counts again from the database and redraws.
		/// </summary>
		public void UpdateDisplayName()
		{
			Repository r = CreateTestRepository();
			if (r == null || !r.SupportFolderCount)
				return;
			using (IDbConnection con = DatabaseHelper.CreateDBConnection())
			{
				con.Open();
				r.ModifyItemFolder(this, con);
			}
			Invalidate();
		}

		public override string ToString()
		{
			return Caption;
		}
	}
}
