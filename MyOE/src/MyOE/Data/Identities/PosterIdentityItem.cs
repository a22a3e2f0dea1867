using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;
using MyOE.UI;
using MyOE.UI.Controls;
using MyOE.Data.Messages;
using MyOE.Utils;
using MyOE.Data;
using MyOE.Data.Servers;


namespace MyOE.Data.Identities
{
	/// <summary>
	/// Represents a PosterIdentity.
	/// </summary>
	public class PosterIdentityItem : CheckRepositoryItem, IPosterIdentityItem
	{
		/// <summary>
		/// Person's Real name.
		/// </summary>
		public string Name {
			get { return (string)Properties["id_name"]; }
			set { Properties["id_name"] = value; }
		}

		/// <summary>
		/// The SMTP Server
		/// </summary>
		public IServerItem SMTPServer {
			get {
				// A missing or deleted server ID falls back to the first server whose type is
				// smtp, and that choice is written back to the item.
				ServerItem server = (ServerItem)GlobalRepositories.Servers.GetItemFromField("id", (string)Properties["id_smtpserver"]);
				if (server == null) {
					server = (ServerItem) GlobalRepositories.Servers.FindFirstChildMatchingValue("servertype", "smtp");
					SMTPServer = server;
					return server;
				} else {
					return server;
				}
			}
			set {
				// Null is ignored, so when no smtp server exists the stored ID stays unchanged and
				// the getter searches again on every call.
				if (value != null)
					Properties["id_smtpserver"] = value.ID;
			}
		}
		
		/// <summary>
		/// Caption.
		/// </summary>
		public string Caption {
			get { return (string)Properties["id_display"]; }
			set { Properties["id_display"] = value; }
		}

		private string tempMailAddress = "";

		/// <summary>
		/// Mail address.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string MailAddress {
			get { 
				// A non-empty override set through the setter replaces the address built from Name
				// and Mail; setting it to empty restores the built one.
				if (tempMailAddress != "")
					return tempMailAddress;
				MailAddress mailAddress = new MailAddress(Name, Mail);
				return mailAddress.DisplayID;
			}
			set {
				tempMailAddress = value;
			}
		}

		/// <summary>
		/// DisplayName.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string DisplayName {
			get {
				return (string)Properties["id_display"];
			}
			set {
				Properties["id_display"] = value;
			}
		}

		/// <summary>
		/// Mail.
		/// </summary>
		public string Mail {
			get {
				return (string)Properties["id_mail"];
			}

			set {
				Properties["id_mail"] = value;
			}
		}

		/// <summary>
		/// Signature.
		/// </summary>
		public string Signature {
			get {
				return (string)Properties["signature"];
			}

			set {
				Properties["signature"] = value;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="data">Hashtable hash.</param>
		/// <param name="parent">Parent repository.</param>
		public PosterIdentityItem(Hashtable data, Repository parent) : base(data, parent) { 
		}

		/// <summary>
		/// Convert to string.
		/// </summary>
		/// <returns>Mail address.</returns>
		public override string ToString() {
			return MailAddress;
		}

		/// <summary>
		/// Draw item.
		/// </summary>
		/// <param name="ctrl">List ctrl.</param>
		/// <param name="g">Graphics.</param>
		/// <param name="posx">Pos X.</param>
		/// <param name="indent">Indent.</param>
		/// <param name="posy">Pos Y.</param>
		/// <param name="column">Column.</param>
		/// <param name="ClipBox">Clip Box.</param>
		/// <returns>Height.</returns>
		public override int CheckedDrawItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox)
		{
			// The default identity is drawn bold; this compares against the stored parameter
			// directly and does not call DefaultIdentity, so no fallback is written during
			// painting.
			if (ID == GlobalRepositories.Parameter["defaultidentity"])
				g.DrawString((string)Properties[column.Name], _boldFont, normalTextBrush, 
					new Rectangle(posx + indent + _IndentValue * column.Indent, posy, column.getWidth(ctrl), Height));
			else
				g.DrawString((string)Properties[column.Name], _normalFont, normalTextBrush, 
					new Rectangle(posx + indent + _IndentValue * column.Indent, posy, column.getWidth(ctrl), Height));
			// Returns 1 whatever was drawn.
			return 1;
		}

	}
}
