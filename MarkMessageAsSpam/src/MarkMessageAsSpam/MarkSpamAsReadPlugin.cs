/*
 * Marks a message as read whenever its spam flag is set, by subscribing a handler to the host's
 * spam-change event during Init.
 */
using System;
using MyOE.Plugins;
using MyOE.Data.Messages;

namespace MarkMessageAsSpam
{
	public class MarkSpamAsReadPlugin : EventPlugin
	{
		public MarkSpamAsReadPlugin()
		{
		}

		public override PluginInfo PluginInfo
		{
			get
			{
				return new PluginInfo("Utils plugin", new Version(0,1), "© 2003, Sample Author");
			}
		}
		
		public override void  Init (EventPluginHost host)
		{
			host.MessageItemMarkedAsSpamChange += new MessageItemPropertyChange(OnMessageMarkAsSpam);
			base.Init (host);
		}
		
		private void OnMessageMarkAsSpam(IMessageItem message)
		{
			// Clearing the spam flag leaves the message state unchanged.
			if(message.IsSpam)
			{
				message.MessageState = ItemMessageState.Read;
			}
		}
	}
}
