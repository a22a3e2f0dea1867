/*
 * Offers a mailing-list filter only when all selected messages share one list-id header value. It
 * returns null if any message differs, and an empty array when the shared value is null or empty.
 */
using System.Collections;
using MyOE.Plugins;
using MyOE.Data.Messages;
using Common;

namespace MailingListFilter
{
	public class MailListFilterGenerator : IMatchFilterGenerator
	{
		public MyOE.Plugins.MatchFilter[] GenerateMatchFilters(IMessageItem[] items)
		{
			ArrayList fs = new ArrayList();

			string mlid = items[0].Parser["list-id"];

			foreach (IMessageItem msg in items)
			{
				if (mlid != msg.Parser["list-id"])
				{
					return null;
				}
			}

			if (mlid != null && mlid.Length > 0)
			{
				MailingListFilter f = new MailingListFilter();
				f.MatchingMailingList = mlid;
				fs.Add(f);
			}
			return (MyOE.Plugins.MatchFilter[])fs.ToArray(typeof(MyOE.Plugins.MatchFilter));
		}
	}
}
