/*
 * Defines folder repositories whose RSS items are chosen by a condition rather than by a feed.
 * Each one supplies a filter through QueryString and the same test in memory through Contains.
 * None of them fetches anything from a server or takes part in synchronization. Subclasses
 * overwrite the filter after the base constructor has stored the raw parameter, so the order of
 * construction decides the final _query.
 */
using System;
using System.Drawing;
using MyOE.Utils;
using MyOE.UI.Controls;
using System.Windows.Forms;
using MyOE.Data.Folders;
using MyOE.Data.Messages.Categories;

namespace MyOE.Data.RSS
{
    public class DynamicRSSRepository : RSSRepository
    {
        /// <summary>
        /// Filter body without the leading where keyword; QueryString adds that prefix.
        /// </summary>
        protected string _query;
        public DynamicRSSRepository(string param)
            : base(param)
        {
            _query = param;
        }
        /// <summary>
        /// There is nothing to fetch, so the notification, if one is given, is told at once that
        /// the task has ended.
        /// </summary>
        public override void UpdateFromServer(UpdateType updatetype, Utils.IProgressNotification notification)
        {
            if (notification != null)
                notification.TaskTerminated();
        }

        public override bool SupportSynchronization()
        {
            return false;
        }
        public override Bitmap GetFolderIcon(FolderItem item)
        {
            return MyOEData.Properties.Resources.folderrss;
        }

        public override string QueryString
        {
            get
            {
                return " where " + _query;
            }
        }
    }
    public class UnreadRSSRepository : DynamicRSSRepository
    {
        public UnreadRSSRepository(string param)
            : base(param)
        {
            // Replaces the parameter that the base constructor stored, so the parameter has no
            // effect here; readstatus 0 is the same unread condition that Contains tests.
            _query = "readstatus=0";
        }
        public override bool Contains(IItem item)
        {
            if (!(item is RSSItem)) return false;
            return (!((RSSItem)item).Read);
        }

    }
    public class CategoryRSSRepository : DynamicRSSRepository
    {
        CategoryItem _category;
        public CategoryItem Category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// The parameter is both the filter value after category= and the key for the category
        /// lookup; an unknown key falls back to the first category.
        /// </summary>
        public CategoryRSSRepository(string param)
            : base("category=" + param)
        {
            Category = GlobalRepositories.Categories[param] as CategoryItem;
            if (Category == null) Category = (GlobalRepositories.Categories.Items[0] as CategoryItem);
        }
        public override bool Contains(IItem item)
        {
            if (!(item is RSSItem)) return false;
            RSSItem ri = ((RSSItem)item);
            return (ri.Category.ID== Category.ID);
        }
        public override Bitmap GetFolderIcon(FolderItem item)
        {
            Bitmap bitmap = MyOEData.Properties.Resources.folder;
            Graphics g = Graphics.FromImage(bitmap);
            // Fills a circle in the category colour in the lower-right quarter: for a bitmap 16
            // pixels wide, an 8 by 8 ellipse at (8, 8). Width supplies every offset and size, so
            // the circle's position follows the width alone.
            g.FillEllipse(new SolidBrush(Category.Color), bitmap.Width / 2, bitmap.Width / 2, bitmap.Width / 2, bitmap.Width / 2);
            g.Dispose();
            return bitmap;
        }

    }
    public class TodayRSSRepository : DynamicRSSRepository
    {
        public TodayRSSRepository(string param)
            : base(param)
        {
            // Compares calendar dates only, ignoring the time of day; Contains applies the same
            // rule against DateTime.Today.
            _query = "DateValue(receiveddate)  = DateValue(Now())";
        }
        public override bool Contains(IItem item)
        {
            if (!(item is RSSItem)) return false;
            return (((RSSItem)item).ReceivedDate.Date == DateTime.Today);
        }

    }
}
