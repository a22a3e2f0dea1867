/*
 * Presents several repositories as one: each child's add-item events are passed on with the child
 * as the source, and synchronization is reported as supported when any child supports it. An
 * update runs a full update on each child that synchronizes, one after another, while progress is
 * counted over every child. Building the list makes one group item per child, in constructor
 * order, holding that child's items. Setting the list control passes it down to the children
 * before storing it on the composite.
 */
using System;
using System.Collections.Generic;
using MyOE.Data;
using MyOE.UI.Controls;
using MyOE.Utils;

namespace MyOE.Data.Composite
{
	
	public class CompositeRepository : Repository
	{
		/// <summary>
		/// Children in constructor order; this order sets both the update order and the group
		/// order.
		/// </summary>
		private Repository[] _repositories;

		public CompositeRepository(params Repository[] repositories)
		{
			_repositories = repositories;
			foreach (Repository repository in _repositories)
			{
				repository.AddItemEvent += new AddItemHandler(OnCompositeAddItem);
			}
		}

		private void OnCompositeAddItem(IItem item, Repository source)
		{
			FireAddItemHandler(item, source);
		}

		public override bool SupportSynchronization()
		{
			foreach (Repository repository in _repositories)
			{
				if (repository.SupportSynchronization())
					return true;
			}
			return false;
		}

		/// <summary>
		/// The update type passed in is ignored: each child gets a Full update with no
		/// notification. Maximum counts all children, syncing or not, so the counter is advanced
		/// for every child and reaches Maximum. A child's exception is reported and the loop goes
		/// on, and the finally block still ends the task.
		/// </summary>
		public override void UpdateFromServer(Repository.UpdateType updatetype, IProgressNotification notification)
		{
			try
			{
				if (notification != null)
					notification.Maximum = _repositories.Length;

				foreach (Repository repository in _repositories)
				{
					if (repository.SupportSynchronization())
					{
						if (notification != null && repository.AssociatedFolderItem != null)
							notification.StatusText = repository.AssociatedFolderItem.Caption;

						try
						{
							repository.UpdateFromServer(Repository.UpdateType.Full, null);
						}
						catch (Exception ex)
						{
							if (notification != null)
								notification.ReportError("Error while synching RSS: " + ex.Message + "<br/>", null);
						}
					}
					if (notification != null)
						notification.CurrentValue++;
				}
			}
			finally
			{
				if (notification != null)
					notification.TaskTerminated();
			}
		}

		public override void CreateListFromDB()
		{
			Items = new ItemList();
			foreach (Repository repository in _repositories)
			{
				// A child is loaded only when it holds no items, so a child whose load gave zero
				// rows is loaded again on each call.
				if (repository.Items.Count == 0)
					repository.CreateListFromDB();

				// The group title is the caption of the child's first column, asked for with no
				// list control.
				ItemsGroupItem group = new ItemsGroupItem(repository.GetColumns(null)[0].Caption, this);
				group.SubItem = repository.Items;
				Items.Add(group);
			}
		}

		public override List<Column> GetColumns(ListCtrl ctrl)
		{
			List<Column> columns = new List<Column>();
			columns.Add(new FullColumn("name", "Name", "Contact Name", 250));
			columns[0].Indent = 1;
			return columns;
		}

		public override ListCtrl CurrentListCtrl
		{
			get
			{
				return base.CurrentListCtrl;
			}
			set
			{
				// Children get the control before the composite's base does.
				foreach (Repository repository in _repositories)
				{
					repository.CurrentListCtrl = value;
				}
				base.CurrentListCtrl = value;
			}
		}
	}
}
