/*
 * Matches a message when its list-id header equals the stored mailing-list value, compared as
 * exact strings; Description and Title show that stored value.
 */
using MyOE.Plugins;
using MyOE.Data.Messages;
using System.Windows.Forms;

namespace MailingListFilter
{
	public class MailingListFilter : MatchFilter
	{
		public MailingListFilter()
			: base()
		{
		}

		public string MatchingMailingList
		{
			get
			{
				return Parameter["message.mailinglist"];
			}
			set
			{
				Parameter["message.mailinglist"] = value;
			}
		}

		public override string Description
		{
			get {
				return "Message from mailing list: " + MatchingMailingList;
			}
		}

		public string GetMailingListID(IMessageItem msg)
		{
			return msg.Parser["list-id"];
		}

		public override bool Match(IMessageItem item)
		{
			// A header value that differs in case or has surrounding text does not match.
			if (GetMailingListID(item) == MatchingMailingList)
			{
				return true;
			}

			return false;
		}

		#region IItemFilterProvider Members

		public override string Title
		{
			get { return "Message from mailing list: " + MatchingMailingList; }
		}

		#endregion

		/// <summary>
		/// Reports configuration as present unconditionally.
		/// </summary>
		public override bool HasConfiguration()
		{
			return true;
		}
	}
}
