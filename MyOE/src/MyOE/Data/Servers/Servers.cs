/*
 * Loads server definitions from the servers table and wraps each row as a ServerItem with typed
 * access to host, port, credentials, type and settings. Plain columns live in Properties. Flags
 * such as ssl and disabled, and the proxy link, live in an XMLParam that is parsed lazily from the
 * serverparam column and written back by SaveParam, which UpdateRow calls before the base row
 * update. ServerRepository can limit itself to one server type through its query, and
 * CategorizeServerRepository regroups the loaded servers under fixed headings by type.
 */
using System;
using System.Collections.Generic;
using MyOE.UI.Controls;
using MyOE.Data.RSS;
using System.Data;
using MyOE.Data.Identities;
using MyOE.Utils;
using System.ComponentModel;

namespace MyOE.Data.Servers
{
    #region Server Repository

    public class ServerRepository : Repository
    {
		/// <summary>
		/// Server type to filter on; an empty string means no filter.
		/// </summary>
		string _limitServerType="";

        public ServerRepository(string param)
        {
            TableName = "servers";
			_limitServerType = param;
        }

        #region Server List
		public List<ServerItem> Proxies
        {
            get
            {
                List<ServerItem> servList = new List<ServerItem>();
                foreach (ServerItem item in Items)
                {
                    // Only http and ssh servers count as proxies.
                    if (item.ServerType == "http" || item.ServerType =="ssh")
                        servList.Add(item);
                }
                return servList;
            }
        }
        #endregion

        #region Column Definition
        public override List<Column> GetColumns(ListCtrl ctrl)
        {
            return new List<Column>( new Column[]{
                new FullColumn("servercaption", "servercaption", "servercaption",
                              100)});
        }

        #endregion

        #region Item Creation
        public override Item CreateItemFromReader(IDataReader reader)
        {
            return new ServerItem(DatabaseHelper.CreateHashFromReader(reader), this);
        }

		#endregion

		#region Query

		public override string QueryString
		{
			get
			{
				// Single quotes in the type are doubled to keep the value inside the literal: a
				// type of a'b becomes where servertype='a''b'.
				if (_limitServerType != "") return "where servertype='" + (_limitServerType ?? "").Replace("'", "''") + "'";
				return base.QueryString;
			}
		}
		#endregion

		public static ServerItem FromID(string id)
		{
			// Searches the global server list by its id field; a missing ID, or an item of another
			// type, gives null through the as cast.
			return GlobalRepositories.Servers.FindFirstChildMatchingValue("id", id) as ServerItem;
		}

    }

    public class CategorizeServerRepository : ServerRepository
    {
        public CategorizeServerRepository(string param):base(param)
        {
        }

        ItemsGroupItem CreateGroup(ItemList src,string caption, string type)
        {
            ItemsGroupItem item= new ItemsGroupItem(caption, this);
            foreach (ServerItem child in src)
            {
                if (child.ServerType==type)
                    item.AddChild(child);
            }
            return item;
        }
        public override void SortList(ItemList list)
        {
            // The current Items are replaced by seven groups in a fixed order. Each server goes
            // into the group whose type matches exactly, and a server of any other type ends up in
            // none of them.
            Items = new ItemList();
            AddChild(CreateGroup(list,"POP Server", "pop"));
            AddChild(CreateGroup(list, "SMTP Server", "smtp"));
            AddChild(CreateGroup(list, "IMAP Server", "imap"));
            AddChild(CreateGroup(list, "HTTP proxy", "http"));
            AddChild(CreateGroup(list, "NNTP Server (Newsgroup)", "nntp"));
            AddChild(CreateGroup(list, "SSH server", "ssh"));
            AddChild(CreateGroup(list, "FTP server", "ftp"));
        }
    }

    
    public class ServerItem : RepositoryItem, IServerItem, IServerParameter
    {
        public override string ToString()
        {
            return this.Caption;
        }
        public ServerItem(System.Collections.Hashtable data, Repository parent)
            : base(data, parent)
        {
        }

        public bool Disabled
        {
            get
            {
                // Flags in Param are stored as the strings 1 and 0; any other value, including
                // empty, reads as false.
                return (Param["disabled"] == "1");
            }
            set
            {
                Param["disabled"] = value?"1":"0";
            }
        }

        public bool HeaderOnly
        {
            get
            {
                return (Param["headeronly"] == "1");
            }
            set
            {
                Param["headeronly"] = value ? "1" : "0";
            }
        }

        /// <summary>
        /// When set, takes precedence over the proxy stored in Param; it is held only in memory.
        /// </summary>
        ServerItem _forcedProxy;

        public void SetForcedProxy(ServerItem proxy)
        {
            _forcedProxy = proxy;
        }
        public MyOE.Data.Servers.IServerParameter ProxyServer
        {
            get
            {
                 if (_forcedProxy!=null) return _forcedProxy;
                 // An empty proxyserverid means no proxy.
                 string sSel = Param["proxyserverid"];
                 if (sSel == "") return null;
                 ServerItem iSel = (ServerItem)GlobalRepositories.Servers.GetItemFromField("id", sSel); 
                 return iSel;
            }
            set
            {
                if (value == null) 
                {
                    // Assigning null clears the stored proxy.
                    Param ["proxyserverid"] = "";
                    return;
                }
                ServerItem i = value as ServerItem;
                if (value != null)
                {
                    // A server cannot be its own proxy; such an assignment is ignored.
                    if (i.ID == this.ID) return;
                    Param["proxyserverid"] = i.ID;
                }
            }
        }

        #region constructor with all parameters
        /// <summary>
        /// Builds a server from an empty property set; Param stays unparsed until it is first read.
        /// </summary>
        public ServerItem(string server, int port, string user, string password, string caption, string type, Repository parent)
            : base(new System.Collections.Hashtable(),parent)
        {
            this.ServerDNS = server;
            this.Port = port;
            this.UserName = user;
            this.Password = password;
            Caption = caption;
            this.ServerType = type;
            
        }
        #endregion

		#region Row Operations

        public override void UpdateRow(System.Data.DataRow row)
        {
            // Changes made through Param exist only in the XMLParam object until SaveParam
            // serializes them into serverparam, so that call must come before the row is written.
            SaveParam();
            base.UpdateRow(row);
        }

		public override bool Equals(object obj)
		{
            // Two server items with the same ID are equal even when they are distinct objects.
            if (obj is ServerItem && (obj as ServerItem).ID == this.ID) return true;
			return base.Equals(obj);
		}


		#endregion



	    #region properties

		public string ServerDNS
		{
			get
			{
				return (string)(Properties["serverdns"]);
			}
			set
			{
				Properties["serverdns"] = value;
			}
		}

        public bool Ssl
        {
            get
            {
                return (Param["ssl"] == "1");
            }
            set
            {
                Param["ssl"] = value ? "1" : "0";
            }
        }

		public override string Caption
		{
			get
			{
                return (string)Properties["servercaption"];
			}
			set
			{
                Properties["servercaption"] = value;
			}
		}

		public int Port
		{
			get
			{
				try
				{
					// A missing or non-numeric port yields 0.
					return int.Parse((string)(Properties["serverport"]));
				}
				catch
				{
					return 0;
				}
			}
			set
			{
                Properties["serverport"] = value.ToString();
			}
		}
        [System.ComponentModel.Category("Identification")]
        public string UserName
        {
            get
            {
                return (string)(Properties["serverusername"]);
            }
            set
            {
                Properties["serverusername"] = value;
            }

        }
        /// <summary>
        /// Writes the in-memory Param back into the serverparam property. Flags changed through
        /// Param reach the row only after this call, which UpdateRow makes.
        /// </summary>
        public void SaveParam()
        {
            this.Properties["serverparam"]=Param.GetXMLString();
        }       


        XMLParam _param;

        [Browsable(false)]
        public virtual XMLParam Param
        {
            get
            {
                // Parsed from serverparam on first access and reused afterwards, so later direct
                // changes to serverparam are not seen here.
                if (_param != null) return _param;
                _param = new XMLParam();
                _param.SetXMLString((string)(Properties["serverparam"]));
                return _param;
            }
            set
            {
                // Assigning a new XMLParam replaces the cached one and writes it back at once.
                _param = value;
                SaveParam();
            }
        }
        #region access to the server behaviour
        public ServerBehaviour ServerBehaviour
        {
            get
            {
                int result;
                try
                {
                    // An unset behaviour is initialised to 0 and written to the database
                    // immediately; a value that cannot be parsed reads as LeaveMessageOnServer.
                    if (Param["serverbehaviour"] == "") {
                        Param["serverbehaviour"] = ((int)0).ToString();
                        UpdateDB();
                    }
                    result =int.Parse(Param["serverbehaviour"]);
                   return (ServerBehaviour)result;
                }catch
                {
                    return ServerBehaviour.LeaveMessageOnServer;
                }
                

            }
            set
            {
                Param["serverbehaviour"]=((int)value).ToString();
            }
        }
        #endregion

        #region server type
        [System.ComponentModel.Browsable(false)]
        public string ServerType
        {
            get
            {
                return (string)(Properties["servertype"]);
            }
            set
            {
                Properties["servertype"] = value;
            }
        }
        #endregion

        #region Sync

        public int LastSyncDelay;

		public int CheckServerEveryNthSeconds
		{
			get
			{
                int result =-1;
                try
				{
                    // Worked cases: autochecktime 120 gives 120. An empty value or 0 falls back to
                    // the global interval, so an nntp server with syncnewsvalue 300 gets 300. A
                    // non-numeric autochecktime throws in the outer try and returns the initial
                    // -1.
                    if (Properties["autochecktime"] != null && ((string)Properties["autochecktime"]).Length > 0)
                    {
                    	result = int.Parse((string)Properties["autochecktime"]);
                    }
                    if (result <=0)
                    {
                        try
                        {
                            // NNTP servers prefer the news interval and fall back to the mail
                            // interval when it is empty; other types use the mail interval. No
                            // global value, or one that cannot be parsed, gives 0.
                            if (ServerType=="nntp" && GlobalRepositories.Parameter["syncnewsvalue"]!="") return int.Parse(GlobalRepositories.Parameter["syncnewsvalue"]);
							if (GlobalRepositories.Parameter["syncmailvalue"] != "") return int.Parse(GlobalRepositories.Parameter["syncmailvalue"]);
							return 0;
                        }
                        catch {return 0;}
                    }
				}
				catch
				{
				}
                return result;
			}
			set
			{
                Properties["autochecktime"] = value.ToString();
			}
        }
        #endregion

        #region Password

        /// <summary>
        /// Stored encrypted in serverpassword; if decryption throws, the password is reset to empty
        /// and committed.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Password
        {
            get
            {
                try
                {

                    return PassCrypter.DecryptPass((string)(Properties["serverpassword"]));                    
                }
                catch
                {
                    Password = "";
                    Commit();
                    return Password;
                }
            }
            set
            {
                Properties["serverpassword"] = PassCrypter.EncryptPass(value);
            }
        }

        // Keep this hack!
        [System.ComponentModel.Category("Identification")]
        public string PasswordProperty
        {
            // Shows a fixed mask of eight asterisks whenever a password is set, so the real value
            // is not displayed.
            get
            {
                if (Password != "")
                    return "********";
                else
                    return "";
            }
            // Because the getter returns the mask, submitting the unchanged mask compares equal
            // and keeps the stored password.
            set
            {
                // Write new password only if it is changed.
                if(value != PasswordProperty)
                    Password = value;
            }
        }

        #endregion


        public IPosterIdentityItem PosterIdentity
        {
            get
            {
                // Finds the identity whose id matches serveridentity; the setter stores only that
                // identity's ID.
                IPosterIdentityItem ii = (IPosterIdentityItem)((Item)GlobalRepositories.Identities).FindFirstChildMatchingValue("id", (string)Properties["serveridentity"]);
                return ii;
            }
            set
            {
                Properties["serveridentity"] = ((IItem)value).ID;
            }
        }

        #region Property Object
        [System.ComponentModel.Browsable(false)]
        public override object PropertyObject
        {
            get
            {
                return base.PropertyObject;
            }
        } 
        #endregion


        public string GetPublicUrl(string objectname)
        {
            // Only FTP servers offer a public URL; the object name is appended to PublicUrl as it
            // is.
            if (ServerType != "ftp") throw new NotSupportedException("This server doesn't provide public Uri");
            return PublicUrl + objectname;
        }

        public string RemotePath
        {
            get
            {
                return Param["remotepath"];
            }
            set
            {
                Param["remotepath"]=value;
            }
        }
        public string PublicUrl
        {
            get
            {
                string s =  Param["publicurl"];
                // Without a configured URL, the default is an ftp URL built from the user name and
                // server host. A configured value without a trailing slash gets one added, so
                // appending an object name in GetPublicUrl yields a proper path.
                if (string.IsNullOrEmpty(s))
                {
                    return @"ftp://" + UserName + @"@" + ServerDNS + "/";
                }else
                {
                    if (!s.EndsWith(@"/"))
                    {
                        s += @"/";
                    }
                    return s;
                }
            }
            set
            {
                Param["publicurl"] = value;
            }
        }

		#endregion
    }


        #endregion
}
