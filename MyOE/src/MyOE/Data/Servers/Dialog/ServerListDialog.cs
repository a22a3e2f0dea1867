/*
 * Edits the servers of six kinds in one window. The constructor builds a tree with one node per
 * kind, tagged with that kind's name, and one child per stored server, tagged with its ServerItem.
 * Selecting a node calls Fill, which loads that server into the fields or disables them for a kind
 * node. Apply copies the fields back, and both Save and Test call it first. Every button acts on
 * _current.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MyOE.UI.Dialog;

namespace MyOE.Data.Servers.Dialog
{
	/// <summary>
	/// The servers of each kind in a tree; the selected one's settings beside it. Add makes a server
	/// of the selected kind with that kind's port, Save stores the fields (adding a new server),
	/// Test probes it through ServerHelper, Remove deletes it.
	/// </summary>
	public class ServerListDialog : Form
	{
		/// <summary>
		/// Parallel arrays: the same index gives a kind's name, tree caption, plain port and SSL
		/// port, so all four must keep one order.
		/// </summary>
		static readonly string[] types = { "pop", "imap", "smtp", "http", "ssh", "ftp" };
		static readonly string[] captions = { "POP Server", "IMAP Server", "SMTP Server", "HTTP proxy", "SSH server", "FTP server" };
		static readonly int[] ports = { 110, 143, 25, 8080, 22, 21 }, sslPorts = { 995, 993, 465, 8080, 22, 990 };

		ServerRepository _servers = GlobalRepositories.Servers;
		/// <summary>
		/// Stays null while Fill loads the fields, so the SSL handler cannot move the port during
		/// loading.
		/// </summary>
		ServerItem _current;
		TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 180, HideSelection = false };
		Panel fields = new Panel { Dock = DockStyle.Fill };
		TextBox caption = new TextBox(), host = new TextBox(), login = new TextBox(), password = new TextBox { UseSystemPasswordChar = true }, remotePath = new TextBox(), publicUrl = new TextBox();
		NumericUpDown port = new NumericUpDown { Maximum = 65535 }, interval = new NumericUpDown { Maximum = 100000 };
		CheckBox ssl = new CheckBox { Text = "SSL" };
		ComboBox proxy = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, behaviour = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

		public ServerListDialog()
		{
			DialogLayout.Setup(this, "Servers", 560, 370);
			Controls.Add(fields);
			Controls.Add(tree);
			fields.Size = new System.Drawing.Size(380, 330);
			int y = 10;
			DialogLayout.Row(fields, "Caption", caption, ref y);
			DialogLayout.Row(fields, "Host", host, ref y);
			DialogLayout.Row(fields, "Port", port, ref y);
			DialogLayout.Row(fields, "", ssl, ref y);
			DialogLayout.Row(fields, "Login", login, ref y);
			DialogLayout.Row(fields, "Password", password, ref y);
			DialogLayout.Row(fields, "Proxy", proxy, ref y);
			// In the order of ServerBehaviour.
			behaviour.Items.AddRange(new object[] { "Leave messages on server", "Remove from server", "Disabled" });
			DialogLayout.Row(fields, "Mail", behaviour, ref y);
			DialogLayout.Row(fields, "Check every", interval, ref y);
			DialogLayout.Row(fields, "Remote path", remotePath, ref y);
			DialogLayout.Row(fields, "Public URL", publicUrl, ref y);
			FlowLayoutPanel foot = DialogLayout.Foot(this);
			DialogLayout.Button(foot, "Close", delegate { Close(); });
			DialogLayout.Button(foot, "Remove", OnRemove);
			DialogLayout.Button(foot, "Test", OnTest);
			DialogLayout.Button(foot, "Save", delegate { Save(); });
			DialogLayout.Button(foot, "Add", OnAdd);
			// Moves the port only when it still holds the default for the previous SSL state. For
			// a pop server on 110, checking SSL gives 995, while a custom port such as 2110 is
			// kept.
			ssl.CheckedChanged += delegate
			{
				if (_current != null && (int)port.Value == DefaultPort(_current.ServerType, !ssl.Checked))
					port.Value = DefaultPort(_current.ServerType, ssl.Checked);
			};
			// A kind node's tag is a string, so the cast gives null and Fill disables the fields.
			tree.AfterSelect += delegate { Fill(tree.SelectedNode.Tag as ServerItem); };
			for (int i = 0; i < types.Length; i++)
			{
				TreeNode n = tree.Nodes.Add(captions[i]);
				n.Tag = types[i];
				foreach (ServerItem s in _servers.Items)
					if (s.ServerType == types[i])
						n.Nodes.Add(new TreeNode(s.Caption) { Tag = s });
			}
			tree.ExpandAll();
			// The fields start disabled until a server is selected.
			Fill(null);
		}

		/// <summary>
		/// The port a server of that kind listens on, with or without SSL.
		/// </summary>
		public static int DefaultPort(string type, bool withSsl)
		{
			int i = Array.IndexOf(types, type);
			// An unknown kind gives 0. For example, "imap" is at index 1, so it gives 143, or 993
			// with SSL.
			return i < 0 ? 0 : (withSsl ? sslPorts : ports)[i];
		}

		/// <summary>
		/// Shows the server's settings; _current is set last so that loading SSL moves no port.
		/// </summary>
		void Fill(ServerItem s)
		{
			_current = null;
			fields.Enabled = s != null;
			if (s == null)
				return;
			caption.Text = s.Caption;
			host.Text = s.ServerDNS;
			port.Value = s.Port;
			ssl.Checked = s.Ssl;
			login.Text = s.UserName;
			password.Text = s.Password;
			proxy.Items.Clear();
			proxy.Items.Add("(none)");
			foreach (ServerItem p in _servers.Proxies)
				if (p != s)
					proxy.Items.Add(p);
			// When the server has no proxy, or its proxy is not in the list, the index is -1 and
			// "(none)" is selected.
			proxy.SelectedItem = s.ProxyServer;
			if (proxy.SelectedIndex < 0)
				proxy.SelectedIndex = 0;
			bool mail = s.ServerType == "pop" || s.ServerType == "imap";
			behaviour.Enabled = interval.Enabled = mail;
			// The index is the enum value, which matches the order of the items. Non-mail servers
			// get -1, which clears the selection.
			behaviour.SelectedIndex = mail ? (int)s.ServerBehaviour : -1;
			int every;
			// TryParse leaves 0 when the text is missing or not a number. Max keeps the value
			// above the control's default minimum of 0, since a lower value would throw
			// ArgumentOutOfRangeException.
			int.TryParse(s.Properties["autochecktime"] as string, out every);
			interval.Value = Math.Max(every, 0);
			remotePath.Enabled = publicUrl.Enabled = s.ServerType == "ftp";
			remotePath.Text = s.RemotePath;
			publicUrl.Text = s.Param["publicurl"];
			_current = s;
		}

		/// <summary>
		/// Copies the fields into the server shown.
		/// </summary>
		void Apply()
		{
			_current.Caption = caption.Text;
			_current.ServerDNS = host.Text;
			_current.Port = DialogLayout.Number(port);
			_current.Ssl = ssl.Checked;
			_current.UserName = login.Text;
			_current.Password = password.Text;
			// "(none)" is a string, so it gives a null proxy.
			_current.ProxyServer = proxy.SelectedItem as ServerItem;
			// Only mail kinds (pop and imap) take these settings, and only ftp takes the path
			// fields below.
			if (behaviour.Enabled)
			{
				_current.ServerBehaviour = (ServerBehaviour)behaviour.SelectedIndex;
				_current.CheckServerEveryNthSeconds = DialogLayout.Number(interval);
			}
			if (remotePath.Enabled)
			{
				_current.RemotePath = remotePath.Text;
				_current.PublicUrl = publicUrl.Text;
			}
		}

		void Save()
		{
			if (_current == null)
				return;
			Apply();
			// "-1" is the ID RepositoryItem gives an item not yet stored.
			if (_current.ID == "-1")
			{
				_servers.Add(_current);
				_servers.AddChild(_current);
			}
			else
				_current.Commit();
			tree.SelectedNode.Text = _current.Caption;
		}

		void OnAdd(object sender, EventArgs e)
		{
			TreeNode n = tree.SelectedNode;
			if (n == null)
				return;
			// When a server node is selected, the new server goes under its kind node.
			if (n.Parent != null)
				n = n.Parent;
			string type = (string)n.Tag;
			ServerItem s = new ServerItem(new Hashtable(), _servers);
			s.ServerType = type;
			s.Caption = "New " + n.Text;
			// New servers start on the plain port of their kind.
			s.Port = DefaultPort(type, false);
			TreeNode node = n.Nodes.Add(s.Caption);
			node.Tag = s;
			n.Expand();
			// Selecting the node raises AfterSelect, which fills the fields with the new server.
			tree.SelectedNode = node;
		}

		void OnRemove(object sender, EventArgs e)
		{
			if (_current == null)
				return;
			// A server that was never saved is only taken out of the tree.
			if (_current.ID != "-1")
				_servers.DeleteItemFromDB(_current);
			tree.SelectedNode.Remove();
		}

		/// <summary>
		/// Probes the server with the fields as they stand; FTP reports through its own messages.
		/// </summary>
		void OnTest(object sender, EventArgs e)
		{
			if (_current == null)
				return;
			// The edited fields are written into the server before the probe, even when Save is
			// never pressed.
			Apply();
			bool ok;
			switch (_current.ServerType)
			{
				case "pop": ok = ServerHelper.TryPOP(null, _current); break;
				case "imap": ok = ServerHelper.TryIMAP(null, _current); break;
				case "smtp": ok = ServerHelper.TrySMTP(null, _current); break;
				case "ftp": ServerHelper.TestFTP(_current); return;
				// The http and ssh kinds have no test.
				default: return;
			}
			MessageBox.Show(this, ok ? "Connection succeeded" : "Connection failed", _current.Caption);
		}
	}
}
