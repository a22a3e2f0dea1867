/*
 * Declares the delegate types used to hand a message, an item list, a folder, addresses with a
 * parent category, or messages with a target item to event handlers.
 */
using System.Windows.Forms;

using MyOE.Plugins;
using MyOE.Data.Messages;
using MyOE.Data.Messages.Categories;
using MyOE.Data.Servers;
using MyOE.Data.Filters;
using MyOE.Data.Folders;
using MyOE.Data.Contacts;
using MyOE.Data.Events;
using MyOE.Data.RSS;
using MyOE.UI.Controls;
using MyOE.Utils;
using MyOE.Utils.Message;

namespace MyOE
{
  public delegate void MessageItemEvent(MyOE.Data.Messages.MessageItem item);
  public delegate void ItemListEvent(ItemList item);
  public delegate void FolderItemEvent(FolderItem item);
  public delegate void AddContactFromMailAddressEvent(MailAddress[] mas, CategoryItem parent);
  public delegate void CreateFilterFromMessageEvent(ItemList messageList, IItem target);
}
