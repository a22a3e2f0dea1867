/*
 * Runs incoming items through spam detection and then through the user's message filters,
 * committing the item once if either step changed it. Both steps act only on MessageItem instances
 * and read their settings and filters from GlobalRepositories. Spam scoring goes through the
 * plugin spam filter manager.
 */
using MyOE.Data;
using MyOE.UI.Controls;
using MyOE.Data.Events;
using MyOE.Data.Messages;
using MyOE.Utils;
using MyOE.Plugins;

namespace MyOE.Data.Filters
{
	public class FilterManager
	{

        static FilterManager() {
        }

        public static void AddEvent(Repository rep, IItem item)
        {
            bool isCommitNeeded = ApplySpamFilter(rep, item);

            // The non-short-circuit |= lets the message filters run even when spam detection has
            // already asked for a commit.
            isCommitNeeded |= ApplyMessageFilter(rep, item);
            if (isCommitNeeded)
                item.Commit();
        }

        internal static void CreateFilterFromMessage(ItemList messageList, IItem target)
        {
            GuiInterface.FireCreateFilterFromMessage(messageList, target);
        }

        /// <summary>
        /// Filters run in list order on mail messages only. ContinueProcessing and StopProcessing
        /// request a commit, while StopProcessing and StopNoProcessing end the loop. An exception
        /// from one filter is ignored and the next filter runs.
        /// </summary>
        public static bool ApplyMessageFilter(Repository rep, IItem item)
        {
            MessageItem message = item as MessageItem;
            bool isCommitNeeded = false;
            if (message != null && global::GlobalRepositories.Filters.Items != null && message.IsMail)
            {
                MessageFilter.FilterReturn filterResult;
                foreach (MessageFilter filter in global::GlobalRepositories.Filters.Items)
                {
                    try
                    {
                        filterResult = filter.Filter(message, rep);
                        if (filterResult == MessageFilter.FilterReturn.StopProcessing || filterResult == MessageFilter.FilterReturn.ContinueProcessing)
                             isCommitNeeded = true;
                        if (filterResult == MessageFilter.FilterReturn.StopNoProcessing ||filterResult == MessageFilter.FilterReturn.StopProcessing)
                            break;
                    }
                    catch  {}
                }
            }

            return isCommitNeeded;
        }
        public static bool ApplySpamFilter(Repository rep, IItem item)
        {
            bool isCommitNeeded = false;
            MessageItem message = item as MessageItem;
            if (message != null)
            {
                // Flagging a message as an event does not by itself request a commit.
                if (message.Events.Count > 0)
                    message.MessageParam["isevent"] = "true";
                if (message.IsMail && global::GlobalRepositories.Parameter["detectspam"] == "1")
                {
                    float spamvalue = PluginManager.SpamFiltersManager.IsSpam(message, 0);
                    // Scores of 0.9 and above mark spam: 0.95 sets IsSpam, 0.5 clears it. A commit
                    // is requested only when the flag actually changes.
                    if (spamvalue < 0.9)
                    {
                        if (message.IsSpam)
                            isCommitNeeded = true;
                        message.IsSpam = false;
                    }
                    else
                    {
                        if (! message.IsSpam)
                            isCommitNeeded = true;
                        message.IsSpam = true;
                    }
                    PluginManager.SpamFiltersManager.InitializeMessageTo(message, spamvalue);
                    // Marking spam as read relies on the commit decision made above and does not
                    // request one itself.
                    if (message.IsSpam && global::GlobalRepositories.Parameter["markspamasread"]== "1")
                        message .MessageState = ItemMessageState.Read;
                }
            }
            return isCommitNeeded;
        }
	}

}
