using System;
using System.Collections.Generic;
using System.Data;
using MyOE.Data.Servers;
using MyOE.Utils;
using MyOE.Net.POP;
using MyOE.Net;

namespace MyOE.Data.Messages
{
	/// <summary>
	/// POP3-backed store for one server. New mail goes to the inbox; with HeaderOnly only the
	/// headers are fetched and the body is pulled later through RetrieveFullMessage.
	/// </summary>
	public class POPMailMessageRepository : MailMessageRepository, IPartialMessageRetriever
	{
		private ServerItem _server;
		bool _isUpdating = false;
		public override bool SupportSynchronization()
		{
			return _server.ServerBehaviour != ServerBehaviour.Disabled;
		}

		/// <param name="param">serverid; the base sets Group to 1000 + id (-1 when empty)</param>
		public POPMailMessageRepository(String param) : base(param)
		{
			if (param.Length > 0)
				_server = ServerRepository.FromID(param);
		}

		public override string ToString()
		{
			if (_server == null)
				return "<no server caption>";
			return _server.Caption;
		}

		public override void UpdateFromServer(UpdateType updatetype, IProgressNotification notification)
		{
			if (_isUpdating)
				return;
			_isUpdating = true;
			notification.TaskName = _server.Caption;
			try
			{
				notification.StatusText = "Connecting to server...";
				using (POPConnection pop = new POPConnection())
				{
					pop.FromServerParameter(_server);
					pop.Connect();
					notification.StatusText = "Getting server information...";
					String[] uidls = pop.RetrieveAllMessageID();
					notification.Maximum += uidls.Length;
					// Every uid this server ever stored, whatever folder the message was moved to.
					List<String> uids = getMessageUids();
					for (int i = 0; i < uidls.Length; i++)
					{
						if (!uids.Contains(uidls[i]))
						{
							MessageItem msg;
							if (_server.HeaderOnly)
							{
								msg = CreateFromString(pop.RetrieveMessageHeader(i + 1));
								msg.MessageType = ItemMessageType.PARTIAL;
							}
							else
								msg = CreateFromString(pop.RetrieveMessage(i + 1, null));
							msg.Uid = uidls[i];
							msg.Group = Group;
							// Folders list isspam=0 only; the spam filter may flip it on the add event.
							msg.IsSpam = false;
							AsyncAdd(msg);
						}
						// A header-only message stays on the server until its body is fetched.
						if (_server.ServerBehaviour == ServerBehaviour.RemoveFromServer && !_server.HeaderOnly)
							pop.RemoveMessageFromServer(i + 1);
						notification.CurrentValue += 1;
					}
					// Stored before QUIT makes the deletions final.
					EndAdd();
					pop.Disconnect();
				}
				Invalidate();
			}
			catch (ConnectionException ce)
			{
				notification.StatusText = ce.HtmlMessage;
				notification.ReportError(ce.HtmlMessage, null);
			}
			catch (Exception e)
			{
				notification.StatusText = e.Message;
				notification.ReportError(e.Message, null);
			}
			finally
			{
				EndAdd();
				notification.StatusText = "Done";
				notification.TaskTerminated();
				_isUpdating = false;
			}
		}

		#region IPartialMessageRetriever Members

		/// <summary>
		/// Fetches the body by the message's UIDL; null when the server no longer has it.
		/// </summary>
		public MessageItem RetrieveFullMessage(MessageItem msg, IProgressNotification notification)
		{
			try
			{
				using (POPConnection pop = new POPConnection())
				{
					pop.FromServerParameter(_server);
					pop.Connect();
					int index = pop.GetIndexFromUIDL(msg.Uid);
					if (index < 0)
						msg = null;
					else
					{
						msg.RecreateMailMessageFromSource(pop.RetrieveMessage(index, notification));
						msg.MessageType = ItemMessageType.FULL;
						FullCommit(msg);
						if (_server.ServerBehaviour == ServerBehaviour.RemoveFromServer)
							pop.RemoveMessageFromServer(index);
					}
					pop.Disconnect();
				}
			}
			finally
			{
				notification.TaskTerminated();
			}
			return msg;
		}
		#endregion

		private List<String> getMessageUids()
		{
			List<String> id = new List<string>();
			using (IDbConnection cnx = DatabaseHelper.CreateDBConnection())
			{
				cnx.Open();
				using (IDbCommand cmd = cnx.CreateCommand())
				{
					cmd.CommandText = "SELECT uid FROM Message WHERE ItemGroup=?";
					IDbDataParameter p = cmd.CreateParameter();
					p.Value = Group;
					cmd.Parameters.Add(p);
					using (IDataReader reader = cmd.ExecuteReader())
						while (reader.Read())
							id.Add(Convert.ToString(reader["uid"]).Trim());
				}
			}
			return id;
		}
	}
}
