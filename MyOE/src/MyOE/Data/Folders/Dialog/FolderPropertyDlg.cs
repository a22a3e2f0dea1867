using System;
using System.Windows.Forms;
using MyOE.Data.Archiving;
using MyOE.Data.RSS;

namespace MyOE.Data.Folders.Dialog
{
	/// <summary>
	/// A folder's caption and display setting; for a feed folder also the feed's URL (the folder's
	/// Data), the number of items kept and where enclosures go, which RSSRepository reads from the
	/// folder's Param; for a folder that archives, what archiving does to its read and unread items
	/// and from what age. OK writes them back and commits the folder.
	/// </summary>
	public class FolderPropertyDlg : Form
	{
		public TabPage tabGeneral = new TabPage("General");
		public TabPage tabRss = new TabPage("RSS");
		public TabPage tabArchiving = new TabPage("Archiving");
		TabControl tabs = new TabControl { Dock = DockStyle.Fill };
		TextBox caption = new TextBox(), url = new TextBox();
		CheckBox displaySpam = new CheckBox { Text = "Show spam messages" };
		NumericUpDown maxCount = new NumericUpDown { Maximum = 100000 };
		ComboBox enclosure = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		ComboBox readAction = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, unreadAction = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		NumericUpDown readAge = new NumericUpDown { Maximum = 100000 }, unreadAge = new NumericUpDown { Maximum = 100000 };
		FolderItem _folder;
		RSSRepository _rss;
		IArchivable _archivable;

		public FolderPropertyDlg()
		{
			DialogLayout.Setup(this, "Folder properties", 400, 190);
			Controls.Add(tabs);
			tabs.TabPages.Add(tabGeneral);
			tabs.TabPages.Add(tabRss);
			tabs.TabPages.Add(tabArchiving);
			int y = 10;
			DialogLayout.Row(tabGeneral, "Name", caption, ref y);
			DialogLayout.Row(tabGeneral, "", displaySpam, ref y);
			y = 10;
			DialogLayout.Row(tabRss, "Feed URL", url, ref y);
			DialogLayout.Row(tabRss, "Items kept", maxCount, ref y);
			// In the order of EnclosureDownloadType.
			enclosure.Items.AddRange(new object[] { "Do not download", "Into the database", "Into My Documents" });
			DialogLayout.Row(tabRss, "Enclosures", enclosure, ref y);
			y = 10;
			// In the order of ArchivingAction.
			foreach (ComboBox action in new ComboBox[] { readAction, unreadAction })
				action.Items.AddRange(new object[] { "Do nothing", "Delete", "Move to the trash", "Export to Mail Archives", "Remove attachments" });
			DialogLayout.Row(tabArchiving, "Read items", readAction, ref y);
			DialogLayout.Row(tabArchiving, "older than (days)", readAge, ref y);
			DialogLayout.Row(tabArchiving, "Unread items", unreadAction, ref y);
			DialogLayout.Row(tabArchiving, "older than (days)", unreadAge, ref y);
			DialogLayout.OkCancel(this, Save);
		}

		/// <summary>
		/// Setting it fills the pages; the RSS page is shown only for a feed folder, the Archiving
		/// page only for a folder whose repository archives.
		/// </summary>
		public FolderItem CurrentFolder
		{
			get { return _folder; }
			set
			{
				_folder = value;
				caption.Text = value.Caption;
				displaySpam.Checked = value.DisplaySpam;
				if (value.CreateTestRepository() is RSSRepository)
				{
					_rss = new RSSRepository(value.Data);
					_rss.AssociatedFolderItem = value;
					url.Text = value.Data;
					maxCount.Value = _rss.MaximumMessageCount;
					enclosure.SelectedIndex = (int)_rss.EnclosureDownload;
				}
				else
					tabs.TabPages.Remove(tabRss);
				_archivable = value.Archivable;
				if (_archivable != null && _archivable.SupportArchiving())
				{
					// An age of -1 (none set) archives nothing, as 0 does.
					readAction.SelectedIndex = (int)_archivable.ActionForReadItems;
					readAge.Value = Math.Max(0, _archivable.AllowedAgeForReadItems);
					unreadAction.SelectedIndex = (int)_archivable.ActionForUnreadItems;
					unreadAge.Value = Math.Max(0, _archivable.AllowedAgeForUnreadItems);
				}
				else
				{
					_archivable = null;
					tabs.TabPages.Remove(tabArchiving);
				}
			}
		}

		public void SetCurrentPage(TabPage page)
		{
			tabs.SelectedTab = page;
		}

		void Save()
		{
			_folder.Caption = caption.Text;
			_folder.DisplaySpam = displaySpam.Checked;
			if (_rss != null)
			{
				_folder.Data = url.Text;
				_rss.MaximumMessageCount = DialogLayout.Number(maxCount);
				_rss.EnclosureDownload = (EnclosureDownloadType)enclosure.SelectedIndex;
			}
			if (_archivable != null)
			{
				_archivable.ActionForReadItems = (ArchivingAction)readAction.SelectedIndex;
				_archivable.AllowedAgeForReadItems = DialogLayout.Number(readAge);
				_archivable.ActionForUnreadItems = (ArchivingAction)unreadAction.SelectedIndex;
				_archivable.AllowedAgeForUnreadItems = DialogLayout.Number(unreadAge);
			}
			_folder.Commit();
			_folder.Invalidate();
		}
	}
}
