/*
 * Holds the state of one archiving pass: a progress notification set in the constructor and
 * exposed read-only, plus three plain counters for trashed, deleted and archived messages that
 * callers read and set directly.
 */
using MyOE.Utils;

namespace MyOE.Data.Archiving
{
    /// <summary>
    /// This class counts some facts gathered while archiving messages
    /// </summary>
    public class ArchivingInformation
    {
        private IProgressNotification _progressNotification;

        public ArchivingInformation(IProgressNotification progressNotification)
        {
            _progressNotification = progressNotification;

        }
        public IProgressNotification ProgressNotification
        {
            get { return _progressNotification; }
        }


        /// <summary>
        /// Each counter starts at zero, and its setter stores any value without a check.
        /// </summary>
        int _trashedMessage;
        public int TrashedMessage
        {
            get { return _trashedMessage; }
            set { _trashedMessage = value; }
        }

        int _deletedMessage;
        public int DeletedMessage
        {
            get { return _deletedMessage; }
            set { _deletedMessage = value; }
        }

        int _archivedMessage;
        public int ArchivedMessage
        {
            get { return _archivedMessage; }
            set { _archivedMessage = value; }
        }
    }
}
