/*
 * Orders message list items for sorting by the grouping type given to the constructor. Compare
 * turns group items into their last sub-item, uses _Compare for the main key, and breaks ties by
 * header date (newest first) and then by ID. Null or unresolvable items compare as equal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using MyOE.Data.Messages;
using MyOE.UI.Controls;
using MyOE.Utils.Message;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using RSSReader.Core;
using MyOE.Data.Filters;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using MyOE.Utils;
using System.Xml.XPath;

namespace MyOE.Data.Messages
{
	//Sorting the message list, only ever sort on the data and not the GUI.
	public class MessageComparer : IComparer<IItem>
	{
		/// <summary>
		/// Set once at construction. It picks which field _Compare uses as the main sort key.
		/// </summary>
		GroupingType _groupingType;
		
		public MessageComparer(GroupingType type)
		{
			_groupingType = type;
		}

		public int _Compare(IPreviewItem m1,IPreviewItem m2)
		{
            if (m1 == null || m2 == null)
            {
                return 0;
            }

			// Received date sorts descending: m2 is compared against m1, so later dates come
			// first.
			if (_groupingType == GroupingType.ReceivedDate)
			{
				return m2.HeaderDate.CompareTo(m1.HeaderDate);
			}
			else if (_groupingType == GroupingType.SenderAddress)
			{
				return m1.From.Mail.CompareTo(m2.From.Mail);
			}
			else if (_groupingType == GroupingType.SenderName)
			{
				return m1.From.Name.CompareTo(m2.From.Name);
			}
			else if(_groupingType == GroupingType.ToName)
			{
                // Only the first recipient counts. If either message has no recipients, the pair
                // is equal here and falls through to the tie-breakers in Compare.
                if (m1.To.Length > 0 && m2.To.Length > 0)
                {
                    return m1.To[0].Name.CompareTo(m2.To[0].Name);
                }

                return 0;
			}
			else if (_groupingType == GroupingType.ToAddress)
			{
                if (m1.To.Length > 0 && m2.To.Length > 0)
                {
                    return m1.To[0].Mail.CompareTo(m2.To[0].Mail);
                }

                return 0;
			}
			else if (_groupingType == GroupingType.Subject)
			{
				// Both subjects go through PurifySubject before comparing, so the order follows
				// the processed form rather than the raw subject.
				return MyOE.Utils.Message.MessageParser.PurifySubject(m1.Subject).CompareTo(MyOE.Utils.Message.MessageParser.PurifySubject(m2.Subject));
			}
            else if (_groupingType == GroupingType.AttachmentSize)
            {
                // Ascending by size: for 100 and 250 the result is -150, so the smaller one sorts
                // first.
                return m1.AttachmentSize - m2.AttachmentSize;
            }
			else if (_groupingType == GroupingType.AccountName)
			{
				Trace.WriteLine("Account sorting to be done!!!");
				return 0;
			}

			return 0;
		}

        #region IComparer<IItem> Members

        public int Compare(IItem x, IItem y)
        {
            IPreviewItem m1 = x as IPreviewItem;
            IPreviewItem m2 = y as IPreviewItem;

            // A group item that is not itself an IPreviewItem is represented by its last sub-item.
            // If that entry is not a MessageItem, m1 stays null.
            if (m1 == null && x is ItemsGroupItem && (x as ItemsGroupItem).SubItem != null && (x as ItemsGroupItem).SubItem.Count > 0)
            {
                m1 = (x as ItemsGroupItem).SubItem[(x as ItemsGroupItem).SubItem.Count - 1] as MessageItem;
            }

            if (m2 == null && y is ItemsGroupItem && (y as ItemsGroupItem).SubItem != null && (y as ItemsGroupItem).SubItem.Count > 0)
            {
                m2 = (y as ItemsGroupItem).SubItem[(y as ItemsGroupItem).SubItem.Count - 1] as MessageItem;
            }

            // Anything still unresolved compares as equal to everything.
            if (m1 == null || m2 == null)
            {
                return 0;
            }

            int compareResult = _Compare(m1, m2);

            // Ties on the main key fall back to header date, newest first, then to ID.
            if (compareResult == 0 && _groupingType != GroupingType.ReceivedDate)
            {
                DateTime dateTimeM1 = m1.HeaderDate;
                DateTime dateTimeM2 = m2.HeaderDate;

                int dateTimeCompareResult = dateTimeM2.CompareTo(dateTimeM1);

                if (dateTimeCompareResult == 0)
                {
                    return m1.ID.CompareTo(m2.ID);
                }

                return dateTimeCompareResult;
            }
            else if (compareResult == 0)
            {
                return m1.ID.CompareTo(m2.ID);
            }

            return compareResult;
        }

        #endregion

	}
}
