using System.Windows.Forms;
using MyOE.Data.RSS;

namespace MyOE.Data.Folders.Dialog
{
	/// <summary>
	/// A folder's caption and display setting; for a feed folder also the feed's URL (the folder's
	/// Data), the number of items kept and where enclosures go, which RSSRepository reads from the
	/// folder's Param. OK writes them back and commits the folder.
	/// </summary>
	public class FolderPropertyDlg : Form
	{
		public TabPage tabGeneral = new TabPage("General");
		public TabPage tabRss = new TabPage("RSS");
		TabControl tabs = new TabControl { Dock = DockStyle.Fill };
		TextBox caption = new TextBox(), url = new TextBox();
		CheckBox displaySpam = new CheckBox { Text = "Show spam messages" };
		NumericUpDown maxCount = new NumericUpDown { Maximum = 100000 };
		ComboBox enclosure = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		FolderItem _folder;
		RSSRepository _rss;

		public FolderPropertyDlg()
		{
			DialogLayout.Setup(this, "Folder properties", 400, 190);
			Controls.Add(tabs);
			tabs.TabPages.Add(tabGeneral);
			tabs.TabPages.Add(tabRss);
			int y = 10;
			DialogLayout.Row(tabGeneral, "Name", caption, ref y);
			DialogLayout.Row(tabGeneral, "", displaySpam, ref y);
			y = 10;
			DialogLayout.Row(tabRss, "Feed URL", url, ref y);
			DialogLayout.Row(tabRss, "Items kept", maxCount, ref y);
			// In the order of EnclosureDownloadType.
			enclosure.Items.AddRange(new object[] { "Do not download", "Into the database", "Into My Documents" });
			DialogLayout.Row(tabRss, "Enclosures", enclosure, ref y);
			DialogLayout.OkCancel(this, Save);
		}

		/// <summary>
		/// Setting it fills the pages; the RSS page is shown only for a feed folder.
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
				_rss.MaximumMessageCount = (int)maxCount.Value;
				_rss.EnclosureDownload = (EnclosureDownloadType)enclosure.SelectedIndex;
			}
			_folder.Commit();
			_folder.Invalidate();
		}
	}
}
