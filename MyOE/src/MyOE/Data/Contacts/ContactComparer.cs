using System;
using System.Collections.Generic;
using MyOE.UI.Controls;

namespace MyOE.Data.Contacts
{
	/// <summary>
	/// Orders contacts by display name, ignoring case.
	/// </summary>
	public class ContactComparer : IComparer<IItem>
	{
		public int Compare(IItem x, IItem y)
		{
			return String.Compare(((ContactItem)x).DisplayName, ((ContactItem)y).DisplayName, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
