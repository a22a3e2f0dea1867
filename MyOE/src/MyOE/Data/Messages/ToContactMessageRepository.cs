/*
 * Presents, as a folder, the messages exchanged with one contact and the contacts it flattens to,
 * matched on their email addresses. The constructor resolves the contact and builds the flat list
 * once; Contains tests a message in memory and QueryString builds the matching SQL filter from the
 * same list. Folder counts are turned off and zeroed.
 */
using System;
using System.Text;
using MyOE.Data.Messages;

using MyOE.Data.Contacts;
using MyOE.Data.Folders;
using System.Data;
using MyOE.Data.Filters;
using MyOE.Data.Messages.Categories;
using MyOE.Utils;
using MyOE.UI.Controls;
using MyOE.Utils.Message;
using System.Drawing;

namespace MyOE.Data.Messages
{
  /// <summary>
  /// utility class for local contact group folder
  /// </summary>
  public class ToContactMessageRepository: MailMessageFolder
  {
    /// <summary>
    /// param is the contact's key in GlobalRepositories.Contacts; when no contact is found both
    /// fields stay null and the folder matches nothing.
    /// </summary>
    public ToContactMessageRepository(string param)
      : base(param)
    {
      _contact = (ContactItem)GlobalRepositories.Contacts[param];
      if (_contact != null)
      {
				_contactFlatList = _contact.GetFlatList();
				// The contact itself is added so its own addresses are matched along with those of
				// its flattened list.
				_contactFlatList.Add(_contact);
      }
    }

    ContactItem _contact;
    ItemList _contactFlatList;

    public override void ResetAllMessageFolder()
    {
      return;
    }

    public override Bitmap GetFolderIcon(MyOE.Data.Folders.FolderItem item)
    {
      return global::MyOEData.Properties.Resources.contact;
    }

    public override void ModifyItemFolder(FolderItem folder, IDbConnection connection)
    {
      folder.ItemCount = 0;

      folder.HightLighted = false;
      folder.UnreadItemCount = 0;
    }

    public override bool SupportFolderCount
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// A message matches when any To, CC or BCC address exactly equals any email of a listed
    /// contact; otherwise the base class decides.
    /// </summary>
    public override bool Contains(IItem item)
    {
      if (_contact==null)
        return false;
      
      if (item is MessageItem)
      {
        MessageItem msg = item as MessageItem;
        foreach (ContactItem i in _contactFlatList)
        {
          foreach (MailAddress ma in msg.To)
            foreach (string s in i.Email)
            {
              if (ma.Mail == s)
                return true;
            }

          foreach (MailAddress ma in msg.CC)
            foreach (string s in i.Email)
            {
              if (ma.Mail == s)
                return true;
            }

          foreach (MailAddress ma in msg.BCC)
            foreach (string s in i.Email)
            {
              if (ma.Mail == s)
                return true;
            }
        }
      }
      return base.Contains(item);
    }

    #region local messages to/from a contact (local contact)
    /// <summary>
    /// This function return the global contact group query string for the repository !
    /// It takes in account the contact email !
    /// </summary>
    /// <returns>the SQL query to get the contact group related messages</returns>
    public override string QueryString
    {
      get
      {
        if (_contact == null)
          return " where 0=1";

        StringBuilder sb_query = new StringBuilder();


        sb_query.Append(" where (");

        foreach (ContactItem ci in _contactFlatList)
        {
          if (ci.Email != null && ci.Email.Length > 0)
          {
            foreach (string email in ci.Email)
            {
              // Double quotes are doubled so an address stays inside the quoted LIKE pattern.
              string safeEmail = email == null ? "" : email.Replace("\"", "\"\"");
              sb_query.Append(" header_to like \"%" + safeEmail + "%\" OR");
              sb_query.Append(" header_cc like \"%" + safeEmail + "%\" OR");
              sb_query.Append(" header_bcc like \"%" + safeEmail + "%\" OR");
            }
          }
        }

        string s = sb_query.ToString();
        // No contact had an email, so a filter that matches no row is returned instead of an empty
        // clause.
        if (s == " where (")
          return " where 0=1";

        // remove the trailing OR
        return s.Substring(0, s.Length - 3) + ")";
      }
    }
    #endregion
  }
}
