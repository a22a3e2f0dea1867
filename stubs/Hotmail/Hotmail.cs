// Stands in for the Hotmail HTTPMail client (a closed service, no longer running): the members
// HTTPMailMessageRepository calls; nothing in the program starts that repository.
using System;

namespace Hotmail
{
    public class HotmailClient
    {
        public void Connect(string userName, string password)
        {
            throw new NotSupportedException("service not available");
        }

        public HotmailMailbox[] RetrieveMailboxes()
        {
            throw new NotSupportedException("service not available");
        }
    }

    public class HotmailMailbox
    {
        public HotmailMessageItem[] RetrieveMessages()
        {
            throw new NotSupportedException("service not available");
        }
    }

    public class HotmailMessageItem
    {
        public string ID { get; set; }
        public bool Read { get; set; }

        public string RetrieveMessage()
        {
            throw new NotSupportedException("service not available");
        }
    }
}
