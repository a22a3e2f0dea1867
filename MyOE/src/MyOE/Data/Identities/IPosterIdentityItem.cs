using MyOE.Data.Servers;

namespace MyOE.Data.Identities
{
	/// <summary>
	/// A sender identity: its address and the SMTP server it sends through.
	/// </summary>
	public interface IPosterIdentityItem
	{
		string Mail { get; }
		IServerItem SMTPServer { get; }
	}
}
