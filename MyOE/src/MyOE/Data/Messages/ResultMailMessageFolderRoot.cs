/*
 * Root of the search-result folder tree. It ignores its constructor argument and passes an empty
 * string to the base. When it has no items, it shows a single hint entry asking the user to pick a
 * folder or start a search.
 */
using MyOE.UI.Controls;
using MyOE.Utils.Message;
using MyOE.Data;
using System.Drawing;
using MyOE.Data.Folders;

namespace MyOE.Data.Messages
{
    /// <summary>
    /// Result folder
    /// </summary>
    public class ResultMailMessageFolderRoot : ResultMailMessageFolder
    {
        #region constructor

        public ResultMailMessageFolderRoot(string sq) 
            : base("") {

        }

        #endregion

        
        public override void SortList(ItemList lst) {
            // The hint is added only when the list is empty and lst is not used, so repeated calls
            // never add a second hint.
            if (Items.Count == 0) {
                InfoItem e = new InfoItem("Please select a mail folder or start a search...", this);
                Items.Add(e);
            } 
        }

        public override Bitmap GetFolderIcon(FolderItem item) {
            return global::MyOEData.Properties.Resources.dynamicfolder; 
        }

    }
}
