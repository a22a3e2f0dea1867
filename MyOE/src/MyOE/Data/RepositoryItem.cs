using System;
using System.Collections;
using System.Data;
using System.Drawing;
using MyOE.UI.Controls;

namespace MyOE.Data
{
	/// <summary>
	/// An item stored as one row of its repository's table; Properties holds the row's columns.
	/// </summary>
	public class RepositoryItem : Item
	{
		public static Pen selectedItemBorder = new Pen(SystemColors.Highlight);

		protected Repository _owner;
		protected bool _isFullItem = false;

		/// <summary>
		/// An item not yet stored has the ID "-1".
		/// </summary>
		public RepositoryItem(Hashtable properties, Repository owner) : base(properties)
		{
			_owner = owner;
			if (ID == null)
				ID = "-1";
		}

		public Repository Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		public string ParentID
		{
			get { return Properties["idparent"] as string; }
			set { Properties["idparent"] = value; }
		}

		/// <summary>
		/// Writes every property that has a column into the row; the id stays the database's.
		/// </summary>
		public virtual void UpdateRow(DataRow row)
		{
			foreach (DictionaryEntry e in Properties)
			{
				string key = (string)e.Key;
				if (string.Compare(key, "id", true) == 0 || !row.Table.Columns.Contains(key))
					continue;
				object value = e.Value;
				if (value == null || (value as string == "" && row.Table.Columns[key].DataType != typeof(string)))
					value = DBNull.Value;
				row[key] = value;
			}
		}

		/// <summary>
		/// Marks the item as changed: the owner writes it at its next Commit.
		/// </summary>
		public void UpdateDB()
		{
			if (!_owner.DirtyItemList.Contains(this))
				_owner.DirtyItemList.Add(this);
		}

		public override void Commit()
		{
			using (IDbConnection con = DatabaseHelper.CreateDBConnection())
			{
				con.Open();
				Commit(con);
			}
		}

		public virtual void Commit(IDbConnection con)
		{
			_owner.Commit(con, this);
		}

		/// <summary>
		/// Draws the owner's list again.
		/// </summary>
		public virtual void Invalidate()
		{
			_owner.Invalidate();
		}

		/// <summary>
		/// Loads the parts of the row that the list leaves out (the body of a message).
		/// </summary>
		public Item GetFullItem()
		{
			if (_isFullItem)
				return this;
			Item item = _owner.GetFullItem(this);
			_isFullItem = item != null;
			return item;
		}
	}

	/// <summary>
	/// A repository item drawn by CheckedDrawItem.
	/// </summary>
	public class CheckRepositoryItem : RepositoryItem
	{
		protected bool _checked = false;

		public CheckRepositoryItem(Hashtable properties, Repository owner) : base(properties, owner) { }

		public override int DrawItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox)
		{
			return CheckedDrawItem(ctrl, g, posx, indent, posy, column, ClipBox);
		}

		public virtual int CheckedDrawItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox)
		{
			return base.DrawItem(ctrl, g, posx, indent, posy, column, ClipBox);
		}
	}
}
