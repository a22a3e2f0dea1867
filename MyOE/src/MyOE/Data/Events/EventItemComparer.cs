/*
 * Orders events by begin date and breaks ties by ID; both arguments must be EventItem instances,
 * otherwise a null reference is dereferenced.
 */
using System;
using System.Collections.Generic;
using MyOE.UI.Controls;

namespace MyOE.Data.Events
{
    public class EventItemComparer : IComparer<IItem>
    {
        public int Compare(IItem x, IItem y)
        {
            EventItem itemA = x as EventItem;
            EventItem itemB = y as EventItem;
            int s = itemA.BeginDate.CompareTo(itemB.BeginDate);
            if (s == 0)
                return itemA.ID.CompareTo(itemB.ID);
            return s;
        }
    }
}
