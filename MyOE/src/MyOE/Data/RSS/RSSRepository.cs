/*
 * Keeps one RSS feed's items in the rss table and in memory. UpdateFromServer downloads the feed
 * through GetRSSFeed and matches entries by guid against the stored items. It stores new entries,
 * replaces entries whose date changed, then trims the table to MaximumMessageCount. SortList
 * groups loaded items under date headers for display. Per-folder settings live as strings in
 * AssociatedFolderItem.Param. RSSFolderRepository reuses all of this for a folder whose filter ORs
 * together the feed filters of its child RSS folders.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MyOE.Data.Messages;
using MyOE.UI.Controls;
using MyOE.Utils;
using MyOE.Data.Folders;
using MyOE.Data.RSS;
using MyOE.Net.Proxy;
using System.Net;
using QuickHtml;

namespace MyOE.Data.RSS{
    public class RSSRepository : Repository
    {
        /// <summary>
        /// Feed address; QueryString filters rows on it and Contains compares items against it.
        /// </summary>
        string _feedUrl;

        #region - constructor -

        /// <summary>
        /// With an empty URL, QueryString matches only rows whose feed column is empty.
        /// </summary>
        public RSSRepository() : this( ""){}

        #endregion

        /// <summary>
        /// Loads rows whose field is in the given values. For "id" the values go in unquoted, so
        /// {"3","7"} gives (3, 7). For any other field each value is quoted with single quotes
        /// doubled, so {"a'b"} gives ('a''b'). The field name is inserted as given. A null or empty
        /// array returns an empty list without querying.
        /// </summary>
        public virtual ItemList CreateItemFromField(string field, string[] value){
            if( value == null || value.Length == 0) 
                return new ItemList();

			StringBuilder builder = new StringBuilder();
			builder.Append("(");
			
			if( field == "id") {
				builder.Append( value[0]);
				for( int i=1; i < value.Length;i++)
					builder.Append( ", " + value[ i]);
			}else{
				builder.Append( "'"+EscapeSql(value[0])+"'");
				for( int i=1; i < value.Length;i++)
					builder.Append( ", '" + EscapeSql(value[ i])+ "'");
			}
			builder.Append(")");

			string sq = "select id, title, feed, rssguid, link, feedtitle, headerdate, receiveddate, readstatus, "+
            "enclosureurl, enclosuresize, enclosurename, enclosuremimetype, category from "+TableName+" where "+field+" in "+
            builder.ToString();
			
			return CreateItemsFromQuery( sq);
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a SQL string literal; null stays null.
        /// </summary>
        protected static string EscapeSql(string value){
            if( value == null)
                return null;
            return value.Replace("'", "''");
        }

        /// <summary>
        /// When the stored text is missing or does not parse, 1000 is written back to the parameter
        /// and returned.
        /// </summary>
        public int MaximumMessageCount{
            get{
                try{
                    return Int32.Parse(AssociatedFolderItem.Param["maximum.message.count"]);
                }catch{
                    MaximumMessageCount = 1000;
                    return 1000;
                }
            }
            set{
                AssociatedFolderItem.Param["maximum.message.count"] =
                    value.ToString();
            }
        }

        /// <summary>
        /// A null folder, a missing or empty parameter and non-numeric text all give DoNotDownload.
        /// Otherwise the stored integer is cast to the enum with no range check.
        /// </summary>
        public EnclosureDownloadType EnclosureDownload{
            get {
                if( AssociatedFolderItem == null)
                    return EnclosureDownloadType.DoNotDownload;

                if (AssociatedFolderItem.Param["enclosure.download"]==null)
                    return EnclosureDownloadType.DoNotDownload;
                if(AssociatedFolderItem.Param["enclosure.download"] == "")
                    return EnclosureDownloadType.DoNotDownload;

                try{
                    int val = Int32.Parse(AssociatedFolderItem.Param["enclosure.download"]);
                    return (EnclosureDownloadType)val;
                }catch{
                    return EnclosureDownloadType.DoNotDownload;
                }
            }
            // Stored as the enum's integer value; ignored when no folder is attached.
            set{
                if(AssociatedFolderItem == null)
                    return;

                AssociatedFolderItem.Param["enclosure.download"] =
                    ((int)value).ToString();
            }
        }        
        
        /// <summary>
        /// Writes only the read status and, when present, the category back to the existing row;
        /// other item types are ignored. Both values go into the statement unquoted. The command
        /// runs between WaitMutex and ReleaseMutex, and the finally releases the mutex even if the
        /// command throws.
        /// </summary>
        public override void Commit(System.Data.IDbConnection con, RepositoryItem item)
        {
            if(!( item is RSSItem))
                return;

			StringBuilder builder = new StringBuilder();
			builder.Append("UPDATE rss SET  readstatus=" + item.Properties["readstatus"]);

			if( item.Properties["category"] != null)
				builder.Append( ", category=" + item.Properties["category"]);

			builder.Append(" where ID="+item.ID);
			try{
				DatabaseHelper.WaitMutex();
				using(IDbCommand cmd = con.CreateCommand()){
					cmd.CommandText = builder.ToString();
					cmd.ExecuteNonQuery();
				}       
			}finally{
				DatabaseHelper.ReleaseMutex();
			}
		}

        /// <summary>
        /// Regroups what is already in memory: flattens the grouped list, keeps only RSSItem
        /// entries so old group headers are dropped, sorts again and redraws.
        /// </summary>
        public override void ResortList()
        {
            ItemList list = PurifyItems( GetFlatList(), typeof(RSSItem));

            SortList( list);
            Invalidate();
		}

        public RSSRepository(string param){
			// Set here because every query built by this class reads TableName.
			TableName = "rss";
			FeedUrl = param;
        }

        public string FeedUrl{
            get { return _feedUrl;}
            set { _feedUrl = value; }
        }

        public override bool SupportSynchronization()
        {
            return true;
        }

        /// <summary>
        /// True only for an RSSItem whose feed URL equals this repository's.
        /// </summary>
        public override bool Contains(IItem item){
            if( !(item is RSSItem)) return false;

            RSSItem rss = item as RSSItem;
            if( rss.FeedUrl == FeedUrl)
                return true;

            return false;
        }

        public override int Add(IItem item)
        {
            RSSItem rss = item as RSSItem;
            // Items with no publish date are stamped with the current time before they are stored.
            if(rss.HeaderDate == DateTime.MinValue) 
                rss.HeaderDate = DateTime.Now;
            
            return base.Add (item);
        }
        

        /// <summary>
        /// Downloads and merges the feed, records the feed title and image, reloads from the
        /// database and trims to the cap. Any exception becomes a warning on the folder instead of
        /// propagating. The finally always fills and ends the notification.
        /// </summary>
        public override void UpdateFromServer(Repository.UpdateType updatetype, Utils.IProgressNotification notification)
        {
            try{
                if(notification != null)
                    notification.StatusText = "Downloading feed";

                // get the feed
                RSSReader.Core.Feed f;
                ItemList newlist = GetRSSFeed( FeedUrl, out f);

                // The merge needs the stored items in memory, so they are loaded when the list is
                // empty.
                if( Items == null || Items.Count == 0)
                    CreateListFromDB();
                ItemList oldlist = PurifyItems( GetFlatList(), typeof(RSSItem));
                
                if(notification != null)
                    notification.StatusText = "Synchronizing feed";

                // creat guid dictionary for old list
                Dictionary<string, RSSItem> dic_old = new Dictionary<string,RSSItem>();
                // Keyed by guid; if two stored items share a guid, the later one in the flat list
                // wins.
                foreach(RSSItem rss in oldlist){
                    dic_old[ rss.Guid] = rss;
                }

                // go through newlist and compare with old list
                foreach(RSSItem rss in newlist){
                    // An unseen guid is new: its enclosure is downloaded first, then it is stored.
                    if( !dic_old.ContainsKey( rss.Guid)){
                        // the item is new

                        // download the enclosure
                        rss.DownloadEnclosure( notification);

                        this.Add(rss);
                    }else{
                        // the item already exist, check content
                        RSSItem rss1 = dic_old[ rss.Guid];
                        // A known guid is replaced only when its date differs and the new date is
                        // real. Add stamps undated entries with the current time, so without the
                        // MinValue check an undated entry would differ on every update and be
                        // replaced each time.
                        if( rss1.HeaderDate != rss.HeaderDate){
                            if( rss.HeaderDate != DateTime.MinValue){
                                // something change in the content
                                // has to updated

                                // delete old item
                                rss1.Owner.DeleteItemFromDB(rss1);
                                
                                // download the enclosure
                                rss.DownloadEnclosure( notification);

                                // add new item
                                this.Add( rss);
                            }
                        }
                    }
                }

                // The title is always stored; the image URL only when the feed has an image.
                if( AssociatedFolderItem != null){
                    AssociatedFolderItem.Param["feedtitle"] = f.Title;

                    if( f.Image != null)
                        AssociatedFolderItem.Param["feedimage"] = f.Image.Url;
                }

                // Reload so the trimming below sees the rows just added and deleted.
                CreateListFromDB();
                
                {
                    ItemList l = PurifyItems( GetFlatList(), typeof(RSSItem));
                    
                    // After sorting with MessageComparer(0) and reversing, items are deleted from
                    // the front. With a cap of 1000 and 1005 items, l[0] is deleted five times,
                    // from both the database and l.
                    l.Sort( new MessageComparer( 0));
                    l.Reverse();

                    while(l.Count > MaximumMessageCount){
                        DeleteItemFromDB(l[0]);
                        l.RemoveAt(0);
                    }

                    // Clears any warning left by an earlier failed update.
                    if (AssociatedFolderItem!=null)
                    {
                        AssociatedFolderItem.ShowWarning = false;
                        AssociatedFolderItem.WarningMessage = "";
                    }               
                }
            }catch(Exception e){
                if (AssociatedFolderItem!=null)
                {
                    AssociatedFolderItem.ShowWarning = true;
                    AssociatedFolderItem.WarningMessage = "<b>Error while updating:</b> <br/>" + e.Message;
                }
            }finally{
                if( notification != null){
                    notification.CurrentValue = notification.Maximum;
                    notification.TaskTerminated();
                }
            }
        }

        public ItemList GetRSSFeed(string url, out RSSReader.Core.Feed feed){
            feed = null;
            
            RSSReader.Core.WebRSSCatcher catcher = new RSSReader.Core.WebRSSCatcher( url);
            string urlproxy = AutoProxy.GetProxyForUrl( url);
            if (!String.IsNullOrEmpty(urlproxy)){
                WebProxy myProxy = new WebProxy("http://" + urlproxy);
                myProxy.UseDefaultCredentials = true;
                catcher.Proxy = myProxy;
            }

            RSSReader.Core.RSSReader reader = new RSSReader.Core.RSSReader( catcher);
            feed = reader.ReadFeed();

            ItemList items = new ItemList();
            if( feed.Unread){
                Console.WriteLine("Have new items...");
                RSSReader.Core.RSSItems rssitems = feed.Items;
                // Sorted with the reader's read-status comparer, so the returned list keeps that
                // order.
                rssitems.Sort( new RSSReader.Core.Comparers.ReadStatusComparer());
                
                foreach(RSSReader.Core.RSSItem rssitem in rssitems){
                    // Each entry becomes an unread RSSItem tagged with this repository's feed URL,
                    // which QueryString and Contains later match on. Title and description are
                    // un-XMLized. Enclosure fields are copied only when an enclosure URL exists.
                    RSSItem item = new RSSItem(new Hashtable(), this);
                    item.Title = HTMLParser.UnXMLize(rssitem.Title);
                    item.HeaderDate = rssitem.PublishDate;
                    item.ReceivedDate = DateTime.Now;
                    item.FeedContent = HTMLParser.UnXMLize(rssitem.Description);
                    item.Link = rssitem.Link;
                    item.FeedTitle = feed.Title;
                    item.FeedUrl = ((RSSRepository)this).FeedUrl;
                    item.Read = false;
                    item.Guid = rssitem.Guid;
                    if(!String.IsNullOrEmpty(rssitem.EnclosureUrl)){
                        item.EnclosureUrl = rssitem.EnclosureUrl;
                        item.EnclosureSize = rssitem.EnclosureSize;
                        item.EnclosureMimetype = rssitem.EnclosureMimetype;
                    } 

                    items.Add( item);
                }

            }
            return items;
        }

        public override List<Column> GetColumns(ListCtrl ctrl)
        {
            List<Column> cols = new List<Column>();
				// A single Name column, 250 wide.
				cols.Add( new FullColumn("name", "Name", "Contact Name", 250));

                cols[ 0].Indent = 1;
            return cols;
        }

        public override Item CreateItemFromReader(IDataReader reader)
        {
            // Each row becomes an RSSItem built from a hash of the reader's current row.
            return new RSSItem( DatabaseHelper.CreateHashFromReader(reader), this);
        }

        public override string QueryString
        {
            get	{
                // Quotes in the URL are escaped. The leading "where" matters: ModifyItemFolder
                // appends AND after it, and RSSFolderRepository strips it.
                return "where feed='" + EscapeSql(FeedUrl) +"'";
            }
        }

        /// <summary>
        /// Sorts with RSSItemComparer and stores the result as Items. When ItemsGroupingType is 0,
        /// it builds a new list of group headers. Each loop resumes at the index where the previous
        /// one stopped, and the first item that fails a group's test closes that group. An item out
        /// of date order therefore ends its group early. For any other grouping type the list
        /// handed to the base stays empty.
        /// </summary>
        public override void SortList(ItemList list)
        {
			list.Sort( new RSSItemComparer());
			Items = list;

			list = new ItemList();

            if(ItemsGroupingType == 0){
				ItemsGroupItem today = new ItemsGroupItem("Today", this);
				ItemsGroupItem yesterday = new ItemsGroupItem("Yesterday", this);
				ItemsGroupItem week = new ItemsGroupItem("Last week", this);
				ItemsGroupItem older = new ItemsGroupItem("Older", this);
				ItemsGroupItem lastmonth = new ItemsGroupItem("Last Month", this);

				// Midnight at the start of today; every span below is measured back from here.
				DateTime date = new DateTime(DateTime.Now.Year,DateTime.Now.Month, DateTime.Now.Day,0,0,0,0);

				int i=0;

				for (i = 0 ; i < this.Items.Count;i++){
                    RSSItem item = Items[i] as RSSItem;
					if( item != null){
						TimeSpan span = date.Subtract( item.HeaderDate);
						// A negative span means the item is dated after midnight today.
						if( span.TotalHours < 0)
							today.AddChild( item);
						else break;
					}
				}

				if( today.SubItem != null)
					list.Add( today);
				
				for (;i < this.Items.Count;i++){
                    RSSItem item = Items[i] as RSSItem;
					TimeSpan span = date.Subtract( item.HeaderDate);
					// Days is 0 for anything from midnight yesterday up to midnight today;
					// yesterday at 15:00 gives a span of 9 hours.
					if( span.Days == 0)
						yesterday.AddChild( item);
					else break;
				}

				if( yesterday.SubItem != null)
					list.Add( yesterday);

                // DayOfWeek counts Sunday as 0, so on Thursday day is 3. grp then runs 2 and 1,
                // giving groups named DayNames[2] and DayNames[1] that take spans of up to 1 and 2
                // whole days. On Sunday, Monday or Tuesday the loop does not run.
                int day = (int) date.DayOfWeek - 1;           
                for( int grp = day - 1; grp > 0 ; grp--){
                    string s = System.Globalization.DateTimeFormatInfo.CurrentInfo.DayNames[grp];
                    // Capitalizes the first letter of the localized day name.
                    s = s.Substring(0,1).ToUpper() + s.Substring(1);
    
                    ItemsGroupItem yesterday1 = new ItemsGroupItem(s, this);
				    for (;i < this.Items.Count;i++){
                        RSSItem item = Items[i] as RSSItem;
					    TimeSpan span = date.Subtract( item.HeaderDate);
                        if(span.Days > day - grp )
						    break;

						yesterday1.AddChild( item);
				    }
				    if( yesterday1.SubItem != null)
					    list.Add( yesterday1);
                }

				for (;i < this.Items.Count;i++){
                    RSSItem item = Items[i] as RSSItem;
					TimeSpan span = date.Subtract( item.HeaderDate);
					// Takes anything under 7 + day whole days back; on Thursday that is under 10
					// days.
					if( span.Days < 7 + day)
						week.AddChild( item);
					else break;
				}

				if( week.SubItem != null)
					list.Add( week);

				for (;i < this.Items.Count;i++){
                    RSSItem item = Items[i] as RSSItem;
					// Compares only the month number with today's; the year is not checked.
					if( item.HeaderDate.Month == date.Month)
						lastmonth.AddChild( item);
					else break;
				}

				if( lastmonth.SubItem != null)
					list.Add( lastmonth);

				// Everything left goes to Older.
				for (;i < this.Items.Count;i++){
                    RSSItem item = Items[i] as RSSItem;
					older.AddChild( item);
				}

				if( older.SubItem != null)
					list.Add( older);

            }

            // For a descending order the groups are reversed before the list goes to the base.
            if (ItemsSortOrder == SortOrder.Descending)
                list.Reverse();

            base.SortList(list);
        }

        public override Bitmap GetFolderIcon(Folders.FolderItem item)
        {
            return global::MyOEData.Properties.Resources.rss_icon; 
        }

        protected override string SelectQueryString
        {
            get{
                // The same columns as CreateItemFromField, filtered by QueryString and ordered
                // newest id first.
                return 	"select id, title, feed, rssguid, link, feedtitle, headerdate, receiveddate, readstatus, "+
               "enclosureurl, enclosuresize, enclosurename, enclosuremimetype, category from "+TableName+" "+
                    QueryString+ " ORDER BY ID DESC";
            }
        }

        public override Item GetFullItem(Item item)
        {
            // When FeedContent is still null, it is filled from a select * by id, along with
            // Enclosure. The same instance is returned.
            if(item is RSSItem && (item as RSSItem).FeedContent == null){
                RSSItem rss = item as RSSItem;
                RSSItem fullitem = (RSSItem)CreateItemFromQuery("select * from rss where id=" + item.ID);
                rss.FeedContent = fullitem.FeedContent;
                rss.Enclosure = fullitem.Enclosure;
            }
            return item;
        }


        public override void ModifyItemFolder(FolderItem folder, IDbConnection connection){
            
                // Appends AND to QueryString, so QueryString must begin with a where clause. The
                // unread count comes from the database; the total comes from Count.
                string s = "select count(*) from " + TableName + " "+ 
                    QueryString + " AND readstatus=0";
                
                int i = DatabaseHelper.ExecuteScalarQuery(s);

                folder.UnreadItemCount = i;
                folder.ItemCount = Count;
        }
    }
    
    /// <summary>
    /// Aggregate folder: it never synchronizes or downloads, and shows the items of every child
    /// folder whose test repository is an RSS repository.
    /// </summary>
    public class RSSFolderRepository : RSSRepository{
        /// <summary>
        /// The argument is ignored. The feed URL is empty, so with no RSS children the filter
        /// matches only rows with an empty feed.
        /// </summary>
        public RSSFolderRepository(string data) : base("")
        {}
        
        public override bool SupportSynchronization()
        {
            return false;
        }

        public override bool SupportFolderCount
        {
            get { return false; }
        }

        /// <summary>
        /// Wraps each child RSS repository's filter, with "where" removed, in parentheses and joins
        /// them with OR. Two children give "where ( ( feed='a') OR ( feed='b'))". With no children,
        /// or none that are RSS, it falls back to the base filter.
        /// </summary>
        public override string QueryString {
            get{
                StringBuilder builder = new StringBuilder();
                if( this.AssociatedFolderItem.SubItem == null || 
                    this.AssociatedFolderItem.SubItem.Count == 0)
                    return base.QueryString;


                foreach(FolderItem i in AssociatedFolderItem.SubItem){
                    if( i.CreateTestRepository() is RSSRepository){
                        Repository repos = i.CreateTestRepository();
                        
                        string s = repos.QueryString.Replace("where","");
                        if( builder.Length > 0)
                            builder.Append(" OR ");
                        else builder.Append(" where ( ");
                        
                        builder.Append("(");
                        builder.Append( s );
                        builder.Append(")");
                    }
                }

                if( builder.Length == 0)
                    return base.QueryString;
                builder.Append(")");
                return builder.ToString();
            }
        }

        public override void UpdateFromServer(Repository.UpdateType updatetype, Utils.IProgressNotification notification){
            // Nothing to download; it only ends the notification.
            if( notification != null)
                notification.TaskTerminated();
        }

        public override Bitmap GetFolderIcon(Folders.FolderItem item) {
            return global::MyOEData.Properties.Resources.folderrss; 
        }
    }
}
