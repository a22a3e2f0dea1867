using System.Collections.Generic;
using MyOE.Plugins;
using MyOE.Data.Messages;

namespace MailListFilter
{
	public class MailListFilterGenerator : IMatchFilterGenerator
	{
		/// <summary>
		/// Builds address conditions from the first selected message: sender, each To, CC and BCC
		/// address.
		/// </summary>
		public MyOE.Plugins.MatchFilter[] GenerateMatchFilters(IMessageItem[] item)
		{

				List<MatchFilter> filters;
				filters = new List<MatchFilter>();

				/// We create 1 filter for each contact&filter matchingfield.
				/// Mailing list builder is in charge of only keeping one 
				/// of those filters if they are the same.
				if (item.Length == 0)
				{
					MailListFilter filter = new MailListFilter();
					// Empty address with From as the placeholder for manual setup.
					filter.MatchingMail = ""; // Manual edit will set it
					filter.MatchField = Common.Util.MatchField.From;
					filters.Add(filter);

					return filters.ToArray();
				}

				// add a condition for FROM
					MailListFilter filter_f = new MailListFilter();
					filter_f.MatchingMail = item[0].From.Mail;
					filter_f.MatchField = Common.Util.MatchField.From;
					filters.Add(filter_f);
					// add a condition for TO
					foreach (MyOE.Utils.MailAddress ma in item[0].To)
					{
						// Each To address yields two filters: one for To and one for AnyTo.
						MailListFilter filter_t = new MailListFilter();
						filter_t.MatchingMail = ma.Mail;
						filter_t.MatchField = Common.Util.MatchField.To;
						filters.Add(filter_t);

						// add a condition for ANYTO
						MailListFilter filter_at = new MailListFilter();
						filter_at.MatchingMail = ma.Mail;
						filter_at.MatchField = Common.Util.MatchField.AnyTo;
						filters.Add(filter_at);
					}

					// add a condition for CC
					foreach (MyOE.Utils.MailAddress ma in item[0].CC)
					{
						MailListFilter filter_c = new MailListFilter();
						filter_c.MatchingMail = ma.Mail;
						filter_c.MatchField = Common.Util.MatchField.CC;
						filters.Add(filter_c);
					}

					// add a condition for BCC
					foreach (MyOE.Utils.MailAddress ma in item[0].BCC)
					{
						MailListFilter filter_b = new MailListFilter();
						filter_b.MatchingMail = ma.Mail;
						filter_b.MatchField = Common.Util.MatchField.BCC;
						filters.Add(filter_b);
					}

				  return filters.ToArray();
		}
	}
}
