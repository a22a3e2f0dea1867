/*
 * Base repository for mail messages kept in the local Message table, each repository keyed by a
 * Group number of 1000 plus an id. It builds MessageItem objects from database rows or raw message
 * source, and resolves the default posting identity from the linked folder. It also computes a
 * folder's total and unread counts through the subclass QueryString, and arranges the item list
 * for display. SortList first sorts by the current grouping type. In threaded or small-icon view
 * it then folds consecutive items into header items, and it relies on that sort to make equal keys
 * adjacent.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Identities;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages
{
  public class MailMessageRepository : MessageRepository
  {
    public MailMessageRepository(string param)
    {
      if (param.Length == 0)
      {
        this.Group = -1;
        return;
      }
      // 0x3e8 is 1000, so id "5" gives group 1005; a non-numeric id makes int.Parse throw.
      this.Group = 0x3e8 + int.Parse(param);
    }

    public override Item CreateItemFromReader(IDataReader reader)
    {
      MessageItem item = (MessageItem) base.CreateItemFromReader(reader);
      // Each row is tagged as mail or RSS content from the item's IsMail flag.
      if (item.IsMail)
      {
        item.MessageContentType = ItemMessageContentType.Mail;
      }
      else
      {
        item.MessageContentType = ItemMessageContentType.RSS;
      }
      return item;
    }

    public MessageItem CreateFromString(string message)
    {
      // Creates a fresh item with an empty property table, owned by this repository, and fills it
      // by parsing the raw source.
      MessageItem item = new MessageItem(new Hashtable(), this);
      item.RecreateMailMessageFromSource(message);
      return item;
    }

    [System.ComponentModel.Browsable(false)]
    public override PosterIdentityItem DefaultPostingIdentity
    {
      get
      {
        // The global default identity is used when there is no global default identity setting,
        // when there is no linked folder, or when the folder's stored id matches no identity.
        if (GlobalRepositories.Parameter["defaultidentity"] == null)
        {
          return GlobalRepositories.Identities.DefaultIdentity;
        }
        if (this.AssociatedFolderItem == null)
        {
          return GlobalRepositories.Identities.DefaultIdentity;
        }
        PosterIdentityItem itemById = (PosterIdentityItem) GlobalRepositories.Identities[this.AssociatedFolderItem.Param["defaultidentity"]];
        if (itemById == null)
        {
          return GlobalRepositories.Identities.DefaultIdentity;
        }
        return itemById;
      }
      set
      {
        // The setter needs a linked folder; it stores the id in that folder's parameters, where
        // the getter reads it back.
        this.AssociatedFolderItem.Param["defaultidentity"] = value.ID;
      }
    }

    public override void ModifyItemFolder(MyOE.Data.Folders.FolderItem folder, IDbConnection connection)
    {
      // QueryString starts with a where clause, so the appended AND limits the count to unread
      // rows, for example " where isspam=0 and folder=42 and messagetype<2 AND info_read=0".
      string query = "SELECT count(*) from " + this.TableName + " " + this.QueryString + " AND info_read=0";
      folder.ItemCount = Count;
      folder.UnreadItemCount = DatabaseHelper.ExecuteScalarQuery(connection, query);
    }

    public override bool SupportDisplayMode(DisplayMode mode)
    {
      return true;
    }

    public override bool SupportGroupingMode(GroupingType mode)
    {
      return true;
    }

    /// <summary>
    /// Any exception is swallowed, which leaves Items in whatever state the method had reached.
    /// </summary>
    public override void SortList(ItemList lst)
    {
      try
      {
        this.Items = lst;
        MessageComparer c = new MessageComparer(this.ItemsGroupingType);
        this.Items.Sort(c);
        // Header items are built only in threaded and small-icon views; in other views Items stays
        // the sorted flat list.
        if (this.ItemsDisplayMode == DisplayMode.Message_Threaded || this.ItemsDisplayMode == DisplayMode.small_Icon)
        {
          ItemList list = new ItemList();
          if (this.ItemsGroupingType == GroupingType.Priority)
          {
            // Priority grouping keeps the sorted items without any headers.
            list = this.Items;
          }
          else if (this.ItemsGroupingType == GroupingType.Size)
          {
            // Upper bounds in bytes are 51200, 102400, 524288, 1048576 and int.MaxValue, one after
            // each lower bound, matching the five labels.
            int[] numArray = new int[] { 0, 0xc800, 0x19000, 0x80000, 0x100000, 0x7fffffff };
            string[] strArray = new string[] { "0 - 50 Kb", "50 - 100 Kb", "100 - 500 Kb", "500 Kb - 1Mb", "more than 1Mb" };
            int index = 0;
            ItemsGroupItem item = null;
            for (int i = 0; i < strArray.Length; i++)
            {
              item = new ItemsGroupItem(strArray[i], this);
              // Each bucket takes the consecutive items smaller than its upper bound, which needs
              // ascending size order. Sizes 10000, 60000 and 2000000 fill the first, second and
              // last buckets, and the empty buckets are left out.
              while (index < this.Items.Count)
              {
                IPreviewItem item2 = (IPreviewItem) this.Items[index];
                if (item2.AttachmentSize >= numArray[i + 1])
                {
                  break;
                }
                item.AddChild(item2 as IItem);
                index++;
              }
              if (((item != null) && (item.SubItem != null)) && (item.SubItem.Count > 0))
              {
                list.Add(item);
              }
            }
          }
          else if (this.ItemsGroupingType == GroupingType.To)
          {
            string str2 = null;
            ItemsGroupItem item3 = null;
            foreach (IPreviewItem item4 in this.Items)
            {
              // A new header starts whenever the first recipient's name changes, so equal names
              // must be adjacent after sorting.
              if (item3 == null || str2 != item4.To[0].Name)
              {
                if (item3 != null)
                {
                  list.Add(item3);
                }
                item3 = new ItemsGroupItem(item4.To[0].Name, this);
                str2 = item4.To[0].Name;
              }
              item3.AddChild(item4 as IItem);
            }
            if (((item3 != null) && (item3.SubItem != null)) && (item3.SubItem.Count > 0))
            {
              list.Add(item3);
            }
          }
          else if (this.ItemsGroupingType == GroupingType.ToMail)
          {
            string email = null;
            ItemsGroupItem item5 = null;
            foreach (MessageItem item6 in this.Items)
            {
              // A group continues while the current first recipient's address contains the group's
              // address as a substring. The header shows the recipient's name, not the address.
              if (item5 == null || item6.To[0].Mail.IndexOf(email) < 0)
              {
                if (item5 != null)
                {
                  list.Add(item5);
                }
                item5 = new ItemsGroupItem(item6.To[0].Name, this);
                email = item6.To[0].Mail;
              }
              item5.AddChild(item6);
            }
            if (((item5 != null) && (item5.SubItem != null)) && (item5.SubItem.Count > 0))
            {
              list.Add(item5);
            }
          }
          else if (this.ItemsGroupingType == GroupingType.From)
          {
            string str4 = null;
            ItemsGroupItem item7 = null;
            foreach (MessageItem item8 in this.Items)
            {
              // Same grouping as for To, keyed on the sender's name.
              if (item7 == null || str4 != item8.From.Name)
              {
                if (item7 != null)
                {
                  list.Add(item7);
                }
                item7 = new ItemsGroupItem(item8.From.Name, this);
                str4 = item8.From.Name;
              }
              item7.AddChild(item8);
            }
            if (((item7 != null) && (item7.SubItem != null)) && (item7.SubItem.Count > 0))
            {
              list.Add(item7);
            }
          }
          else if (this.ItemsGroupingType == GroupingType.Mail)
          {
            string email2 = null;
            ItemsGroupItem item9 = null;
            foreach (MessageItem item10 in this.Items)
            {
              // Like ToMail, but keyed on the sender's address, with the sender's name as the
              // header.
              if (item9 == null || item10.From.Mail.IndexOf(email2) < 0)
              {
                if (item9 != null)
                {
                  list.Add(item9);
                }
                item9 = new ItemsGroupItem(item10.From.Name, this);
                email2 = item10.From.Mail;
              }
              item9.AddChild(item10);
            }
            if (((item9 != null) && (item9.SubItem != null)) && (item9.SubItem.Count > 0))
            {
              list.Add(item9);
            }
          }
          else if (this.ItemsGroupingType == GroupingType.Threaded)
          {
            // Groups consecutive items by subject after PurifySubject. The children of each group
            // are sorted by the date comparer, and then the groups themselves are.
            MessageComparer c2 = new MessageComparer(GroupingType.Date);
            string purifiedSubject = null;
            ItemsGroupItem item11 = null;
            foreach (IPreviewItem item12 in this.Items)
            {
              string param = MyOE.Utils.Message.MessageParser.PurifySubject(item12.Subject);
              if (item11 == null || purifiedSubject != param)
              {
                if (item11 != null)
                {
                  item11.SortChild(c2);
                  list.Add(item11);
                }
                item11 = new ItemsGroupItem(param, this);
                purifiedSubject = param;
              }
              item11.AddChild(item12 as IItem);
            }
            if (((item11 != null) && (item11.SubItem != null)) && (item11.SubItem.Count > 0))
            {
              item11.SortChild(c2);
              list.Add(item11);
            }
            list.Sort(c2);
          }
          else if (this.ItemsGroupingType == GroupingType.Date)
          {
            ItemsGroupItem item13 = new ItemsGroupItem("Today", this);
            ItemsGroupItem item14 = new ItemsGroupItem("Yesterday", this);
            ItemsGroupItem item15 = new ItemsGroupItem("Last week", this);
            ItemsGroupItem item16 = new ItemsGroupItem("Older", this);
            ItemsGroupItem item17 = new ItemsGroupItem("Last Month", this);
            DateTime now = DateTime.Now;
            // Midnight at the start of today; every date bucket below is measured back from it.
            DateTime headerDate = new DateTime(now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            int j = 0;
            for (; j < this.Items.Count; j++)
            {
              IPreviewItem item18 = this.Items[j] as IPreviewItem;
              if (item18 != null)
              {
                TimeSpan span = headerDate.Subtract(item18.HeaderDate);
                // Today takes items up to the first one dated at or before midnight, so the items
                // must arrive newest first.
                if (span.TotalHours >= 0.0)
                {
                  break;
                }
                item13.AddChild(item18 as IItem);
              }
            }
            // Each bucket header is added only when its SubItem is non-null.
            if (item13.SubItem != null)
            {
              list.Add(item13);
            }
            while (j < this.Items.Count)
            {
              IPreviewItem item19 = (IPreviewItem) this.Items[j];
              TimeSpan span2 = headerDate.Subtract(item19.HeaderDate);
              // Yesterday takes items less than 24 hours before midnight, where TimeSpan.Days is
              // 0.
              if (span2.Days != 0)
              {
                break;
              }
              item14.AddChild(item19 as IItem);
              j++;
            }
            if (item14.SubItem != null)
            {
              list.Add(item14);
            }
            // num4 is the weekday index minus one (Sunday gives -1, Thursday gives 3). Each day
            // from Monday up to the day before yesterday gets a header named by the current
            // culture, with a capital first letter. On Thursday, k=2 (Tuesday) takes Days up to 1
            // and k=1 (Monday) takes Days up to 2. On Sunday, Monday and Tuesday the loop does not
            // run.
            int num4 = ((int) headerDate.DayOfWeek) - 1;
            for (int k = num4 - 1; k > 0; k--)
            {
              string format = DateTimeFormatInfo.CurrentInfo.DayNames[k];
              format = format.Substring(0, 1).ToUpper() + format.Substring(1);
              ItemsGroupItem item20 = new ItemsGroupItem(format, this);
              while (j < this.Items.Count)
              {
                IPreviewItem item21 = (IPreviewItem) this.Items[j];
                TimeSpan span3 = headerDate.Subtract(item21.HeaderDate);
                if (span3.Days > (num4 - k))
                {
                  break;
                }
                item20.AddChild(item21 as IItem);
                j++;
              }
              if (item20.SubItem != null)
              {
                list.Add(item20);
              }
            }
            while (j < this.Items.Count)
            {
              IPreviewItem item22 = (IPreviewItem) this.Items[j];
              TimeSpan span4 = headerDate.Subtract(item22.HeaderDate);
              // Last week ends at 7 + num4 whole days before midnight, which is 10 days on a
              // Thursday.
              if (span4.Days >= (7 + num4))
              {
                break;
              }
              item15.AddChild(item22 as IItem);
              j++;
            }
            if (item15.SubItem != null)
            {
              list.Add(item15);
            }
            while (j < this.Items.Count)
            {
              IPreviewItem item23 = (IPreviewItem) this.Items[j];
              // The bucket labelled Last Month takes items whose month number equals the current
              // month; all remaining items go to Older.
              if (item23.HeaderDate.Month != headerDate.Month)
              {
                break;
              }
              item17.AddChild(item23 as IItem);
              j++;
            }
            if (item17.SubItem != null)
            {
              list.Add(item17);
            }
            while (j < this.Items.Count)
            {
              IPreviewItem item24 = (IPreviewItem) this.Items[j];
              item16.AddChild(item24 as IItem);
              j++;
            }
            if (item16.SubItem != null)
            {
              list.Add(item16);
            }
          }
          // Descending order copies the built list in reverse; items inside each header keep their
          // order.
          if (this.ItemsSortOrder == SortOrder.Descending)
          {
            this.Items = new ItemList();
            for (int n = list.Count - 1; n >= 0; n--)
            {
              this.Items.Add(list[n]);
            }
          }
          else
          {
            this.Items = list;
          }
        }
      }
      catch (Exception)
      {
      }
    }
  }

}
