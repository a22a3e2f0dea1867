/*
 * Turns host events into popups. Each new message becomes an HTML summary with an icon, sender,
 * subject and trimmed body, and the end of a synchronization becomes a count summary. Application
 * parameters set to "1" decide which popups appear. Clicking a message popup's link opens that
 * message in the host's view dialog, while the summary popup has no click handler.
 */
using System;
using System.Text;
using QuickHtml;

namespace NotificationPlugins
{
    public class NotificationPlugin : MyOE.Plugins.EventPlugin
    {
        public NotificationPlugin()
        {
        }

        #region Overridded Members
        public override MyOE.Plugins.PluginInfo PluginInfo
        {
            get { return null; }
        }

        public override void Init(MyOE.Plugins.EventPluginHost host)
        {
            host.AddNewMessageItemEvent += new MyOE.Plugins.MessageItemEventHandler(OnAddNewMessage);
            host.EndSynchronizationEvent += new MyOE.Plugins.SynchronizationEvent(OnEndSynchronization);
            base.Init(host);
        }
        #endregion

        public string FormatMessageContent(string str)
        {
            // The body is shortened first, so a signature separator "-- \r\n" past that cut is
            // never found. One at index 0 is also left in place, because the test is > 0.
            str = HTMLParser.GenerateSubstring(str, 100);

            if (str.IndexOf("-- \r\n") > 0)
                str = str.Substring(0, str.IndexOf("-- \r\n"));

            str = str.Replace("\r\n", "<br/>");

            // Repeats until no doubled break remains, e.g. a<br/><br/><br/>b becomes a<br/><br/>b,
            // then a<br/>b.
            while (str != str.Replace("<br/><br/>", "<br/>"))
                str = str.Replace("<br/><br/>", "<br/>");

            return str;
        }

        private bool OnAddNewMessage(MyOE.Data.Messages.IMessageItem message)
        {
            // Create popup message
            StringBuilder sb = new StringBuilder();
            // Both links point to messageclick, and the form calls the click handler for any link,
            // so either one opens the message.
            sb.Append("<font size='10'><a href='messageclick'>");

            if (message.IsMail)
                sb.Append("<img src='mail'/>");
            else
                sb.Append("<img src='post'/>");

            sb.Append("<b>" + QuickHtml.HTMLParser.GenerateSubstring(message.From.Name, 30) + "</b></a><br/></font>");
            sb.Append("<a href='messageclick'><font color='333399'>");
            sb.Append("<b>" + QuickHtml.HTMLParser.GenerateSubstring(message.Subject, 30) + "</b></font></a><br/>");
            sb.Append(FormatMessageContent(message.Parser.GetMessageText(false)));

            // Display it !
            System.Drawing.Color c = System.Drawing.Color.White;

            // The popup's band takes the category color only when that category has its color
            // visible; otherwise it stays white.
            if (message.Category != null && message.Category.ColorVisible == true)
                c = message.Category.Color;

            // Mail needs notification.formail "1", and spam mail also needs notification.forspam
            // "1"; other items need notification.post "1". Any other value suppresses the popup.
            if (message.IsMail)
            {
                if (MyOE.Plugins.PluginHelper.ApplicationParameter["notification.formail"] == "1")
                {
                    if (!message.IsSpam || MyOE.Plugins.PluginHelper.ApplicationParameter["notification.forspam"] == "1")
                        MyOE.UI.Popup.PopupMessage.ShowPopupMessage(MyOE.Plugins.PluginHelper.MainWindow, sb.ToString(),
                                                                    new MyOE.UI.Popup.PopupMessageClickEventHandler(OnMessageClick), message,
                                                                    c);
                }
            }
            else
                if (MyOE.Plugins.PluginHelper.ApplicationParameter["notification.post"] == "1")
                    MyOE.UI.Popup.PopupMessage.ShowPopupMessage(MyOE.Plugins.PluginHelper.MainWindow, sb.ToString(),
                                                                new MyOE.UI.Popup.PopupMessageClickEventHandler(OnMessageClick), message,
                                                                c);

            return true;
        }

        private bool OnEndSynchronization(int nMailMessage, int nPostMessage, int nSpamMessage)
        {
            // The summary needs notification.end "1", plus either at least one message counted or
            // notification.end.nomessage "1". For example, counts 0, 0, 0 show it only with that
            // second flag.
            if (MyOE.Plugins.PluginHelper.ApplicationParameter["notification.end"] == "1")
                if ((nMailMessage + nPostMessage + nSpamMessage) > 0 || MyOE.Plugins.PluginHelper.ApplicationParameter["notification.end.nomessage"] == "1")
                {
                    string s = "<b>Synchronization complete:</b><br/>";
                    s += "<br/><img src='mail'/>" + nMailMessage.ToString() + " mail(s) (" + nSpamMessage.ToString() + " spams)";
                    s += "<br/><br/><img src='post'/>" + nPostMessage + " post(s) loaded";

                    // No handler or param is passed, so link clicks on this popup do nothing.
                    MyOE.UI.Popup.PopupMessage.ShowPopupMessage(MyOE.Plugins.PluginHelper.MainWindow, s,
                                                                null, null, System.Drawing.Color.White);
                    return true;
                }

            return true;
        }

        private void OnMessageClick(object param, QuickHtml.HtmlComponent cmp)
        {
            // Show message !
            MyOE.Data.Messages.IMessageItem m = (param as MyOE.Data.Messages.IMessageItem);
            MyOE.Plugins.PluginHelper.ShowViewMessageDialog(m);
        }
    }
}
