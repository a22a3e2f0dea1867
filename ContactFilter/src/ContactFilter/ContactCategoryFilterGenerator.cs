/*
 * Builds contact-category filters from selected messages: one filter per distinct category among
 * senders found in the address book, or a single default filter when nothing is selected.
 */
using System.Collections.Generic;
using MyOE.Plugins;
using MyOE.Data;
using MyOE.Data.Contacts;
using MyOE.Data.Messages;

namespace ContactFilter
{
	public class ContactCategoryFilterGenerator : IMatchFilterGenerator
	{
		public MyOE.Plugins.MatchFilter[] GenerateMatchFilters(IMessageItem[] items)
		{
			List<ContactCategoryFilter> filters = new List<ContactCategoryFilter>();
			if (items.Length == 0)
			{
				ContactCategoryFilter filter = new ContactCategoryFilter();
				// With no selection, defaults to the first contact category so the filter starts
				// with a real ID.
				filter.CategoryID = GlobalRepositories.ContactCategories[0].ID;
				filters.Add(filter);
				return filters.ToArray();
			}

			foreach (IMessageItem msg in items)
			{
				ContactItem cnt = ContactItem.FromMail(msg.From.Mail);
				if (cnt != null)
				{
					// Deduplicates by category ID, so ten messages from contacts in one category
					// yield one filter; senders without a contact add nothing, which can leave the
					// array empty.
					if (!filters.Exists(delegate(ContactCategoryFilter f) { return f.CategoryID == cnt.Category.ID; }))
					{
						ContactCategoryFilter filter = new ContactCategoryFilter();
						filter.CategoryID = cnt.Category.ID;
						filters.Add(filter);
					}
				}
			}

			return filters.ToArray();
		}
	}
}
