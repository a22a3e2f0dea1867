using System.Data;

using MyOE.Data;
using MyOE.Data.Messages;
using MyOE.Data.Messages.Categories;
using MyOE.Utils;
using MyOE.Utils.Message;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages
{
    /// <summary>
    /// repository for incomingMessage, outgointMessage, sendMessage folder
    /// messages come from autosaving by MessageViewers
    /// this folder will be cleared on next startup
    /// </summary>
    public class TemporyMessageRepository: MailMessageRepository
    {
        /// <summary>
        /// Backs autosaved messages that are never persisted: adding returns -1, commit does
        /// nothing and deleting reports false.
        /// </summary>
        public TemporyMessageRepository()
            : base("")
        {
            // No real table name is given; the overrides below never reach the database.
            TableName = "Invalid";
        }

        #region overriden  stuff

        protected override int _AddItem(IDbConnection connection, DataSet dataset, IDbDataAdapter adapter, IItem i, bool returnID)
        {
            return -1;
        }

        public override void Commit(IDbConnection con, RepositoryItem item)
        {
        }

        public override bool DeleteItemFromDB(IItem item)
        {
            return false;
        }

        #endregion
    }
}
