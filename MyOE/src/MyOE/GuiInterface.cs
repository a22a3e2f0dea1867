/*
 * Decouples data code from the user interface: data classes call the static Fire methods and the
 * UI subscribes handlers to the matching static events. Every Fire method that raises an event
 * first tests it for null, so raising one with no subscriber does nothing. Handlers run
 * synchronously on the caller's thread in subscription order, and an exception in one reaches the
 * caller and skips the handlers after it.
 */
using System;
using MyOE.UI.Controls;
using MyOE.Data.Contacts;
using MyOE.Data.Messages.Categories;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using System.Windows.Forms;
using MyOE.Utils;

namespace MyOE
{
    /// <summary>
    /// This class is the interface between the repositories and the GUI without
    /// using the GUI in it.
    /// </summary>
	public static class GuiInterface
	{
		/// <summary>
		/// Static events keep each subscribed handler, and the object behind it, reachable until
		/// removed with -=, so a form that subscribes should unsubscribe when it closes.
		/// </summary>
		public static event ItemListEvent OnFolderPropertyEditor;
		public static event ItemListEvent OnViewMessage;
		public static event ItemListEvent OnEditMessage;
		public static event ItemListEvent OnCategoryListEdit;
        public static event CreateFilterFromMessageEvent OnCreateFilterFromMessage; 
        public static event AddContactFromMailAddressEvent OnAddContactFromMailAddress;

		/// <summary>
		/// The list goes to every handler unchanged; which items it holds is decided by the caller.
		/// </summary>
		public static void FireViewMessage(ItemList lst)
		{
			if (OnViewMessage != null)
			{
				OnViewMessage(lst);
			}
		}

		public static void FireEditMessage(ItemList lst)
		{
			if (OnEditMessage != null)
			{
				OnEditMessage(lst);
			}
		}

		public static void FireFolderPropertyEditor(ItemList itemList)
		{
			if (OnFolderPropertyEditor != null)
			{
				OnFolderPropertyEditor(itemList);
			}
		}

		public static void FireCategoryListEdit(ItemList itemList)
		{
			if (OnCategoryListEdit != null)
			{
				OnCategoryListEdit(itemList);
			}
		}

        /// <summary>
        /// Both the message list and the target item are forwarded as given; with no handler the
        /// call returns without effect.
        /// </summary>
        public static void FireCreateFilterFromMessage(ItemList messageList, IItem target)
        {
            if (OnCreateFilterFromMessage != null)
            {
                OnCreateFilterFromMessage(messageList, target);
            }
        }

        public static void FireFilterAllMessage(ItemList  itemList)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public static void FireMarkAllMessagesAsRead()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public static void FireCreateNewFilter()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// The addresses and parent category reach the handler as they are; a null parent is not
        /// checked here.
        /// </summary>
        public static void FireAddContactFromMailAddress(MyOE.Utils.MailAddress[] MailAddress, CategoryItem parent)
        {
            if (OnAddContactFromMailAddress != null)
            {
                OnAddContactFromMailAddress(MailAddress, parent);
            }
        }

        public static event ItemListEvent OnRemoveItems;
        public static void FireRemoveItems(ItemList itemList)
        {
            if (OnRemoveItems != null)
                OnRemoveItems(itemList); 
        }

        /// <summary>
        /// Handlers receive the folder to select; the raiser itself changes no selection state.
        /// </summary>
        public static event FolderItemEvent OnChangeSelectedFolder;
        // if something changed, select the "new" folder
        public static void FireChangeSelectedFolder(MyOE.Data.Folders.FolderItem folderitem)
        {
            if (OnChangeSelectedFolder != null)
            {
                OnChangeSelectedFolder(folderitem);
            }
        }

        #region Message Change
        /// <summary>
        /// Each event in this region carries the single MessageItem whose spam flag, category, read
        /// state or folder changed.
        /// </summary>
        public static event MessageItemEvent OnItemMarkedAsSpamChange;
        public static void FireMessageItemMarkedAsSpamChange(MessageItem messageItem)
        {
            if (OnItemMarkedAsSpamChange != null)
            {
                OnItemMarkedAsSpamChange(messageItem);
            }
        }
        public static event MessageItemEvent OnItemCategoryChange;
        public static void FireMessageItemCategoryChange(MessageItem messageItem)
        {
            if (OnItemCategoryChange != null)
            {
                OnItemCategoryChange(messageItem);
            }
        }
        public static event MessageItemEvent OnItemMarkedAsReadChange;
        public static void FireMessageItemMarkedAsReadChange(MessageItem messageItem)
        {
            if (OnItemMarkedAsReadChange != null)
            {
                OnItemMarkedAsReadChange(messageItem);
            }
        }
        public static event MessageItemEvent OnItemFolderChange;
        public static void FireMessageItemFolderChange(MessageItem messageItem)
        {
            if (OnItemFolderChange != null)
            {
                OnItemFolderChange(messageItem);
            }
        }
        #endregion
        /// <summary>
        /// The contact list reaches subscribers of OnViewContact unchanged, and nothing happens
        /// when none is attached.
        /// </summary>
        public static event ItemListEvent OnViewContact;
        public static void FireViewContact(MyOE.UI.Controls.ItemList lst)
        {
            if (OnViewContact != null)
            {
                OnViewContact(lst);
            }
        }
        #region Events
        internal static void FireEventUpdate()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion


    }
}
