using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Events;

namespace MyOE.Dialog
{
	/// <summary>
	/// A calendar source's title, URL, login, password, colour and whether events may be published
	/// to it; a local calendar has no URL or login.
	/// </summary>
	public class AddEditEventsSourceDlg : Form
	{
		EventsSourceItem _item;
		TextBox title = new TextBox(), url = new TextBox(), login = new TextBox(), password = new TextBox { UseSystemPasswordChar = true };
		Button color = new Button { FlatStyle = FlatStyle.Flat };
		CheckBox allowPublish = new CheckBox { Text = "Allow publishing events" };

		public AddEditEventsSourceDlg()
		{
			DialogLayout.Setup(this, "Calendar", 400, 220);
			int y = 10;
			DialogLayout.Row(this, "Title", title, ref y);
			DialogLayout.Row(this, "URL", url, ref y);
			DialogLayout.Row(this, "Login", login, ref y);
			DialogLayout.Row(this, "Password", password, ref y);
			DialogLayout.Row(this, "Colour", color, ref y);
			DialogLayout.Row(this, "", allowPublish, ref y);
			color.Click += delegate
			{
				using (ColorDialog dlg = new ColorDialog { Color = color.BackColor })
					if (dlg.ShowDialog(this) == DialogResult.OK)
						color.BackColor = dlg.Color;
			};
			DialogLayout.OkCancel(this, delegate { });
		}

		public void SetEventsSourceItem(EventsSourceItem item)
		{
			_item = item;
			title.Text = item.Title;
			url.Text = item.IsRemote ? item.Url : "";
			login.Text = item.Username;
			password.Text = item.Password;
			url.Enabled = login.Enabled = password.Enabled = item.IsRemote;
			color.BackColor = item.CalendarColor;
			allowPublish.Checked = item.AllowPublish;
		}

		public void UpdateEventsSourceItem(EventsSourceItem item)
		{
			item.Title = title.Text;
			if (item.IsRemote)
			{
				item.Url = url.Text;
				item.Username = login.Text;
				item.Password = password.Text;
			}
			item.CalendarColor = color.BackColor;
			item.AllowPublish = allowPublish.Checked;
		}

		/// <summary>
		/// The item given to SetEventsSourceItem with the fields copied in; null for a remote
		/// source without URL.
		/// </summary>
		public EventsSourceItem GetEventsSourceItem(Repository repository)
		{
			UpdateEventsSourceItem(_item);
			if (_item.IsRemote && url.Text == "")
				return null;
			return _item;
		}
	}
}
