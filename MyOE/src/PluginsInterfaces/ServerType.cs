/*
 * Defines the contract for a server plugin: it is bound to an IServerItem, reports the folders and
 * messages it retrieves through handler delegates, and deletes messages.
 */
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using MyOE.Data.Servers;

namespace PluginsInterfaces
{
	public delegate bool ServerFolderItemHandler(IFolderItem folder);
    public delegate bool ServerMessageItemHandler(IMessageItem msg);

	public interface IServerType
	{
		IServerItem ServerItem{get;set;}
		bool DeleteItem(IMessageItem message);

		int RetrieveAllItems(IFolderItem folder, ServerMessageItemHandler newItemHandler);
        int RetrieveAllFolders(ServerFolderItemHandler newItemHandler);
		string ServerType{get;}
	}
}
