using System;
using System.Text;
using System.Data;
using System.Drawing;
using MyOE.Data.Folders;
using MyOE.UI.Controls;
using MyOE.Utils;
using MyOE.Data.Contacts;
using MyOE.Data.Messages;
using MyOE.Data.Servers;

namespace MyOE.Data.Messages
{
	/// <summary>
	/// Virtual folder listing the messages sent by one contact or any contact in its flat list; the
	/// constructor parameter is the contact key.
	/// </summary>
	public class FromContactMessageRepository : MailMessageFolder
	 {
		 private MyOE.Data.Contacts.ContactItem _contact;
		 private MyOE.UI.Controls.ItemList _contactFlatList;
		 public FromContactMessageRepository(string param): base(param) 
		 {
			   // An unknown key leaves _contact null, and then Contains and QueryString match
			   // nothing.
			   _contact = (MyOE.Data.Contacts.ContactItem)GlobalRepositories.Contacts[ param];
			   if( _contact != null )
			   {
				   _contactFlatList = _contact.GetFlatList();
				   // The contact itself is added so that its own addresses are matched along with
				   // those of its sub-contacts.
				   _contactFlatList.Add(_contact);
			   }
		 }

		 public override bool SupportFolderCount 
		 { 
			 get 
			 { 
				 return false ; 
			 } 
		 } 
		
		 public override System.Drawing.Bitmap GetFolderIcon(MyOE.Data.Folders.FolderItem item) 
		 {
			 return MyOEData.Properties.Resources.contact;
		 }

		 /// <summary>
		 /// Counts are zeroed because this folder does not support folder counts.
		 /// </summary>
		 public override void ModifyItemFolder(MyOE.Data.Folders.FolderItem folder, IDbConnection connection )
		 {	
			 folder.ItemCount = 0 ; 
			 folder.HightLighted = false; 
			 folder.UnreadItemCount = 0; 
		 }


		 /// <summary>
		 /// Method, raised when all MessageFolders have to be updated since
		 /// the server had changed.
		 ///  This method does nothing because it's an normal sql :
		 /// Messages are updated in database every time they had been moved or added 
		 /// </summary>
		 public override void ResetAllMessageFolder()
		 {
		 }

		 /// <summary>
		 /// Tells whether the item is a message sent by the contact
		 /// or one of its sub-contacts
		 /// </summary>
		 /// <param name="item">item to check</param>
		 public override bool Contains(IItem item)
		 {
			 // Only the sender address is compared, by exact string equality; anything else falls
			 // back to the base folder test.
			 if( _contact == null )
				 return false;
			 if (item is MessageItem)
			 {
				 MessageItem message = item as MessageItem;
				 foreach (ContactItem ctem in _contactFlatList)
				 {
					 if (ctem.Email == null)
						 continue;
					 foreach (string mail in ctem.Email)
					 {
						 if (message.From.Mail == mail)
						 {
							 return true;
						 }
					 }
				 }
			 }
			 return base.Contains(item);
		 }

		 public override string QueryString
		 {
			 get
			 {

				 // With no contact the condition is always false, so the folder lists no messages.
				 if( _contact == null )
					 return " where 0=1";
			 
					 StringBuilder sb = new StringBuilder();
					 sb.Append(" where (");
					 foreach (ContactItem ctem in _contactFlatList)
					 {
						 if (ctem.Email != null && ctem.Email.Length > 0)
						 {
							 foreach (string mail in ctem.Email)
							 {
								 // Doubled quotes keep an address containing a quote inside the
								 // quoted LIKE pattern.
								 string safeMail = (mail ?? "").Replace("\"", "\"\"");
								 sb.Append(" header_from like \"%" + safeMail + "%\" OR");
							 }
						 }
					 }
					 string tmp = sb.ToString();
					 // Drops the trailing " OR". Example: one address "a@b" gives " where (
					 // header_from like "%a@b%")". If no address is appended, the condition is
					 // always false.
					 if (!tmp.EndsWith(" OR"))
						 return " where 0=1";
					 return tmp.Substring(0, tmp.Length - 3) + ")";
			 }
		 }
	}
}
