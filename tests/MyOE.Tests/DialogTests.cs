/*
 * Drives the server list dialog as a user would. Controls are found by type and caption, then the
 * saved server is read back from the database.
 */
using System.Linq;
using System.Windows.Forms;
using MyOE.Data.Servers;
using MyOE.Data.Servers.Dialog;
using Xunit;

namespace MyOE.Tests
{
	[Collection("Database")]
	public class DialogTests
	{
		/// <summary>
		/// Depth-first search: each child is checked, then its own subtree, before the next
		/// sibling. It returns the first control of type T whose Text matches, or any such control
		/// when text is null, and null when none matches.
		/// </summary>
		static T Find<T>(Control c, string text = null) where T : Control
		{
			foreach (Control child in c.Controls)
			{
				if (child is T && (text == null || child.Text == text))
					return (T)child;
				T found = Find<T>(child, text);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// A server added under its kind takes that kind's port, SSL moves it to the SSL port, and
		/// Save stores it.
		/// </summary>
		[Fact]
		public void ServerAddedInTheDialogTakesItsKindsPortAndIsStored()
		{
			DatabaseTests.NewDatabase();
			using (ServerListDialog dlg = new ServerListDialog())
			{
				dlg.Show();
				TreeView tree = Find<TreeView>(dlg);
				// The node whose Tag is "imap" selects the kind of server that Add creates.
				tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => (string)n.Tag == "imap");
				Find<Button>(dlg, "Add").PerformClick();
				NumericUpDown port = Find<NumericUpDown>(dlg);
				// 143 is the IMAP port and 993 is IMAP over SSL, so ticking SSL must move the port
				// from one to the other.
				Assert.Equal(143, (int)port.Value);
				Find<CheckBox>(dlg, "SSL").Checked = true;
				Assert.Equal(993, (int)port.Value);
				Find<Button>(dlg, "Save").PerformClick();
			}
			ServerRepository stored = new ServerRepository("imap");
			stored.CreateListFromDB();
			// The database is new, so the first imap server read back is the one just saved.
			ServerItem imap = (ServerItem)stored.Items[0];
			Assert.Equal(993, imap.Port);
			Assert.True(imap.Ssl);
		}
	}
}
