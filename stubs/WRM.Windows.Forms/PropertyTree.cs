// Stands in for the WRM.Windows.Forms PropertyTree that MyOE's preferences dialog uses: a tree of
// property panes on the left and the selected pane on the right.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WRM.Windows.Forms
{
	/// <summary>A pane's entry in the tree.</summary>
	public class PaneNode : TreeNode
	{
		public PropertyPane PropertyPane;
	}

	/// <summary>The child panes of the tree or of a pane.</summary>
	public class PaneNodeCollection : IEnumerable
	{
		TreeNodeCollection nodes;

		internal PaneNodeCollection(TreeNodeCollection nodes)
		{
			this.nodes = nodes;
		}

		public PaneNode Add(PropertyPane pane)
		{
			nodes.Add(pane.Node);
			return pane.Node;
		}

		public PaneNode Add(PropertyPane pane, int index, int imageIndex, int selectedImageIndex)
		{
			pane.ImageIndex = imageIndex;
			pane.SelectedImageIndex = selectedImageIndex;
			nodes.Insert(index, pane.Node);
			return pane.Node;
		}

		public IEnumerator GetEnumerator()
		{
			return nodes.GetEnumerator();
		}
	}

	/// <summary>A page of controls, shown when its node is selected.</summary>
	public class PropertyPane : Panel, ISupportInitialize
	{
		internal PaneNode Node = new PaneNode();

		public PropertyPane()
		{
			Node.PropertyPane = this;
			PaneNodes = new PaneNodeCollection(Node.Nodes);
		}

		public PaneNodeCollection PaneNodes { get; private set; }

		public int ImageIndex
		{
			get { return Node.ImageIndex; }
			set { Node.ImageIndex = value; }
		}

		public int SelectedImageIndex
		{
			get { return Node.SelectedImageIndex; }
			set { Node.SelectedImageIndex = value; }
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			Node.Text = Text;
			base.OnTextChanged(e);
		}

		public void BeginInit() { }
		public void EndInit() { }
	}

	public class PropertyTree : Control, ISupportInitialize
	{
		TreeView tree = new TreeView();
		Splitter splitter = new Splitter();
		Panel page = new Panel();

		public PropertyTree()
		{
			tree.Dock = DockStyle.Left;
			tree.HideSelection = false;
			tree.AfterSelect += delegate(object s, TreeViewEventArgs e)
			{
				PaneNode node = (PaneNode)e.Node;
				if (AutoNavigate && node.Nodes.Count > 0 && node.PropertyPane.Controls.Count == 0)
				{
					tree.SelectedNode = node.Nodes[0];
					return;
				}
				page.Controls.Clear();
				node.PropertyPane.Dock = DockStyle.Fill;
				page.Controls.Add(node.PropertyPane);
			};
			page.Dock = DockStyle.Fill;
			Controls.Add(page);
			Controls.Add(splitter);
			Controls.Add(tree);
			PaneNodes = new PaneNodeCollection(tree.Nodes);
		}

		public PaneNodeCollection PaneNodes { get; private set; }

		/// <summary>Selecting an empty pane that has child panes shows its first child.</summary>
		public bool AutoNavigate { get; set; }

		public int ImageIndex { get { return tree.ImageIndex; } set { tree.ImageIndex = value; } }
		public int Indent { get { return tree.Indent; } set { tree.Indent = value; } }
		public bool ShowLines { get { return tree.ShowLines; } set { tree.ShowLines = value; } }
		public bool ShowPlusMinus { get { return tree.ShowPlusMinus; } set { tree.ShowPlusMinus = value; } }
		public bool ShowRootLines { get { return tree.ShowRootLines; } set { tree.ShowRootLines = value; } }
		public Color SplitterColor { get { return splitter.BackColor; } set { splitter.BackColor = value; } }
		public int SplitterLeft { get { return tree.Width; } set { tree.Width = value; } }

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			tree.ExpandAll();
			if (tree.SelectedNode == null && tree.Nodes.Count > 0)
				tree.SelectedNode = tree.Nodes[0];
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
