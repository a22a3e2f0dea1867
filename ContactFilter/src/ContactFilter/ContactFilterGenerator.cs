/*
 * Proposes contact-based filters using only the first selected message. Every contact whose
 * address list holds that message's sender yields From filters, and every contact holding a To or
 * CC recipient yields AnyTo filters. Each match also walks up the contact tree, so a parent
 * contact can be offered alongside the one that matched. With no selection it returns blank
 * filters for the first five match-field values.
 */
using System;
using System.Collections.Generic;
using MyOE.Plugins;
using MyOE.Data.Messages;
using MyOE.Data;
using MyOE.Data.Contacts;
using Common;
using MyOE.UI.Controls;

namespace ContactFilter
{
	public class ContactFilterGenerator : IMatchFilterGenerator
	{
		public MyOE.Plugins.MatchFilter[] GenerateMatchFilters(IMessageItem[] item)
		{

				List<MatchFilter> filters;
				filters = new List<MatchFilter>();

				/// We create 1 filter for each contact&filter matchingfield. Mailing list builder is in charge of only keeping one of those filters if they are the same.
				if (item.Length == 0)
				{
					// Match-field values 0 through 4 are produced by casting the loop counter, one
					// blank filter per value.
					for (int count = 0; count < 5; count++)
					{
						ContactBasedFilter filter = new ContactBasedFilter();
						filter.Contact = null; // Manual edit will set it
						filter.MatchField = (Common.Util.MatchField)count;
						filters.Add(filter);
					}

					return filters.ToArray();
				}

				foreach (IContactItem c in PluginHelper.Contacts.GetFlatList())
				{
					// Array.IndexOf compares exact strings, so the sender address must equal a
					// stored address character for character.
					if (Array.IndexOf(c.Email, item[0].From.Mail) >= 0)
					{

						IContactItem initialitem = c;
						IContactItem previousitem = c;
						bool foundparentwithoutemail = false;

						// Climbs while each parent is a contact with at least one address;
						// previousitem ends at the highest such ancestor, and the first parent
						// without addresses, if any, becomes initialitem. Example: contact C,
						// parent P with addresses, grandparent G without: previousitem is P and
						// initialitem is G, giving filters for P and G. If the climb reaches the
						// root instead, initialitem stays C.
						while (foundparentwithoutemail == false && previousitem.parentItem != null && previousitem.parentItem is IContactItem)
						{
							if (((IContactItem)previousitem.parentItem).Email.Length > 0)
							{
								previousitem = previousitem.parentItem as IContactItem;
							}
							else
							{
								initialitem = previousitem.parentItem as IContactItem;
								foundparentwithoutemail = true;
							}
						}

						// add a condition for the initial item
						ContactBasedFilter filter = new ContactBasedFilter();
						filter.Contact = previousitem;
						filter.MatchField = Common.Util.MatchField.From;
						filters.Add(filter);

						// A second filter is added only when the climb moved up or stopped at an
						// address-less parent; a contact with no contact parent gets just one
						// filter.
						if (previousitem != initialitem)
						{
							filter = new ContactBasedFilter();
							filter.Contact = initialitem;
							filter.MatchField = Common.Util.MatchField.From;
							filters.Add(filter);
						}
					}

					// To and CC recipients go through the same climb as the sender but produce
					// AnyTo filters.
					foreach (MyOE.Utils.MailAddress ma in item[0].To)
					{
						if (Array.IndexOf<string>(c.Email, ma.Mail) >= 0)
						{
							IContactItem initialitem = c;
							IContactItem previousitem = c;
							bool foundparentwithoutemail = false;

							while (foundparentwithoutemail == false && previousitem.parentItem != null && previousitem.parentItem is IContactItem)
							{
								if (((IContactItem)previousitem.parentItem).Email.Length > 0)
								{
									previousitem = previousitem.parentItem as IContactItem;
								}
								else
								{
									initialitem = previousitem.parentItem as IContactItem;
									foundparentwithoutemail = true;
								}
							}

							ContactBasedFilter filter = new ContactBasedFilter();
							filter.Contact = previousitem;
							filter.MatchField = Common.Util.MatchField.AnyTo;
							filters.Add(filter);

							if (previousitem != initialitem)
							{
								filter = new ContactBasedFilter();
								filter.Contact = initialitem;
								filter.MatchField = Common.Util.MatchField.AnyTo;
								filters.Add(filter);
							}
						}
					}

					foreach (MyOE.Utils.MailAddress ma in item[0].CC)
					{
						if (Array.IndexOf<string>(c.Email, ma.Mail) >= 0)
						{
							IContactItem initialitem = c;
							IContactItem previousitem = c;
							bool foundparentwithoutemail = false;

							while (foundparentwithoutemail == false && previousitem.parentItem != null && previousitem.parentItem is IContactItem)
							{
								if (((IContactItem)previousitem.parentItem).Email.Length > 0)
								{
									previousitem = previousitem.parentItem as IContactItem;
								}
								else
								{
									initialitem = previousitem.parentItem as IContactItem;
									foundparentwithoutemail = true;
								}
							}

							ContactBasedFilter filter = new ContactBasedFilter();
							filter.Contact = previousitem;
							filter.MatchField = Common.Util.MatchField.AnyTo;
							filters.Add(filter);

							if (previousitem != initialitem)
							{
								filter = new ContactBasedFilter();
								filter.Contact = initialitem;
								filter.MatchField = Common.Util.MatchField.AnyTo;
								filters.Add(filter);
							}
						}
					}
				}

				return filters.ToArray();
		}
	}
}
