using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using MyOE.UI.Controls;
using MyOE.Data.Folders;
using MyOE.Data.Messages;

#if INCLUDE_FEEDS
#endif

using System.ComponentModel;
using System.Runtime.CompilerServices;
using MyOE.Utils;
using MyOE.Data.Contacts;

namespace MyOE.Data
{
	/// <summary>
	/// Summary description for Repository.
	/// </summary>
	public abstract class Repository : RootItem, IRepository, IListCtrlRepository, IEnumerable, IItem, IDisposable
	{
        public event AddItemHandler AddItemEvent;

        protected void FireAddItemHandler(IItem item, Repository source)
        {
            if (AddItemEvent != null)
                AddItemEvent(item, source);
        }
		GroupingType _groupingType = GroupingType.None;
		
		Thread			 _queueThread;
		public Queue	 _addQueue = Queue.Synchronized(new Queue());
		AutoResetEvent	 _addQueueAvailable;
		AutoResetEvent	 _addQueueEmpty;
		
		bool			 _endQueueThread = false;

        #region List of all repositories active
        public string _debugCreationStackTrace = "";
        public static List<Repository> _debugRepositoryList = new List<Repository>();
        #endregion 

		public Repository()
		{
			ListCtrls = new ArrayList();
			
			_addQueueAvailable = new AutoResetEvent(false);
			_addQueueEmpty = new AutoResetEvent(false);

            #region List of all repositories active
            _debugRepositoryList.Add(this);

            StackTrace t = new StackTrace(true);
            _debugCreationStackTrace = t.ToString();
            
            #endregion 
		}

		#region IRepository Members

		string _tableName;
		[Browsable(false)]
		public string TableName
		{
			get
			{
				return _tableName;
			}
				
			set
			{
				_tableName = value;
			}
		}

		public virtual string Param
		{
			set
			{
			}
		}

		[Browsable(false)]
		public virtual string WarningMessage
		{
			get
			{
				return "";
			}
		}

		public override bool RemoveItem(Item item)
		{
			if (CurrentListCtrl != null && CurrentListCtrl.Selection.Contains(item))
				CurrentListCtrl.Selection.Remove(item);

			return base.RemoveItem(item);
		}

		public virtual bool Contains(IItem item)
		{
			return false;
		}

		public virtual void DeleteAllItemsFromDB()
		{
			CreateListFromDB();

			foreach (Item i in GetFlatList())
				i.OnDelete();

			int count = DatabaseHelper.ExecuteNonQuery("DELETE FROM " + TableName + " " + QueryString);
			Trace.Write(count.ToString() + " items removed from DB");
			Items = null;
		}

		public virtual Item GetFullItem(Item item)
		{
			return item;
		}

		public virtual bool DeleteItemFromDB(IItem item)
		{
			try
			{
				if (item.OnDelete())
				{
					if (DirtyItemList.IndexOf(item) >= 0)
					{
						DirtyItemList.Remove(item);
					}

					string query = "DELETE FROM " + TableName + " WHERE id=" + item.ID;
					if (DatabaseHelper.ExecuteNonQuery(query) == 1)
					{
						RemoveItem(item as Item);
						return true;
					}

					return false;
 
				}

				return false;
						   
			}
			catch (Exception e)
			{
				return false;
			}
		}

        public virtual void UpdateFromServer(UpdateType updatetype, MyOE.Utils.IProgressNotification notification)
        {
        }

        public virtual bool SupportSynchronization()
        {
            return false;
        }

		public ItemList CreateItemsFromQuery(string query)
		{
			try
			{
                Trace.WriteLine(query);
				DatabaseHelper.WaitMutex();

				ItemList list = new ItemList();

				using(IDbConnection con = DatabaseHelper.CreateDBConnection())
				{
					try
					{
						con.Open();

						using(IDbCommand myCommand = con.CreateCommand())
						{
							myCommand.CommandText = query;

							try
							{
								// we  need to get this mutex because we lock the table while we read if
								IDataReader reader = myCommand.ExecuteReader();
								using (reader)
								{
									while (reader.Read())
									{
										Item item = CreateItemFromReader(reader);
										list.Add(item);

									}
								}

							}
							catch (Exception)
							{

							}
						}
					}
					catch (Exception)
					{
						
					}
					finally
					{
                        con.Close();
						
					}
				}

				return list;
			}
			finally
			{
				DatabaseHelper.ReleaseMutex();
			}
		}

		public void EnumerateAllItems(EnumerateItemsHandler handler, IProgressNotification notification)
		{
			EnumerateAllItems(SelectQueryString, handler, notification);
		}

        public void EnumerateAllItems(string query, EnumerateItemsHandler handler, IProgressNotification notification)
		{
			try
			{
                Trace.WriteLine(query);
                
				DatabaseHelper.WaitMutex();

				using(IDbConnection con = DatabaseHelper.CreateDBConnection())
				{
					try
					{
						con.Open();

						using(IDbCommand myCommand = con.CreateCommand())
						{
							myCommand.CommandText = query;

							try
							{
                                Trace.WriteLine("before execute reader...");

								// we  need to get this mutex because we lock the table while we read if
								IDataReader reader = myCommand.ExecuteReader();
								using (reader)
								{
                                    Trace.WriteLine("reading data...");

									while (reader.Read())
									{
										RepositoryItem item = (RepositoryItem)CreateItemFromReader(reader);

										DatabaseHelper.ReleaseMutex();
										try
										{
											handler(con, item, notification);
										}
										finally
										{
											DatabaseHelper.WaitMutex();
										}

										item = null;
									}
								}
							}
							catch (Exception e)
							{

							}
						}
					}
					catch (Exception e)
					{
					}
					finally
					{
                        con.Close();
						
					}
				}
				
			}
			finally
			{
				DatabaseHelper.ReleaseMutex();
			}
		}

		public virtual void ModifyItemFolder(FolderItem folder, IDbConnection connection)
		{
		}

        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        virtual public IItem CreateItemFromField(string field, string value)
		{
		    string query;
            if (field == "id")
            {
                int id;
                if (!int.TryParse(value, out id))
                    return null;
                query = "select *  from " + TableName + " where " + field + "=" + id;
            }
            else
                query = "select *  from " + TableName + " where " + field + "='" + EscapeSqlValue(value) + "'";

            return CreateItemFromQuery(query);
		}

        public ItemList CreateItemsFromField(string field, string value)
		{
		    string query;
            if (field == "id")
            {
                int id;
                if (!int.TryParse(value, out id))
                    return new ItemList();
                query = "select *  from " + TableName + " where " + field + "=" + id;
            }
            else
                query = "select *  from " + TableName + " where " + field + "='" + EscapeSqlValue(value) + "'";
            
			return CreateItemsFromQuery(query);
		}

        public Item GetItemFromField(string field, string value)
        {
            foreach (Item i in GetFlatList())
            {
                if ((string)i.Properties[field] == value)
                    return i;
            }

            return null;
        }

		public IItem CreateItemFromQuery(string query)
		{
            
            try
            {
                ItemList list = CreateItemsFromQuery(query);
                if (list.Count > 0)
                {
                    return list[0];
                }
            }
            catch
            {
            }

			return null;
		}

		public virtual Item CreateItemFromReader(IDataReader reader)
		{
			return new RepositoryItem(DatabaseHelper.CreateHashFromReader(reader), this);
		}

		public IEnumerator GetEnumerator()
		{
			if (Items == null)
				return null;

			return Items.GetEnumerator();
		}

		private FolderItem _currentFolderItem = null;

		public void UpdateFolderItem()
		{
			using(IDbConnection con = DatabaseHelper.CreateDBConnection())
			{
				try
				{
					con.Open();
					
					if (AssociatedFolderItem != null)
					{
						ModifyItemFolder(AssociatedFolderItem, con);
						AssociatedFolderItem.Invalidate();
					}

				}
				finally
				{
                    con.Close();
				}
			}
		}
		[Browsable(false)]
		public FolderItem AssociatedFolderItem
		{
			get
			{
				return _currentFolderItem;
			}
			set
			{
				if (value != null)
				{
					_currentFolderItem = value;
					ItemsDisplayMode = _currentFolderItem.ItemsDisplayMode;
					ItemsGroupingType = _currentFolderItem.ItemsGroupingType;

				}
			}
		}

        public virtual IItem CreateNewEmptyItem()
        {
            return CreateItemFromReader(null);
        }

		 int _group = 0;
		[Browsable(false)]
		public override int Group
		{
			get
			{
				return _group;
			}
			set
			{
				_group = value;
			}
		}

		#endregion

        #region ListView control
        ListCtrl _currentListCtrl = null;
        
        [Browsable(false)]
		public virtual ListCtrl CurrentListCtrl
		{
            get
            {
                return _currentListCtrl;
            }
            set
            {
                _currentListCtrl = value;
            }
		}

        public virtual void ResortList()
        {
            ItemList newList = PurifyItems(GetFlatList(), typeof(RepositoryItem));
            SortList(newList);
            Invalidate();
        }
        		
		/// <summary>
		/// related List control that the repository is drawn on
		/// </summary>
		protected ArrayList ListCtrls;

        public virtual bool SupportFolderCount
        {
            get
            {
                return true;
            }
        }

		public void UpdateListCtrl()
		{
			lock (ListCtrls)
			{
				foreach (ListCtrl ctrl in ListCtrls)
				{
					ctrl.AdjustScrollBar();
					ctrl.Invalidate(false);
				}
			}
		}
		#endregion

		[Browsable(false)]
        public virtual bool CanBeDynamicallyUpdatedFromServer { get { return false; } }
		
		protected virtual int _AddItem(IDbConnection connection, DataSet dataset, IDbDataAdapter adapter, IItem i, bool returnID
			)

		{
			RepositoryItem item = i as RepositoryItem;

			int id = -1;

			try
			{
				DatabaseHelper.WaitMutex();

				DataRow row = dataset.Tables[0].NewRow();
				
                if (item.ParentID == null)
                    item.ParentID = "-1";

                if (item.Group <= 0)
                    item.Group = 0;
				
				item.UpdateRow(row);

                    
				dataset.Tables[0].Rows.Add(row);
					

				if (returnID)
				{
					adapter.Update(dataset);
					dataset.AcceptChanges();
					
					IDbCommand cmd = connection.CreateCommand();
					cmd.CommandText = "SELECT @@IDENTITY";
					
					id = (int)cmd.ExecuteScalar();
					item.ID = id.ToString();
				}
			}
			finally
			{
				DatabaseHelper.ReleaseMutex();
			}

            if (AddItemEvent != null)
                AddItemEvent(item, this);

			return id;
		}

		public virtual int Add(IItem item)
		{
			RepositoryItem repositoryItem = item as RepositoryItem;
			if (repositoryItem.Owner != this)
			{
				if (repositoryItem.Owner.DirtyItemList.Contains(item))
					repositoryItem.Owner.DirtyItemList.Remove(item);
				repositoryItem.Owner = this;
			}			
			
			using(IDbConnection connection = DatabaseHelper.CreateDBConnection())
			{
				connection.Open();
				
				IDbDataAdapter adapter = DatabaseHelper.CreateDataAdapter("SELECT TOP 1 * FROM " + TableName, connection);
				
				DataSet dataset = new System.Data.DataSet();
				adapter.Fill(dataset);
				
                try
                {
                    _AddItem(connection, dataset, adapter, item, true);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                    return -1;
                }

				adapter.Update(dataset);
				connection.Close();

			}

			return int.Parse(item.ID);
		}
		
		public virtual bool AsyncAdd(IItem item)
		{
			if (_queueThread == null)
			{
				_endQueueThread = false;

				_queueThread = new Thread(new ThreadStart(this.QueueEmptyThread));
				_queueThread.Start();
				_addQueueEmpty.WaitOne();
			}
			
			_addQueueEmpty.Reset();
			_addQueue.Enqueue(item);
			_addQueueAvailable.Set();
			
			
			while(_addQueue.Count > 5)
			{
				Thread.Sleep(50);
			}

			return true;

		}

		void QueueEmptyThread()
		{
			while(!_endQueueThread)
			{
				_addQueueEmpty.Set();

				_addQueueAvailable.WaitOne(1000, true);

				using(IDbConnection connection = DatabaseHelper.CreateDBConnection())
				{
					connection.Open();
					
					IDbDataAdapter adapter = DatabaseHelper.CreateDataAdapter("SELECT TOP 1 * FROM " + TableName, connection);
					
					DataSet dataset = new System.Data.DataSet();
					adapter.Fill(dataset);

					while(_addQueue.Count > 0)
					{
						try
						{
							RepositoryItem item = (RepositoryItem) _addQueue.Dequeue();

							if (item is MyOE.Data.Messages.MessageItem)
							{
								_AddItem(connection, dataset, adapter, item, true);
							}
							else
							{
								_AddItem(connection, dataset, adapter, item, true);
							}

						}
						catch(Exception e)
						{
							Trace.WriteLine(e.ToString());
						}

					}


					adapter.Update(dataset);
					connection.Close();

				}
				
			}

			_addQueueEmpty.Set();
		}

		public virtual void EndAdd()
		{
			_endQueueThread = true;
			if (_queueThread != null)
			{
				_queueThread.Join();
				_queueThread = null;
			}
		}


		DisplayMode _displayMode = DisplayMode.SmallImage;
		public DisplayMode ItemsDisplayMode
		{
			get
			{
				return _displayMode;
			}
			set
			{
				_displayMode = value;
				if(AssociatedFolderItem!=null && AssociatedFolderItem.ItemsDisplayMode!=value)
				{
					AssociatedFolderItem.ItemsDisplayMode = value;
					AssociatedFolderItem.Commit();
					CreateListFromDB();
					
					// HACK: the add view should perform the need invalidation
					AddView(CurrentListCtrl);

					Invalidate();
				}
			}
		}
		public SortOrder ItemsSortOrder
		{
			get
			{
				if (AssociatedFolderItem != null)
					return AssociatedFolderItem.ItemsSortOrder;
				else
					return SortOrder.Ascending;
			}
			set
			{
				if (AssociatedFolderItem != null)
					AssociatedFolderItem.ItemsSortOrder = value;
			}
		}

		[Browsable(false)]
		public virtual DisplayMode DrawItemsDisplayMode
		{
			get { return ItemsDisplayMode; }
		}

		public GroupingType ItemsGroupingType
		{
			get
			{
				return _groupingType;
			}
			set
			{
				_groupingType = value;
				if(AssociatedFolderItem!=null)
					AssociatedFolderItem.ItemsGroupingType = value;
			}
		}

		public virtual bool SupportDisplayMode(DisplayMode mode)
		{
			return true;
		}

		public virtual bool SupportGroupingMode(GroupingType mode)
		{
			return true;
		}

		public virtual List<Column> GetColumns(ListCtrl ctrl)
		{
			return	null;
		}
		#region Sort And purify list
		public virtual void SortList(ItemList list)
		{
            if (Items != null)
            {
                lock (Items)
                {
                    Items = new ItemList();
                    foreach (Item i in list)
                        AddChild(i);
                }
            }
            else
            {
                Items = new ItemList();

                foreach (Item i in list)
                    AddChild(i);
            }
		}

		public virtual ItemList PurifyItems(ItemList toclean, Type type)
		{
			ItemList savedDirtyList = DirtyItemList;
			DirtyItemList = new ItemList();

			ItemList result = new ItemList();
			foreach (Item i in toclean)
			{
				if (type.IsInstanceOfType(i))
				{
					i.SubItem = null;
					i.SetParent(this);
					i.Visible = true;
					i.Collapsed = false;
					result.Add(i);
				}
			}

			DirtyItemList = savedDirtyList;
			return result;
		}

        private ItemList _tmpList = new ItemList();
        public ItemList DirtyItemList = new ItemList();
        private int _enumerateItemQuota = 20;

        protected int EnumerateItemQuota
        {
            get { return _enumerateItemQuota; }
            set { _enumerateItemQuota = value; }
        }

        private bool EnumerateCreateListFromDB(IDbConnection con, IItem item, IProgressNotification notification)
        {
            _tmpList.Add(item);

            if (_tmpList.Count % EnumerateItemQuota == 0)
            {
                PurifyItems(_tmpList, _tmpList[0].GetType());

                SortList(_tmpList);

                Invalidate();

                return false;
            }

            return true;
        }

        public virtual void CreateListFromDB()
        {
            // Commit all dirty item to the DB before retrieving them from the DB
            Commit();

            _tmpList = new ItemList();
            EnumerateAllItems(SelectQueryString, new EnumerateItemsHandler(this.EnumerateCreateListFromDB), null);

            if (_tmpList.Count > 0)
            {
                PurifyItems(_tmpList, _tmpList[0].GetType());

                SortList(_tmpList);
            }
            else
            {
                Items = new ItemList();
            }

            Invalidate();
        }

        public void Invalidate()
        {
            foreach (ListCtrl ctrl in ListCtrls)
                if (ctrl.CurrentDataSource == this)
                {
                    if (ctrl.InvokeRequired)
                    {
                        MethodInvoker inv = new MethodInvoker(ctrl.InvalidateControl); ctrl.BeginInvoke(inv);
                    }
                    else
                    {
                        ctrl.AdjustScrollBar();
                        ctrl.InvalidateControl();
                    }
                }
        }
		#endregion

		public virtual void AddView(ListCtrl ctrl)
		{
			ctrl.CurrentDataSource = this;
			ctrl.Columns = GetColumns(ctrl);

			if (!ListCtrls.Contains(ctrl))
				ListCtrls.Add(ctrl);

			ctrl.Selection.Clear();
			if (Items == null)
			{
				CreateListFromDB();
			}

			// if an exception occur (say setting the scrollbar) the item will not be drawn
			ctrl.AdjustScrollBar();
			
			ctrl.Invalidate();
			
		}

		#region IListCtrlRepository Members

		public virtual void Commit(IDbConnection con, RepositoryItem item)
		{
            GlobalRepositories.FireRepositoryItemBeforeCommit(item);

            Commit(con, TableName, item);

			if (DirtyItemList.Contains(this))
				DirtyItemList.Remove(this);

            GlobalRepositories.FireRepositoryItemAfterCommit(item);
        }

		public static void Commit(IDbConnection con, string table, RepositoryItem item)
		{
			if (item.ID == "-1")
				return;
			try
			{
				DatabaseHelper.WaitMutex();

				IDbDataAdapter dataAdapter = null;
				try
					{
						try
						{
							dataAdapter = DatabaseHelper.CreateDataAdapter(item.Owner.GetUpdateQueryString(item), con);
							
							using(DataSet dataSet = new DataSet())
							{
								dataAdapter.Fill(dataSet);

							    string query = item.Owner.GetUpdateQueryString(item);

                                try
                                {
                                    dataAdapter = DatabaseHelper.CreateDataAdapter(query, con);
                                    dataSet.Reset();

                                    dataAdapter.Fill(dataSet);
                                }
                                catch (Exception e)
                                {
                                    Trace.WriteLine("Exception while commiting data: " + e.ToString());
                                }

								// Modify or add row
								DataRow row = dataSet.Tables[0].Rows[0];

                                try
                                {
                                    item.UpdateRow(row);
                                    dataAdapter.Update(dataSet);
                                }
                                catch (Exception e)
                                {
                                    Trace.WriteLine("Exception while commiting data: " + e.ToString());
                                    throw;
                                }

							}
						}
						catch (Exception e)
						{
							throw;
						}
					}
				finally
					{
						IDisposable disposableAdapter = dataAdapter as IDisposable;
						if (disposableAdapter != null)
							disposableAdapter.Dispose();
					}
			}
            catch (Exception)
			{
				throw;
			}
			finally
			{
				DatabaseHelper.ReleaseMutex();
			}
		}


        public void CommitAllItems(IDbConnection con, string query, ItemList list)
		{
			try
			{
				DatabaseHelper.WaitMutex();

                Hashtable hashItems = new Hashtable(list.Count);
                foreach (Item i in list)
                    hashItems[i.ID] = i;

				IDbDataAdapter dataAdapter = null;
				try
				{
					dataAdapter = DatabaseHelper.CreateDataAdapter(query, con);
					using(DataSet dataSet = new DataSet())
					{

						dataAdapter.Fill(dataSet);
						foreach (DataRow row in dataSet.Tables[0].Rows)
						{
							RepositoryItem item = hashItems[row["id"].ToString()] as RepositoryItem;
							if (item != null)
							{
								item.UpdateRow(row);
							}
						}

						dataAdapter.Update(dataSet);
					}
				}
				finally
				{
					IDisposable disposableAdapter = dataAdapter as IDisposable;
					if (disposableAdapter != null)
						disposableAdapter.Dispose();
				}
			}
            catch (Exception)
            {
            }
            finally
            {
                DatabaseHelper.ReleaseMutex();
            }
        }
		#endregion

		public Item this[string ID]
		{
			get
			{
				foreach (Item item in GetFlatList())
					if (item.ID == ID) return item;
				
				return null;
			}
		}

		#region IRepository Membertransition
		[Browsable(false)]
		public virtual int Count
		{
			get
			{
                string query = "select count(*) from " + TableName + " " + QueryString;

                return DatabaseHelper.ExecuteScalarQuery(query);
			}
		}

		[Browsable(false)]
        public IItem this[int index]
		{
			get
			{
				return Items[index];
			}
			set
			{
                Items[index] = value;
			}
		}
		#endregion

		#region ILocalCachingRepository Member

		[Browsable(false)]
		public virtual ItemList Items
		{
			get
			{
				return SubItem;
			}
			set
			{
				if (SubItem != value)
				{
					Commit();
					SubItem = value;
				}
			}
		}

		public override void Commit()
		{
			if (DirtyItemList == null || DirtyItemList.Count == 0)
				return;

			// the dirty item list might be modified while in the loop...
			lock(DirtyItemList)
			{
				ItemList failedItems = new ItemList();
				using(IDbConnection connection = DatabaseHelper.CreateDBConnection())
				{
					connection.Open();
					DirtyItemList.ForEach(delegate(IItem i) 
                            {
                                try
                                {
                                    this.Commit(connection, i as RepositoryItem);
                                }
                                catch (Exception e)
                                {
                                    Trace.WriteLine("Exception while commiting data: " + e.ToString());
                                    failedItems.Add(i);
                                }
                            });
					connection.Close();
				}

				DirtyItemList.Clear();
				foreach (IItem failed in failedItems)
					DirtyItemList.Add(failed);
			}
		}

		#endregion

        protected virtual void Dispose(bool disposing)
        {
            try
            {
                Commit();

                #region List of all repositories active
                
                if (_debugRepositoryList.Contains(this))
                    _debugRepositoryList.Remove(this);

                #endregion 
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        ~Repository()
        {
            Dispose(false);

            #region List of all repositories active 

            if (_debugRepositoryList.Contains(this))
                _debugRepositoryList.Remove(this);

            #endregion
		}

		#region IListCtrlRepository Member

		public virtual Bitmap GetFolderIcon(FolderItem item)
		{
            return MyOEData.Properties.Resources.folder;
        }
		#endregion
		
		#region IListCtrlItem Members

		public virtual void LeftClick(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs)
		{
		}

		public virtual void RightClick(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs)
		{
		}

		public virtual void MiddleClick(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs)
		{	
		}

		public virtual void RightClickUp(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs)
		{
		}

		public virtual void DoubleClick(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs)
		{
		}

		#endregion

        public override string ToString()
        {
            // for debug purpose
            return base.ToString();
        }

		[Browsable(false)]
		public virtual string QueryString
		{
			get
			{
				return "";
			}
		}
		
		[Browsable(false)]
		protected virtual string SelectQueryString
		{
			get
			{
				return "select * from " + TableName + " " + QueryString;
			}
		}

		protected virtual string GetUpdateQueryString(RepositoryItem item)
		{
			return "SELECT * FROM " + TableName + " WHERE id=" + item.ID;
		}

        public enum UpdateType
        {
            Full,
            HeaderOnly,
            None
        }
    }
}
